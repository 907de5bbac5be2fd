using Game.GameBundle.DataModel.Unit;

namespace Game.CasualBundle.SystemExtension
{
    /// <summary>
    /// Values of the land packets: the LAND_ACTION sub-commands the server sends, and the object
    /// type written in LAND_OBJECT_SAVE, which the server echoes back as the unit type.
    /// </summary>
    public static class Encoding
    {
        public enum SubCommand
        {
            EDIT = 1,
        }

        public enum Type
        {
            OBJECT_FURNITURE = (int)UnitType.FURNITURE,
            OBJECT_BUILDING = (int)UnitType.BUILDING,
        }
    }
}
