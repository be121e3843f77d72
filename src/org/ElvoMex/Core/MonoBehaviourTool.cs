/*
 * Extends MonoBehaviourPath with lists of callbacks that subclasses register and that Unity's
 * Awake, Start, OnEnable, OnDisable, OnDestroy and Update run in registration order. Update
 * advances the paths first, then calls each update action with the frame's deltaTime. AddOne and
 * AddLoop schedule work on new paths.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace org.ElvoMex.Core
{
    public class MonoBehaviourTool : MonoBehaviourPath
    {
        private readonly List<Action> _awake = new List<Action>();
        private readonly List<Action> _start = new List<Action>();
        private readonly List<Action> _enable = new List<Action>();
        private readonly List<Action> _disable = new List<Action>();
        private readonly List<Action> _destroy = new List<Action>();
        private readonly List<TimeAction> _update = new List<TimeAction>();

        protected void AddAwake(params Action[] actions) => _awake.AddRange(actions);
        protected void AddStart(params Action[] actions) => _start.AddRange(actions);
        protected void AddEnable(params Action[] actions) => _enable.AddRange(actions);
        protected void AddDisable(params Action[] actions) => _disable.AddRange(actions);
        protected void AddDestroy(params Action[] actions) => _destroy.AddRange(actions);
        protected void AddUpdate(params TimeAction[] actions) => _update.AddRange(actions);

        /// <summary>
        /// Wraps parameterless actions so they share the deltaTime update list.
        /// </summary>
        protected void AddUpdate(params Action[] actions)
        {
            foreach (var action in actions)
            {
                _update.Add(_ => action());
            }
        }

        protected void AddOne(Action action, float delay)
        {
            CreateNewPath().Wait(delay).Action(action);
        }

        protected void AddLoop(Action action, float interval, float firstDelay = -1f)
        {
            // The first path waits firstDelay, or interval when firstDelay is negative, then runs
            // the action once. It then creates a path with Loop set that waits interval before the
            // action.
            CreateNewPath().Wait(firstDelay < 0f ? interval : firstDelay).Action(() =>
            {
                action();
                CreateNewPath(true).Wait(interval).Action(action);
            });
        }

        private void Awake() => Run(_awake);
        private void Start() => Run(_start);
        protected virtual void OnEnable() => Run(_enable);
        private void OnDisable() => Run(_disable);
        private void OnDestroy() => Run(_destroy);

        protected override void Update()
        {
            base.Update();
            foreach (var action in _update.ToArray())
            {
                action(Time.deltaTime);
            }
        }

        private static void Run(List<Action> actions)
        {
            // A copy is iterated so callbacks may register more callbacks. Those added ones are
            // not run in this pass.
            foreach (var action in actions.ToArray())
            {
                action();
            }
        }
    }
}
