using Game.GameBundle.DataModel.Unit;

namespace Game.GameBundle.DataModel.Monster
{
    /// <summary>
    /// Unit event ids a monster dispatches. WARP_TO is the warp event the map sorts on
    /// (BaseUnit.EVENT_WARP_TILE), IDLE the idle animation event of BaseUnitMove.
    /// </summary>
    public static class MonsterEvent
    {
        public const int WARP_TO = BaseUnit.EVENT_WARP_TILE;
        public const int IDLE = BaseUnitMove.EVENT_ANIMATION_IDLE;
    }
}
