using System;
using UnityEngine;

namespace Service
{
	/// <summary>
	/// One row of check_point_db: a warp point on the world map and the map file it leads to (empty
	/// when the point is hidden).
	/// </summary>
	public class CheckpointData
	{
		public int Id;

		public string Name;

		public string FileName;

		public Vector3 Position;
	}
}
