namespace Game.GameBundle.DataModel.Item
{
    /// <summary>
    /// Sub types of a MATERIAL item (ItemInventory.SubType). 0 is a plain material; a stall
    /// ticket is 1.
    /// </summary>
    public enum MaterialType
    {
        STALL = 1,
    }
}
