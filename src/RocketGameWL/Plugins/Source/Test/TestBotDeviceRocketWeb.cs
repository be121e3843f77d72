/*
 * Sets up a test bot device for the web rocket game. It builds a main state machine of rocket
 * states started at "Init", a web game client wrapped by the rocket game client handler, and a
 * device names cache; the handler and the cache are stored in the model for other readers. Game
 * state updates from the model drive the machine through two events.
 */
using System;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Model;
using SolreTec.Common;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Common.Internal.TcpClient;
using SolreTec.Common.Tools.CacheDeviceNames;
using SolreTec.RocketGame;
using SolreTec.RocketGame.InternalRocket;
using SolreTec.TestBots;
using Google.Protobuf;
using ZalmeNo.Internal.Proto.Stellar;
using RocketGame;
using RocketGame.FsmMain;

namespace SolreTec.RocketGameWL
{
    public class TestBotDeviceRocketWeb : TestBotDevice
    {
        private PEventGameState _lastGameStatus;

        public TestBotDeviceRocketWeb(ByteString token, int index, int accountId, FastLogger logger, System.Func<int, DynamicModel, ITestBotGameClient, FastLogger, TestBotPlayer> playerFactory) : base(token, index, accountId, logger, playerFactory)
        { }
        
        protected override FSM InitMainFsm(DynamicModel model)
        {
            FSM fsm = new FSM();
            fsm.Add(new SRocketInit(model));
            fsm.Add(new SRocketReady(model));
            fsm.Add(new SRocketPlay(model));
            fsm.Add(new SRocketPlayTurbo(model));
            fsm.Add(new SRocketLose(model));
            fsm.AddServiceStates();
            fsm.Start("Init");

            return fsm;
        }

        protected override void ModelBind(DynamicModel model)
        {
            base.ModelBind(model);
            model.EventManager.Bind<MwGameState>("OnStateChanged", OnStateChanged);
        }

        protected override GameUpdater CreateGameUpdater(DynamicModel model, IGameClientMainRequester client)
        {
            return new RocketGameUpdater(model, client, false);
        }
        
        /// <summary>
        /// The handler is attached before the client is returned, and it is also stored under
        /// "RocketGameClient" so model readers reach the same instance.
        /// </summary>
        protected override ITestBotGameClient CreateGameClientInstance(DynamicModel model, int accId, ByteString token, FastLogger logger)
        {
            var gameClient = new TestBotWebGameClient(accId, token, logger, model);
            gameClient.ClientHandler = new RocketGameClient(model, gameClient, new MiddlewareConverterRocket(), PModule.PGamesPilot, null);
            model.Set("RocketGameClient", gameClient.ClientHandler);

            return gameClient;
        }
        
        protected override DeviceNamesUpdater CreateDeviceNamesUpdater(ITestBotGameClient client, DynamicModel model)
        {
            var deviceNamesCache = new DeviceNamesCache(false);
            model.Set("DeviceNamesCache", deviceNamesCache);
            return new DeviceNamesUpdater(deviceNamesCache, client, PModule.PGamesPilot, model);
        }
        
        /// <summary>
        /// Every state update sends OnStateTick, while OnStateChanged fires only for a new status
        /// other than None, and None does not reset the remembered status. For example, after a
        /// Ready status, the sequence Ready, None, Ready, Play gives four ticks and one change.
        /// </summary>
        private void OnStateChanged(MwGameState state)
        {
            Fsm.Invoke("OnStateTick", state);
        
            if (_lastGameStatus == state.Status || state.Status == PEventGameState.None)
            {
                return;
            }

            _lastGameStatus = state.Status;
            Fsm.Invoke("OnStateChanged");
        }
    }
}
