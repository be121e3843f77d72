/*
 * Small helpers: an epsilon float comparison, Vector3 and Color copies with one component
 * replaced, and a ForEach over any sequence.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace org.ElvoMex.Core.Utils
{
    public static class StaticUtils
    {
        /// <summary>
        /// The comparison is strict, so a difference of exactly epsilon is not equal.
        /// </summary>
        public static bool FEquals(float a, float b, float epsilon = 0.0001f) => Math.Abs(a - b) < epsilon;

        public static Vector3 SetY(Vector3 vector, float y) => new Vector3(vector.x, y, vector.z);

        public static Color SetA(this Color color, float alpha) => new Color(color.r, color.g, color.b, alpha);

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }
    }
}
