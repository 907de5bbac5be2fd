using UnityEngine;

namespace Libraries
{
	/// <summary>
	/// Iso tile bound.
	/// </summary>
	public class IsoTileBound
	{
		/// <summary>
		/// Axis-aligned bounds of a set of points; GetIsoBoundInArea fills it so that min is at
		/// most max.
		/// </summary>
		public float xMin;
		public float yMin;
		public float xMax;
		public float yMax;
	}

}
