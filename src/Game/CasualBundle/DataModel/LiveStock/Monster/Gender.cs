/*
 * Three genders, with None as the default zero value.
 */
namespace Game.CasualBundle.DataModel.LiveStock.Monster
{
    public enum Gender { None, Male, Female }
}
