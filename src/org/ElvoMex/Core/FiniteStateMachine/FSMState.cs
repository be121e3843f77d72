/*
 * Base for state-machine states. Subclasses register enter and exit actions, timed loops and event
 * handlers in their constructor. The owning FSM calls DoEnter, DoUpdate, DoExit and Invoke.
 */
using System;
using System.Collections.Generic;
using org.ElvoMex.Core.Model;

namespace org.ElvoMex.Core.FiniteStateMachine
{
    public abstract class FSMState
    {
        private readonly DynamicModel _model;
        private readonly List<Action> _enter = new List<Action>();
        private readonly List<Action> _exit = new List<Action>();
        private readonly List<Loop> _loops = new List<Loop>();
        private readonly EventManager _events = new EventManager();

        protected FSMState(DynamicModel model = null)
        {
            _model = model;
        }

        public abstract string StateName { get; }

        public FSM Parent { get; internal set; }

        /// <summary>
        /// Read on each access, so a state built before Settings.Model is assigned still sees the
        /// current model.
        /// </summary>
        protected DynamicModel Model => _model ?? Settings.Model;

        protected void AddEnter(Action action) => _enter.Add(action);

        protected void AddExit(Action action) => _exit.Add(action);

        protected void AddLoop(Action action, float interval, float firstDelay = -1f)
        {
            // A negative firstDelay means waiting one interval first; for example, interval 1
            // gives a first run once 1 has elapsed.
            _loops.Add(new Loop { Action = action, Interval = interval, FirstDelay = firstDelay < 0f ? interval : firstDelay });
        }

        protected void Bind<T>(string name, Action<T> handler) => _events.Bind(name, handler);

        protected virtual void Enter()
        {
            // Loop timers are reset before the enter actions run, so re-entering restarts every
            // countdown.
            _loops.ForEach(loop => loop.Time = loop.FirstDelay);
            _enter.ForEach(action => action());
        }

        internal void DoEnter() => Enter();

        internal void DoExit() => _exit.ForEach(action => action());

        internal void Invoke(string name, object[] args) => _events.Invoke(name, args);

        internal void DoUpdate(float deltaTime)
        {
            foreach (var loop in _loops)
            {
                loop.Time -= deltaTime;
                if (loop.Time > 0f)
                {
                    continue;
                }
                // Adding the interval keeps the leftover time: Time -0.2 with interval 1 becomes
                // 0.8. Each loop runs at most once per update.
                loop.Time += loop.Interval;
                loop.Action();
                // If the action changed the machine's state, the remaining loops of this state are
                // skipped.
                if (Parent?.CurrentState != this)
                {
                    return;
                }
            }
        }

        private class Loop
        {
            public Action Action;
            public float Interval;
            public float FirstDelay;
            public float Time;
        }
    }
}
