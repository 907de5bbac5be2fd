/*
 * Both inventory enums end in MAX: it is 2 for InventoryType and 3 for InventoryBagType.
 */
namespace Game.GameBundle.DataModel
{
    public enum InventoryType { MAIN, KEY, MAX }

    public enum InventoryBagType { MAIN, CASUAL, STORAGE, MAX }
}
