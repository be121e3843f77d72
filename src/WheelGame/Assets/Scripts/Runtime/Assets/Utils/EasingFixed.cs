/*
 * Sine ease-in-out from b by change c over duration d. At t = 0, d/2 and d it returns b, b + c/2
 * and b + c.
 */
using UnityEngine;

namespace SolreTec.Piggy.Utils
{
	public static class EasingFixed
	{
		/// <summary>
		/// fixed sin easeInOut
		/// </summary>
		public static float SineEaseInOutFixed(float t, float b, float c, float d) {
			return -c * (Mathf.Cos(Mathf.PI * (t / d)) - 1) * 0.5f + b;
		}
	}
}
