/*
 * Unit states from Idle (0) to Active (4), and two anchor points; the defaults are Idle and
 * Center.
 */
namespace Game.CasualBundle.DataModel
{
    public enum UnitState { Idle, Drop, Select, Preview, Active }

    public enum UnitPoint { Center, Pivot }
}
