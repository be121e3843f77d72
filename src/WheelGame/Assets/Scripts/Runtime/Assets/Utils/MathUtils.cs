using UnityEngine;

namespace SolreTec.Piggy.Utils
{
	public static class MathUtils
	{
		/// <param name="start">start position</param>
		/// <param name="control">control position</param>
		/// <param name="end">end position</param>
		/// <param name="t">value from 0.0f to 1.0f</param>
		public static Vector3 Bezier2(Vector3 start, Vector3 control, Vector3 end, float t)
		{
			float d = 1f - t;
			// Quadratic Bézier. At t = 0.5 the weights are 0.25, 0.5 and 0.25. A t outside 0 to 1
			// extrapolates.
			return d * d * start + 2f * t * d * control + t * t * end;
		}
        
		/// <param name="start">start position</param>
		/// <param name="control1">control1 position</param>
		/// <param name="control2">control2 position</param>
		/// <param name="end">end position</param>
		/// <param name="t">value from 0.0f to 1.0f</param>
		public static Vector3 Bezier3(Vector3 start, Vector3 control1, Vector3 control2, Vector3 end, float t)
		{
			float d = 1f - t;
			// Cubic Bézier. At t = 0.5 the weights are 0.125, 0.375, 0.375 and 0.125.
			return d * d * d * start +  3f * t * d * d * control1 + 3f * t * t * d * control2 + t * t * t * end;
		}
	}
}
