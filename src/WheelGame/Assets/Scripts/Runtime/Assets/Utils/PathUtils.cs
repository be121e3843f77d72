/*
 * Adds easing and lazy wait steps to a CPath as extension methods. Each easing method passes Apply
 * one easing function. Apply adds a path action that feeds the eased value to the callback every
 * tick until the duration passes, then sends the exact end value once and finishes. Wait fetches
 * its duration from a getter on its first tick.
 */
using System;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Core.Utils;

namespace SolreTec.Piggy.Utils
{
    public static class PathUtils
    {
        /// <summary>
        /// The parameters are elapsed time, start value, end value and duration. Every easing
        /// passed to Apply has this shape.
        /// </summary>
        private delegate float DEasing(float delta, float from, float to, float time);

        private static CPath Apply(CPath path, CPathEasingAction action, DEasing method, float from, float to, float time)
        {
            return path.Add(new DPathActionContext(p =>
            {
                // After the duration, the callback receives exactly the end value, whatever the
                // last tick time. For example, with time 1 and a range of 0 to 10, a tick at 1.03
                // sends 10.
                if (p.DeltaF < time) {
                    action(method(p.DeltaF, from, to, time));
                    return Status.Continue;
                } else {
                    action(to);
                    return CPath.DefaultEndStatus;
                }
            }));
        }
        
        public static CPath EasingBackEaseIn(this CPath path, float time, float from, float to, CPathEasingAction action)
        {
            return Apply(path, action, EasingTo.BackEaseIn, from, to, time);
        }
        
        public static CPath EasingBackEaseOut(this CPath path, float time, float from, float to, CPathEasingAction action)
        {
            return Apply(path, action, EasingTo.BackEaseOut, from, to, time);
        }
        
        public static CPath EasingBackEaseInOut(this CPath path, float time, float from, float to, CPathEasingAction action)
        {
            return Apply(path, action, EasingTo.BackEaseInOut, from, to, time);
        }
        
        public static CPath EasingBackEaseOutIn(this CPath path, float time, float from, float to, CPathEasingAction action)
        {
            return Apply(path, action, EasingTo.BackEaseOutIn, from, to, time);
        }
        
        public static CPath EasingSineEaseIn(this CPath path, float time, float from, float to, CPathEasingAction action)
        {
            return Apply(path, action, EasingTo.SineEaseIn, from, to, time);
        }
        
        public static CPath EasingSineEaseOut(this CPath path, float time, float from, float to, CPathEasingAction action)
        {
            return Apply(path, action, EasingTo.SineEaseOut, from, to, time);
        }
        
        /// <summary>
        /// Only the in-out sine uses the local version. It turns the end value into a change before
        /// easing, so a range of 2 to 10 becomes a change of 8.
        /// </summary>
        public static CPath EasingSineEaseInOut(this CPath path, float time, float from, float to, CPathEasingAction action)
        {
            return Apply(path, action, EasingToFixed.SineEaseInOutFixed, from, to, time);
        }
        
        public static CPath EasingSineEaseOutIn(this CPath path, float time, float from, float to, CPathEasingAction action)
        {
            return Apply(path, action, EasingTo.SineEaseOutIn, from, to, time);
        }
        
        public static CPath Wait(this CPath path, Func<float> timeGetter)
        {
            float? time = null;
            return path.Add(new DPathActionContext(p =>
            {
                // The getter runs once, on the first tick, so the duration can depend on state
                // that is known only when the wait starts. Later ticks reuse the cached value.
                time ??= timeGetter.Invoke();

                // A getter that returns 0 or less ends the wait on its first tick.
                return p.DeltaF < time ? Status.Continue : CPath.DefaultEndStatus;
            }));
        }
    }
}
