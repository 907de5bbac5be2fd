/*
 * Defines the shortcut slot kinds NONE, ITEM and SKILL, and a slot interface that exposes an id, a
 * value and a cooldown timer.
 */
using Game.GameBundle.Helper;

namespace Game.GameBundle.DataModel
{
    public enum ShortcutType { NONE, ITEM, SKILL }

    // #REGION INTERFACE
    public interface IShortcutSlot
    {
        int      Id            { get; set; }
        int      Value         { get; set; }
        CooldownTimer CooldownTimer { get; set; }
    }
}
