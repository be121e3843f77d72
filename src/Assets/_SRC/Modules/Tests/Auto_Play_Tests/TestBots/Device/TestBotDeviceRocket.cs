/*
 * Adapts a test bot device to the rocket game. It builds the bot's state machine from rocket
 * states plus shared service states, and creates a rocket game updater, a test client whose
 * handler is a rocket game client, and a device names cache. Game states from the server arrive in
 * OnStateChanged. Every state is forwarded to the machine as a tick, and a separate change event
 * is raised only when the status differs from the last one seen.
 */
using System;
using SolreTec.Common;
using SolreTec.Common.GameComponents.GameEvent;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Common.Tools.CacheDeviceNames;
using SolreTec.RocketGame.InternalRocket;
using RocketGame;
using RocketGame.FsmMain;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.FiniteStateMachine.FsmStates;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using Google.Protobuf;
using ZalmeNo.Internal.Proto.Stellar;
using UnityEngine;

namespace SolreTec.TestBots
{
    public class TestBotDeviceRocket : TestBotDevice
    {
        /// <summary>
        /// Last non-None status seen; it starts at the enum's default value.
        /// </summary>
        PEventGameState _lastGameStatus;

        public TestBotDeviceRocket(ByteString token, int index, int accountId, FastLogger logger, Func<int, DynamicModel, ITestBotGameClient, FastLogger, TestBotPlayer> playerFactory)
            : base(token, index, accountId, logger, playerFactory) { }

        protected override FSM InitMainFsm(DynamicModel model)
        {
            var fsm = new FSM();
            
            fsm.Add(new SRocketInit(model));
            fsm.Add(new SRocketReady(model));
            
            fsm.Add(new SRocketPlay(model));
            fsm.Add(new SRocketPlayTurbo(model));
            fsm.Add(new SRocketLose(model));

            // Shared service states from CommonUtils are added alongside the rocket ones before
            // the machine starts at Init.
            CommonUtils.AddServiceStates(fsm);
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

        protected override ITestBotGameClient CreateGameClientInstance(DynamicModel model, int accId, ByteString token, FastLogger logger)
        {
            var gameClient = new TestBotGameClient(accId, token, logger, model);
            gameClient.ClientHandler = new RocketGameClient(model, gameClient,new MiddlewareConverterRocket(), PModule.PGamesPilot);
            
            // Stored in the model under RocketGameClient, next to the client instance that is
            // returned.
            model.Set("RocketGameClient", gameClient.ClientHandler);
            
            return gameClient;
        }
        
        protected override DeviceNamesUpdater CreateDeviceNamesUpdater(ITestBotGameClient client, DynamicModel model)
        {
            var cache = new DeviceNamesCache(false);
            
            // Stored in the model before the updater that uses it is returned.
            model.Set("DeviceNamesCache", cache);
            
            return new DeviceNamesUpdater(cache, client, PModule.PGamesPilot, model);
        }

        private void OnStateChanged(MwGameState state)
        {
            Fsm.Invoke("OnStateTick", state);
            
            // Example: the statuses A, A, None, B raise OnStateChanged once for A and once for B,
            // while all four reach OnStateTick.
            if (_lastGameStatus == state.Status
                || state.Status == PEventGameState.None)
                return;
            
            _lastGameStatus = state.Status;
            Fsm.Invoke("OnStateChanged");
        }
    }
}
