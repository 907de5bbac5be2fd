using Game.GameBundle.DataModel.Unit;

namespace Game.GameBundle.DataModel.NPC
{
    /// <summary>
    /// Unit event ids an NPC listens for; they are the ids its move components dispatch
    /// (BaseUnitMove.EVENT_*). COMBO carries (int combo, float speed), HIT a bool and
    /// MODIFY_JUMP_ANIMATION_SPEED a float.
    /// </summary>
    public static class NPCEvent
    {
        public const int IDLE = BaseUnitMove.EVENT_ANIMATION_IDLE;
        public const int START_MOVE = BaseUnitMove.EVENT_MOVE_BEGIN;
        public const int STOP_MOVE = BaseUnitMove.EVENT_MOVE_END;
        public const int JUMP = BaseUnitMove.EVENT_JUMP;
        public const int MODIFY_JUMP_ANIMATION_SPEED = BaseUnitMove.EVENT_JUMP_SPEED;
        public const int DASH = BaseUnitMove.EVENT_DASH;
        public const int COMBO = BaseUnitMove.EVENT_ATTACK;
        public const int HIT = BaseUnitMove.EVENT_HIT;
        public const int START_RUN = BaseUnitMove.EVENT_RUN_BEGIN;
    }
}
