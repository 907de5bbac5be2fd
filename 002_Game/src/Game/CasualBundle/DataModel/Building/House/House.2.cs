namespace Game.CasualBundle.DataModel.Building.House
{
    public enum ShowState { FLOOR, INSIDE, FULL }

    /// <summary>
    /// NONE is -1, so default(HouseEquipmentType) is FLOOR; MAX is 3, the slot count.
    /// </summary>
    public enum HouseEquipmentType { NONE = -1, FLOOR = 0, WALL, ROOF, MAX }
}
