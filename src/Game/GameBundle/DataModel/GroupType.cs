/*
 * Group kinds end with MAX, which equals 4, the count of the members before it.
 */
namespace Game.GameBundle.DataModel
{
    public enum GroupType { NONE, FRIEND, PARTY, GUILD, MAX }
}
