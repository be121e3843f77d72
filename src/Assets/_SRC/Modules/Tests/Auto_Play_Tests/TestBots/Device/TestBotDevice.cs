/*
 * One simulated test-bot device: a game client, a game updater and a main FSM sharing one private
 * model, plus one bot player per configured place. The constructor builds these through abstract
 * factory methods in a fixed order, binds model events, and initialises the players only after the
 * FSM exists. The owner calls UpdateThis each frame, and game-state and game-event notifications
 * from the model are passed to every player. Dispose releases the updater and the client.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Model;
using SolreTec.Common;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;

namespace SolreTec.TestBots
{
    public abstract class TestBotDevice : IDisposable
    {
        private readonly DynamicModel _model = new SimpleModel();
        private readonly List<TestBotPlayer> _players = new List<TestBotPlayer>();
        private readonly ITestBotGameClient _gameClient;
        private readonly GameUpdater _gameUpdater;

        protected FSM Fsm { get; }

        protected TestBotDevice(ByteString token, int index, int accountId, FastLogger logger, Func<int, DynamicModel, ITestBotGameClient, FastLogger, TestBotPlayer> playerFactory)
        {
            // The client is created first because the updater, the names updater and every player
            // take it as an argument.
            _gameClient = CreateGameClientInstance(_model, accountId, token, logger);
            _gameUpdater = CreateGameUpdater(_model, _gameClient);
            CreateDeviceNamesUpdater(_gameClient, _model);
            // Places run from 1 to TestCfg.Settings.Players inclusive; for example, 2 players
            // gives places 1 and 2.
            for (var place = 1; place <= TestCfg.Settings.Players; place++)
            {
                _players.Add(playerFactory(place, _model, _gameClient, logger));
            }

            ModelBind(_model);
            Fsm = InitMainFsm(_model);
            Fsm.Name = $"Device{index}";
            // Players are initialised last, after the model bindings and the FSM are in place.
            _players.ForEach(player => player.Init());
        }

        protected abstract FSM InitMainFsm(DynamicModel model);

        protected abstract GameUpdater CreateGameUpdater(DynamicModel model, IGameClientMainRequester client);

        protected abstract ITestBotGameClient CreateGameClientInstance(DynamicModel model, int accId, ByteString token, FastLogger logger);

        protected abstract DeviceNamesUpdater CreateDeviceNamesUpdater(ITestBotGameClient client, DynamicModel model);

        protected virtual void ModelBind(DynamicModel model)
        {
            model.EventManager.Bind<MwGameState>("OnStateChanged", OnPlayersStateChanged);
            model.EventManager.Bind<MwGameEvent>("OnGameEvent", OnGameEvent);
        }

        public void UpdateThis(float deltaTime)
        {
            _gameClient.UpdateThis();
            _gameUpdater.DoUpdate(deltaTime);
            Fsm.DoUpdate(deltaTime);
            _players.ForEach(player => player.UpdateThis(deltaTime));
        }

        private void OnPlayersStateChanged(MwGameState state)
        {
            _players.ForEach(player => player.OnStateChanged(state));
        }

        private void OnGameEvent(MwGameEvent ev)
        {
            _players.ForEach(player => player.OnGameEvent(ev));
        }

        public void Dispose()
        {
            _gameUpdater.Dispose();
            _gameClient.Dispose();
        }
    }
}
