/*
 * Static holders shared by the whole process: the current model and FSM, which callers can
 * replace, and a fixed global model. Invoke raises a named event on the current model.
 */
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Model;

namespace org.ElvoMex.Core
{
    public static class Settings
    {
        public static DynamicModel Model { get; set; } = new SimpleModel();

        public static DynamicModel GlobalModel { get; } = new SimpleModel();

        public static FSM Fsm { get; set; }

        public static void Invoke(string eventName)
        {
            Model.EventManager.Invoke(eventName);
        }
    }
}
