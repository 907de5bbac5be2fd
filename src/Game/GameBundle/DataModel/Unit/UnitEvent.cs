namespace Game.GameBundle.DataModel.Unit
{
	/// <summary>
	/// 	유닛 이벤트
	/// 	The ids are those of BaseUnitMove (EVENT_MOVE_BEGIN 11, EVENT_MOVE_END 12,
	/// 	EVENT_RUN_BEGIN 22); MOVE and MOVESTOP are the names the monster animation listens with.
	/// </summary>
	public enum UnitEvent
	{
		MOVE_START		= BaseUnitMove.EVENT_MOVE_BEGIN,
		MOVE_END		= BaseUnitMove.EVENT_MOVE_END,
		RUN_START		= BaseUnitMove.EVENT_RUN_BEGIN,

		MOVE			= MOVE_START,
		MOVESTOP		= MOVE_END,
	}
}
