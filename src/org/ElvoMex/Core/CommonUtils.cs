/*
 * Helpers for per-player model keys, service states and the reload target. Field(2, "Bet") gives
 * "P2Bet" and Event(2, "Bet") gives "OnP2Bet". GetReloadStateName returns GameBlocked while any of
 * the three global block flags is true, otherwise Init.
 */
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.FiniteStateMachine.FsmStates;

namespace org.ElvoMex.Core
{
    public static class CommonUtils
    {
        public static string Field(int index, string name) => $"P{index}{name}";

        public static string Event(int index, string name) => $"OnP{index}{name}";

        public static string FieldBalance(int index, string name) => Field(index, "Balance" + name);

        public static void AddServiceStates(this FSM fsm)
        {
            fsm.Add(new SGameBlocked());
        }

        public static string GetReloadStateName()
        {
            var global = Settings.GlobalModel;
            return global.GetBool("Maintenance") || global.GetBool("BlockDevice") || global.GetBool("MobileClientDisable")
                ? "GameBlocked"
                : "Init";
        }
    }
}
