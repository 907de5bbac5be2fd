using Game.CasualBundle.Components;
using Game.GameBundle.DataModel.Unit;

namespace Game.CasualBundle.SystemExtension
{
    /// <summary>
    /// The events HouseExtension listens to, under its own names: the pointer's events and the
    /// unit's tile update.
    /// </summary>
    public enum EventType
    {
        UPDATE_TILE = BaseUnit.EVENT_UPDATE_TILE,
        DRAG_PREVIEW_FURNITURE = CasualPointerComponent.EVENT_DRAG_MOVE_FURNITURE,
        CLICK_TO_MOVE_PREVIEW_FURNITURE = CasualPointerComponent.EVENT_CLICK_MOVE_FURNITURE,
        CLICK_TO_SELECT_AN_ITEM = CasualPointerComponent.EVENT_SELECT_A_PLACED_FURNITURE,
        CLICK_TO_SELECT_ITEMS = CasualPointerComponent.EVENT_SELECT_PLACED_FURNITURES,
        CLICK_TO_TARGET_FURNITURE = CasualPointerComponent.EVENT_SWAP_SELECT_FURNITURES,
        CLICK_TO_ACTIVE_UNIT = CasualPointerComponent.EVENT_CLICK_TO_ACTIVE_BUILDING,
    }
}
