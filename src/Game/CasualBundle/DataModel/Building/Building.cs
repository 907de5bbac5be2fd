/*
 * Building types are HOUSE and PLANT; Finished is state 0, and the four construction states run
 * from 1 to 4.
 */
namespace Game.CasualBundle.DataModel.Building
{
    public enum BuildingType { HOUSE, PLANT }

    public enum BuildingState
    { Finished, UnderConstruction, UnderConstruction_1, UnderConstruction_2, UnderConstruction_3 }
}
