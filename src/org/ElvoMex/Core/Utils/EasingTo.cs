/*
 * Easing curves that map elapsed time t of duration d onto a value between from and to. The Back
 * curves overshoot, controlled by BACK. The InOut and OutIn variants split the range at its
 * midpoint and play each half over half the time by doubling t.
 */
using System;

namespace org.ElvoMex.Core.Utils
{
    public static class EasingTo
    {
        private const float BACK = 1.70158f;

        public static float BackEaseIn(float t, float from, float to, float d)
        {
            var c = to - from;
            t /= d;
            return c * t * t * ((BACK + 1f) * t - BACK) + from;
        }

        public static float BackEaseOut(float t, float from, float to, float d)
        {
            var c = to - from;
            t = t / d - 1f;
            return c * (t * t * ((BACK + 1f) * t + BACK) + 1f) + from;
        }

        public static float BackEaseInOut(float t, float from, float to, float d)
        {
            var half = from + (to - from) / 2f;
            // For example, easing from 0 to 10 with d 2: at t 0.5 the first half eases 0 to 5 at
            // local time 1 of 2. At t 1.5 the second half eases 5 to 10, also at local time 1.
            return t < d / 2f ? BackEaseIn(t * 2f, from, half, d) : BackEaseOut(t * 2f - d, half, to, d);
        }

        public static float BackEaseOutIn(float t, float from, float to, float d)
        {
            var half = from + (to - from) / 2f;
            return t < d / 2f ? BackEaseOut(t * 2f, from, half, d) : BackEaseIn(t * 2f - d, half, to, d);
        }

        public static float SineEaseIn(float t, float from, float to, float d)
        {
            return from + (to - from) * (1f - MathF.Cos(t / d * MathF.PI / 2f));
        }

        public static float SineEaseOut(float t, float from, float to, float d)
        {
            return from + (to - from) * MathF.Sin(t / d * MathF.PI / 2f);
        }

        public static float SineEaseOutIn(float t, float from, float to, float d)
        {
            var half = from + (to - from) / 2f;
            return t < d / 2f ? SineEaseOut(t * 2f, from, half, d) : SineEaseIn(t * 2f - d, half, to, d);
        }
    }
}
