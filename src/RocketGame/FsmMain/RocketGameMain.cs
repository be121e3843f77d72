/*
 * Unity component that hosts the rocket game's main FSM. Awake installs a fresh shared model. On
 * bind it wraps the main game client in a rocket client handler, stores it as RocketGameClient,
 * creates the game updater, builds the MAIN FSM and starts it in Init, and subscribes to State
 * changes. Each frame it updates the FSM first and then the updater.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Tools;
using SolreTec.Common;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.RocketGame.InternalRocket;
using UnityEngine;
using ZalmeNo.Internal.Proto.Stellar;

namespace RocketGame.FsmMain
{
    public class RocketGameMain : Binder
    {
        private GameUpdater _gameUpdater;
        private PEventGameState _lastStatus;

        public RocketGameMain()
        {
            AddAwake(AwakeThis);
            AddUpdate(UpdateThis);
            AddDestroy(DestroyThis);
        }

        private void AwakeThis()
        {
            Settings.Model = new SimpleModel();
        }

        protected override void BindOnStart()
        {
            base.BindOnStart();

            var client = GlobalModelFields.MainGameClient;
            // The handler must exist before it is stored and before the updater is created; player
            // states read RocketGameClient from the model to send their requests.
            client.ClientHandler = CreateRocketGameClient(Model, client);
            Model.Set("RocketGameClient", client.ClientHandler);
            _gameUpdater = new RocketGameUpdater(Model, client);

            var fsm = new FSM { Name = "MAIN" };
            CreateFsm(fsm);
            Settings.Fsm = fsm;
            AutoBind<MwGameState>(Constants.OnChanged("State"), OnStateChanged);
            fsm.Start("Init");
        }

        protected virtual void CreateFsm(FSM fsm)
        {
            fsm.Add(new SRocketInit(Model));
            fsm.Add(new SRocketReady(Model));
            fsm.Add(new SRocketPlay(Model));
            fsm.Add(new SRocketPlayTurbo(Model));
            fsm.Add(new SRocketLose(Model));
            fsm.AddServiceStates();
        }

        protected virtual IGameClientHandler CreateRocketGameClient(DynamicModel model, IGameClientMainRequester client)
        {
            return new RocketGameClient(model, client, new MiddlewareConverterRocket(), PModule.Rocket);
        }

        private void OnStateChanged(MwGameState state)
        {
            // Every update is passed on as OnStateTick, but OnStateChanged fires only when the
            // status differs from the last remembered one. A run of Play ticks raises it once, and
            // a None tick neither raises it nor resets the remembered status.
            Fsm.Invoke("OnStateTick", state);
            if (_lastStatus == state.Status || state.Status == PEventGameState.None)
            {
                return;
            }

            _lastStatus = state.Status;
            Fsm.Invoke("OnStateChanged");
        }

        private void UpdateThis()
        {
            Fsm?.DoUpdate(Time.deltaTime);
            _gameUpdater?.DoUpdate(Time.deltaTime);
        }

        private void DestroyThis()
        {
            _gameUpdater?.Dispose();
        }
    }
}
