using System;
using UnityEngine;

namespace Service
{
	/// <summary>
	/// One row of mappoint_db: a named place on the world map.
	/// </summary>
	public class MappointData
	{
		public int Id;

		public string Name;

		public Vector3 Position;
	}
}
