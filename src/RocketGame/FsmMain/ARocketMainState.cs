/*
 * Base for the rocket game's main FSM states. Each state writes its name to MainState on entry and
 * checks once a second whether the reload state is GameBlocked. It passes button presses to every
 * player FSM in playerfsms, and on a status change it goes to Ready during betting or to Play
 * otherwise. SRocketInit also reacts to ticks, so it leaves on the first tick with a real status.
 */
using System.Collections.Generic;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Model;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Common.SingleGames;
using SolreTec.RocketGame.InternalRocket;
using ZalmeNo.Internal.Proto.Stellar;

namespace RocketGame.FsmMain
{
    public abstract class ARocketMainState : AMainState
    {
        protected ARocketMainState(DynamicModel model) : base(model)
        {
            AddEnter(() => Model.Set("MainState", StateName));
            AddLoop(CheckBlocked, 1f);
            Bind<MwGameState>("OnStateTick", OnStateTick);
            Bind<object>("OnStateChanged", _ => OnStateChanged());
            Bind<string>("OnBtn", OnBtn);
        }

        protected MwRocketState State => Model.Get<MwRocketState>("State");

        protected virtual void OnStateTick(MwGameState state)
        {
        }

        protected virtual void OnStateChanged()
        {
            // A None status never triggers a change.
            if (State.Status != PEventGameState.None)
            {
                Parent.Change(State.Status == PEventGameState.Bet ? "Ready" : "Play");
            }
        }

        private void OnBtn(string btn)
        {
            // A missing list becomes an empty one, so presses made before the player FSMs exist do
            // nothing.
            Model.GetList<FSM>("playerfsms", new List<FSM>()).ForEach(fsm => fsm.Invoke("OnBtn", btn));
        }

        private void CheckBlocked()
        {
            if (CommonUtils.GetReloadStateName() == "GameBlocked")
            {
                Parent.Change("GameBlocked");
            }
        }
    }

    public class SRocketInit : ARocketMainState
    {
        public override string StateName => "Init";

        public SRocketInit(DynamicModel model) : base(model)
        {
        }

        protected override void OnStateTick(MwGameState state)
        {
            // Init checks the blocked state on every tick as well as in the loop, so a blocked
            // game leaves Init before any status is handled.
            if (CommonUtils.GetReloadStateName() == "GameBlocked")
            {
                Parent.Change("GameBlocked");
            }
            else if (state.Status != PEventGameState.None)
            {
                OnStateChanged();
            }
        }
    }
}
