/*
 * One crafting requirement: an item id and the amount needed.
 */
using Game.GameBundle.DataModel.Item;

namespace Game.GameBundle.DataModel.Craft
{
    public class CraftMaterials
    {
        public int ItemId;
        public int Amount;
    }
}
