using Game.GameBundle.DataModel.Unit;

namespace Game.GameBundle.DataModel.Player
{
	/// <summary>
	/// 	플레이어 이벤트
	/// 	Unit event ids the local player's controls dispatch; they are the ids PlayerAnimation
	/// 	listens for (BaseUnitMove.EVENT_*). JUMP carries the jump animation speed (float).
	/// 	JUMP_TO_END returns the player to the idle animation.
	/// </summary>
	public static class PlayerEvent
	{
		public const int START_MOVE		= BaseUnitMove.EVENT_MOVE_BEGIN;
		public const int STOP_MOVE		= BaseUnitMove.EVENT_MOVE_END;
		public const int JUMP_TO		= BaseUnitMove.EVENT_JUMP;
		public const int JUMP			= BaseUnitMove.EVENT_JUMP_SPEED;
		public const int DASH			= BaseUnitMove.EVENT_DASH;
		public const int JUMP_TO_END		= BaseUnitMove.EVENT_ANIMATION_IDLE;
	}
}
