/*
 * Geometry helpers for 2D polygons and point lists. They find where two segments cross, average a
 * polygon's vertices into a centre, sort vertices by their angle around a centre, and drop points
 * that lie within a distance of an earlier one. The methods share no state. A caller might get a
 * centre from GetCenterPointInPoly and pass it to RearrangePoly, though the code requires no call
 * order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Libraries
{
	public class MathX
	{
		/// <summary>
		/// Pairs a vertex with the angle used as its sort key in RearrangePoly.
		/// </summary>
		private class PointAngle
		{
			public float angle;
			public Vector2 point = Vector2.zero;
		}

		/// <summary>
		/// True when the segments a0-a1 and b0-b1 meet; cross is where they meet.
		/// </summary>
		public static bool Get2LinesCross (Vector2 a0, Vector2 a1, Vector2 b0, Vector2 b1, out Vector2 cross)
		{
			cross = Vector2.zero;
			Vector2 r = a1 - a0;
			Vector2 s = b1 - b0;
			// A cross product near zero means parallel or collinear segments, which are reported
			// as not crossing.
			float denom = r.x * s.y - r.y * s.x;
			if (Mathf.Abs (denom) < 1e-6f) {
				return false;
			}
			Vector2 d = b0 - a0;
			// Example: a0=(0,0), a1=(2,0), b0=(1,-1), b1=(1,1) give denom 4, t 0.5 and u 0.5, so
			// cross=(1,0).
			float t = (d.x * s.y - d.y * s.x) / denom;
			float u = (d.x * r.y - d.y * r.x) / denom;
			if (t < 0 || t > 1 || u < 0 || u > 1) {
				return false;
			}
			cross = a0 + r * t;
			return true;
		}

		/// <summary>
		/// Gets the center point in points to create a Poly 2d.
		/// </summary>
		/// <returns><c>true</c>, if center point in poly was gotten, <c>false</c> otherwise.</returns>
		/// <param name="PolyPoints">Poly points.</param>
		/// <param name="CenterPoint">Center point.</param>
		public static bool GetCenterPointInPoly (List<Vector2> PolyPoints, out Vector2 CenterPoint)
		{
			CenterPoint = Vector2.zero;
			if (PolyPoints == null || PolyPoints.Count == 0) {
				return false;
			}
			if (PolyPoints.Count == 1) {
				CenterPoint = PolyPoints [0];
				return true;
			}

			// Plain mean of the vertices, not the area centroid; repeated vertices pull the result
			// toward themselves.
			float sumX = PolyPoints.Sum (xx => xx.x) / PolyPoints.Count;
			float sumY = PolyPoints.Sum (yy => yy.y) / PolyPoints.Count;
			CenterPoint.x = sumX;
			CenterPoint.y = sumY;
			return true;
		}

		public static List<Vector3> RearrangePoly (List<Vector3> PolyPoints, Vector3 CenterPoint, float offset)
		{
			List<Vector3> rearrangeInPolyArea = new List<Vector3> ();
			List<PointAngle> contains = new List<PointAngle> ();
			for (int i = 0; i < PolyPoints.Count; i++) {
				Vector3 minusAngle = PolyPoints [i] - CenterPoint;
				// Degrees in (-180,180], shifted by offset, and 360 is added once if the result is
				// negative. With offset 90, a point straight above the centre gets 0, and one
				// straight below gets 180.
				float angle = Mathf.Atan2 (minusAngle.y, minusAngle.x) * Mathf.Rad2Deg;
				angle -= offset;
				if (angle < 0) {
					angle += 360;
				}
				PointAngle pa = new PointAngle ();
				pa.point = PolyPoints [i];
				pa.angle = angle;
				contains.Add (pa);
			}
			// Descending then reversed gives ascending angles; points with equal angles come out
			// in reverse input order.
			var ordered = contains.OrderByDescending (m => m.angle).Reverse<PointAngle> ();
			foreach (var item in ordered) {
				rearrangeInPolyArea.Add (item.point);
			}
			return rearrangeInPolyArea;
		}

		public static List<Vector2> RearrangePoly (List<Vector3> PolyPoints, Vector2 CenterPoint, float offset)
		{
			List<Vector2> rearrangeInPolyArea = new List<Vector2> ();
			List<PointAngle> contains = new List<PointAngle> ();
			for (int i = 0; i < PolyPoints.Count; i++) {
				// The cast drops z, so only x and y set the angle.
				Vector2 minusAngle = (Vector2)PolyPoints [i] - CenterPoint;
				float angle = Mathf.Atan2 (minusAngle.y, minusAngle.x) * Mathf.Rad2Deg;
				angle -= offset;
				if (angle < 0) {
					angle += 360;
				}
				PointAngle pa = new PointAngle ();
				pa.point = PolyPoints [i];
				pa.angle = angle;
				contains.Add (pa);
			}
			var ordered = contains.OrderByDescending (m => m.angle).Reverse<PointAngle> ();
			foreach (var item in ordered) {
				rearrangeInPolyArea.Add (item.point);
			}
			return rearrangeInPolyArea;
		}

		public static List<Vector2> RearrangePoly (List<Vector2> PolyPoints, Vector2 CenterPoint, float OffsetAngle)
		{
			List<Vector2> rearrangeInPolyArea = new List<Vector2> ();
			List<PointAngle> contains = new List<PointAngle> ();
			for (int i = 0; i < PolyPoints.Count; i++) {
				Vector2 minusAngle = PolyPoints [i] - CenterPoint;
				// Radians from Atan2 with no wrapping; OffsetAngle is subtracted in the same units
				// and points come out largest angle first.
				float angle = Mathf.Atan2 (minusAngle.y, minusAngle.x);
				PointAngle pa = new PointAngle ();
				pa.point = PolyPoints [i];
				pa.angle = angle - OffsetAngle;
				contains.Add (pa);
			}
			var ordered = contains.OrderByDescending (m => m.angle);
			foreach (var item in ordered) {
				rearrangeInPolyArea.Add (item.point);
			}
			return rearrangeInPolyArea;
		}

		public static void CombindClosePoints (List<Vector3> allPoints, float distance, out List<Vector3> result)
		{
			// Tests always read the original list, so a point already dropped still causes later
			// points near it to be dropped.
			result = allPoints.ToList ();
			for (int i = 0; i < allPoints.Count - 1; i++) {
				for (int j = i + 1; j < allPoints.Count; j++) {
					if (Vector3.Distance (allPoints [i], allPoints [j]) <= distance) {
						// Remove takes out the first equal value in result, so an exact duplicate
						// of allPoints[j] earlier in the list goes instead.
						result.Remove (allPoints [j]);
					}
				}
			}
		}

		public static void CombindClosePoints (List<Vector2> allPoints, float distance, out List<Vector2> result)
		{
			result = allPoints.ToList ();
			for (int i = 0; i < allPoints.Count - 1; i++) {
				for (int j = i + 1; j < allPoints.Count; j++) {
					if (Vector2.Distance (allPoints [i], allPoints [j]) <= distance) {
						result.Remove (allPoints [j]);
					}
				}
			}
		}
	}
}
