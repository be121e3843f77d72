/*
 * Runs a sequence of steps, each a function that DoUpdate calls with a context whose DeltaF is the
 * time spent in the current step. A step returning Continue is called again next update. Otherwise
 * the path moves on: Immediately runs the next step in the same update, and Now waits for the next
 * update. After the last step the path restarts if Loop is set, or clears itself and runs the stop
 * callback. Builders such as Add, Wait and the easings return the path for chaining.
 */
using System;
using System.Collections.Generic;

namespace org.ElvoMex.Core.Path
{
    public enum Status
    {
        Continue,
        Now,
        Immediately,
    }

    public class PathActionContext
    {
        /// <summary>
        /// Accumulates across updates and is reset to 0 when a step ends or the path is cleared.
        /// For example, updates of 0.1 and 0.2 give 0.3 on the second call.
        /// </summary>
        public float DeltaF { get; internal set; }
    }

    public delegate Status DPathActionContext(PathActionContext context);

    public delegate void CPathEasingAction(float value);

    public class CPath
    {
        /// <summary>
        /// Because ending steps return Immediately, a finished Wait or easing hands over to the
        /// next step within the same update.
        /// </summary>
        public static Status DefaultEndStatus => Status.Immediately;

        private readonly List<DPathActionContext> _steps = new List<DPathActionContext>();
        private readonly PathActionContext _context = new PathActionContext();
        private int _current;
        /// <summary>
        /// Clear increments this value. DoUpdate compares it around each step call, so a step that
        /// clears or stops the path ends the update instead of advancing over a changed list.
        /// </summary>
        private int _version;
        private Action _onStop;
        /// <summary>
        /// When true, the stop callback runs only from StopPath and not when the path finishes by
        /// itself.
        /// </summary>
        private bool _onStopOnlyOnStopPath;

        public bool Loop { get; set; }

        public bool IsPlaying => _current < _steps.Count;

        public static CPath Create()
        {
            return new CPath();
        }

        public CPath Add(DPathActionContext action)
        {
            _steps.Add(action);
            return this;
        }

        public CPath Add(Func<Status> action)
        {
            return Add(_ => action());
        }

        public CPath Action(Action action)
        {
            return Add(_ =>
            {
                action();
                return Status.Immediately;
            });
        }

        /// <summary>
        /// Ends once the accumulated time reaches time. Wait(1) with 0.4 s updates continues at 0.4
        /// and 0.8 and ends at 1.2. The 0.2 overshoot is not carried into the next step, because
        /// DeltaF resets.
        /// </summary>
        public CPath Wait(float time)
        {
            return Add(p => p.DeltaF < time ? Status.Continue : DefaultEndStatus);
        }

        /// <summary>
        /// Keeps a single callback; a later call replaces the earlier one.
        /// </summary>
        public CPath Stop(Action action, bool onlyOnStopPath = false)
        {
            _onStop = action;
            _onStopOnlyOnStopPath = onlyOnStopPath;
            return this;
        }

        /// <summary>
        /// The callback runs only if steps were still pending. Loop is switched off so the path
        /// stays stopped.
        /// </summary>
        public void StopPath()
        {
            var wasPlaying = IsPlaying;
            Clear();
            Loop = false;
            if (wasPlaying)
            {
                RunStop();
            }
        }

        /// <summary>
        /// Leaves Loop and the stop callback untouched.
        /// </summary>
        public void Clear()
        {
            _steps.Clear();
            _current = 0;
            _version++;
            _context.DeltaF = 0f;
        }

        public void DoUpdate(float deltaTime)
        {
            if (!IsPlaying)
            {
                return;
            }
            _context.DeltaF += deltaTime;
            while (IsPlaying)
            {
                var version = _version;
                var status = _steps[_current](_context);
                if (status == Status.Continue || version != _version)
                {
                    return;
                }
                _current++;
                _context.DeltaF = 0f;
                // A restarted loop always waits for the next update, even after an Immediately
                // step, so a loop of instant steps cannot spin inside one call.
                if (!IsPlaying && Loop && _steps.Count > 0)
                {
                    _current = 0;
                    return;
                }
                else if (!IsPlaying)
                {
                    // Clearing before the callback lets the callback build and start a new path.
                    Clear();
                    if (!_onStopOnlyOnStopPath)
                    {
                        RunStop();
                    }
                    return;
                }
                if (status == Status.Now)
                {
                    return;
                }
            }
        }

        private void RunStop()
        {
            // The field is emptied before the call, so the callback runs once, and a new callback
            // set inside it is kept.
            var onStop = _onStop;
            _onStop = null;
            onStop?.Invoke();
        }

        public CPath EasingLinear(float time, float from, float to, CPathEasingAction action)
        {
            return Easing(time, from, to, action, t => t);
        }

        public CPath EasingQuadEaseIn(float time, float from, float to, CPathEasingAction action)
        {
            return Easing(time, from, to, action, t => t * t);
        }

        public CPath EasingQuadEaseOut(float time, float from, float to, CPathEasingAction action)
        {
            return Easing(time, from, to, action, t => -t * (t - 2f));
        }

        public CPath EasingCubicEaseOut(float time, float from, float to, CPathEasingAction action)
        {
            return Easing(time, from, to, action, t => (t - 1f) * (t - 1f) * (t - 1f) + 1f);
        }

        public CPath EasingCircEaseIn(float time, float from, float to, CPathEasingAction action)
        {
            return Easing(time, from, to, action, t => 1f - MathF.Sqrt(1f - t * t));
        }

        public CPath EasingBounceEaseIn(float time, float from, float to, CPathEasingAction action)
        {
            return Easing(time, from, to, action, t => 1f - BounceOut(1f - t));
        }

        /// <summary>
        /// Four parabolic arcs ending at 1/2.75, 2/2.75, 2.5/2.75 and 1. The last arc gives 7.5625
        /// * (0.125/2.75)² + 0.984375 = 1 at t = 1.
        /// </summary>
        private static float BounceOut(float t)
        {
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                return 7.5625f * (t -= 1.5f / 2.75f) * t + .75f;
            }
            if (t < 2.5f / 2.75f)
            {
                return 7.5625f * (t -= 2.25f / 2.75f) * t + .9375f;
            }
            return 7.5625f * (t -= 2.625f / 2.75f) * t + .984375f;
        }

        /// <summary>
        /// While DeltaF &lt; time, the step reports from + (to - from) * curve(DeltaF / time). For
        /// example, EasingLinear(2, 0, 10) reports 2.5 at DeltaF 0.5, and QuadEaseOut at t = 0.5
        /// gives 0.75. Once time is reached it reports exactly to, whatever the frame overshoot,
        /// and with time 0 the first call reports to.
        /// </summary>
        private CPath Easing(float time, float from, float to, CPathEasingAction action, Func<float, float> curve)
        {
            return Add(p =>
            {
                if (p.DeltaF < time)
                {
                    action(from + (to - from) * curve(p.DeltaF / time));
                    return Status.Continue;
                }
                action(to);
                return DefaultEndStatus;
            });
        }
    }
}
