/*
 * Base behaviour that binds model event handlers on start and removes them on destroy. Subclasses
 * override BindOnStart and call AutoBind. AutoBind records an unbind closure over the same
 * EventManager, so handlers are removed from it even if Settings.Model is later replaced.
 */
using System;
using System.Collections.Generic;
using org.ElvoMex.Core.FiniteStateMachine;

namespace org.ElvoMex.Core
{
    public class Binder : MonoBehaviourTool
    {
        private readonly List<Action> _unbinds = new List<Action>();

        protected FSM Fsm => Settings.Fsm;

        public Binder()
        {
            AddStart(BindOnStart);
            AddDestroy(UnbindAuto);
        }

        protected virtual void BindOnStart()
        {
        }

        protected void AutoBind(string name, Action handler)
        {
            var events = Model.EventManager;
            events.Bind(name, handler);
            _unbinds.Add(() => events.UnBind(name, handler));
        }

        protected void AutoBind<T>(string name, Action<T> handler)
        {
            var events = Model.EventManager;
            events.Bind(name, handler);
            _unbinds.Add(() => events.UnBind(name, handler));
        }

        protected void AutoBind<T1, T2>(string name, Action<T1, T2> handler)
        {
            var events = Model.EventManager;
            events.Bind(name, handler);
            _unbinds.Add(() => events.UnBind(name, handler));
        }

        private void UnbindAuto()
        {
            _unbinds.ForEach(unbind => unbind());
            // Clearing means a second run would find nothing left to unbind.
            _unbinds.Clear();
        }
    }
}
