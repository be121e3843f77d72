using UnityEngine;

namespace SolreTec.Piggy.Utils
{
    public static class EasingToFixed
    {
        /// <summary>
        /// animate to to fixed sin easeInOut
        /// </summary>
        public static float SineEaseInOutFixed(float t, float b, float c, float d) {
            // Here c is the target value, so it is turned into the change c - b.
            return EasingFixed.SineEaseInOutFixed(t, b, c - b, d);
        }
    }
}
