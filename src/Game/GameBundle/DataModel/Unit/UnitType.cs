namespace Game.GameBundle.DataModel.Unit
{
	/// <summary>
	/// 	유닛 타입
	/// 
	/// </summary>
	public enum UnitType
	{
		// 장식 UnitDecorate
		DECORATE = 1,

		// 유동 UnitKinematic
		PLAYER			= 1 << 1,
		/// <summary>
		/// Each kind takes its own bit, so kinds can be OR-ed into a filter. For example, PLAYER |
		/// MONSTER = 6.
		/// </summary>
		MONSTER			= 1 << 2,
		NPC				= 1 << 3,
		WARP			= 1 << 4,
		SKILL_EFFECT	= 1 << 5,
		AOE_EFFECT		= 1 << 6,

		// 고정 UnitStatic
		FURNITURE		= 1 << 7,
		BUILDING		= 1 << 8,
		MONSTERFARM		= 1 << 9,
		ITEM			= 1 << 10,
		CHECKPOINT		= 1 << 11,
		STALL			= 1 << 12,
		MECHANIC		= 1 << 13,

		ALL				= 0x3FFF,
	}
}
