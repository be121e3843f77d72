/*
 * GameBlocked shows the blocked window while current and checks the global block flags each time 1
 * of update time passes. It switches to Init once no flag is set.
 */
namespace org.ElvoMex.Core.FiniteStateMachine.FsmStates
{
    public class SGameBlocked : FSMState
    {
        public override string StateName => "GameBlocked";

        public SGameBlocked()
        {
            AddEnter(() => Model.Set("GameBlockedWindow", true));
            AddExit(() => Model.Set("GameBlockedWindow", false));
            AddLoop(CheckFlags, 1f);
        }

        private void CheckFlags()
        {
            if (CommonUtils.GetReloadStateName() != StateName)
            {
                Parent.Change("Init");
            }
        }
    }
}
