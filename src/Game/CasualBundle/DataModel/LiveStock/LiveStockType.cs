/*
 * Six livestock categories, MAMMAL at 0 through REMEDY at 5, with MAMMAL as the default.
 */
namespace Game.CasualBundle.DataModel.LiveStock
{
    public enum LiveStockType
    {
        MAMMAL, POULTRY, FISH, MONSTERS, FEED, REMEDY
    }
}
