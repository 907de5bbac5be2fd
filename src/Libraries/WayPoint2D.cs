using UnityEngine;

namespace Libraries
{
	/// <summary>
	/// Way point2 d.
	/// </summary>
	public class WayPoint2D
	{
		public float SnapTime;
		/// <summary>
		/// Position of WayPoint
		/// </summary>
		public Vector2 point = Vector2.zero;
		/// <summary>
		/// Kept alongside point and not tied to it here; the caller keeps the two consistent.
		/// </summary>
		public Vector2 tilePoint = Vector2.zero;
		public float AnimationScale = 1;
	}
}
