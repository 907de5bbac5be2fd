using System;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel.MMO;

namespace Game.GameBundle.Map
{
	/// <summary>
	/// 	낮밤 클라에서 연출 상태
	/// 	MORNING = 아침
	/// 	NOON	= 낮
	/// 	EVENING	= 저녁
	/// 	NIGHT	= 밤		(반 밤)
	/// 	MIDNIGHT= 한밤중
	/// 	DAWN	= 새벽
	/// </summary>
	public enum MapEnvironment
	{
		/// <summary>
		/// Phases run from MORNING = 0 in day order. MAX (6) is the phase count.
		/// </summary>
		MORNING,
		NOON,
		EVENING,
		NIGHT,
		MIDNIGHT,
        DAWN,

		MAX,
	}

	public enum TileType
	{
		/// <summary>
		/// NORMAL is 0, so a default tile is plain ground.
		/// </summary>
		NORMAL,
		WATER_EFFECT,
		BLOCK,
		THROUGH,
		RIVER,
		LAKE,
		SEA,
	}

	public enum UnitTopType
	{
		/// <summary>
		/// Members pair walkability with placeability, giving all four combinations.
		/// </summary>
		Walkable_Placable,
		NoneWalkable_Placable,
		Walkable_Unplacable,
		NoneWalkable_Unplacable,
	}

	/// <summary>
	/// Direction is a single byte, so it only holds 0..255.
	/// </summary>
	public struct PathTile
	{
		public Tile Tile;
		public Byte Direction;
	}
}
