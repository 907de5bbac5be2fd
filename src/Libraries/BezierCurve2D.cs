using UnityEngine;

namespace Libraries
{
	public class BezierCurve2D
	{
		public BezierCurve2D ()
		{
		}

		/// <summary>
		/// Gets the bezier point.
		/// </summary>
		/// <returns>The bezier point.</returns>
		/// <param name="t">percentage.</param>
		/// <param name="controlPoints">Control points.</param>
		/// <param name="index">Index.</param>
		/// <param name="count">Count.</param>
		public static Vector2 GetBezierPoint (float t, Vector2[] controlPoints, int index, int count)
		{
			if (count == 1) {
				return controlPoints [index];
			}
			// The curves over the first and the last count-1 points are blended linearly by t.
			Vector2 point1 = GetBezierPoint (t, controlPoints, index, count - 1);
			Vector2 point2 = GetBezierPoint (t, controlPoints, index + 1, count - 1);
			return new Vector2 ((1 - t) * point1.x + t * point2.x, (1 - t) * point1.y + t * point2.y);
		}

	}

}
