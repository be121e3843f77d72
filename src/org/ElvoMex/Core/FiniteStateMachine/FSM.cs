/*
 * Holds named states and switches between them. Change runs the current state's exit actions
 * before entering the next one. With now false, Change only records the name, and the next
 * DoUpdate performs the switch before updating the state. Invoke forwards events only to the
 * current state.
 */
using System.Collections.Generic;

namespace org.ElvoMex.Core.FiniteStateMachine
{
    public class FSM
    {
        private readonly Dictionary<string, FSMState> _states = new Dictionary<string, FSMState>();
        private string _next;

        public string Name { get; set; }

        internal FSMState CurrentState { get; private set; }

        public string CurrentStateName => CurrentState?.StateName;

        public void Add(FSMState state, string name = null)
        {
            state.Parent = this;
            // Dictionary.Add throws on a duplicate name, whereas Replace overwrites.
            _states.Add(string.IsNullOrEmpty(name) ? state.StateName : name, state);
        }

        public void Replace(FSMState state, string name)
        {
            state.Parent = this;
            _states[string.IsNullOrEmpty(name) ? state.StateName : name] = state;
        }

        public void Start(string name)
        {
            Change(name);
        }

        public void Change(string name, bool now = true)
        {
            if (!now)
            {
                _next = name;
                return;
            }
            CurrentState?.DoExit();
            // An unknown name throws KeyNotFoundException after the old state has already exited.
            CurrentState = _states[name];
            CurrentState.DoEnter();
        }

        public void DoUpdate(float deltaTime)
        {
            if (_next != null)
            {
                var next = _next;
                _next = null;
                Change(next);
            }
            CurrentState?.DoUpdate(deltaTime);
        }

        public void Invoke(string name, params object[] args)
        {
            CurrentState?.Invoke(name, args);
        }
    }
}
