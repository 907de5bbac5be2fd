
/*
 * Skill area shapes: NONE is 0, SQUARE is 1 and CIRCLE is 2.
 */
namespace Game.GameBundle.DataModel
{
    public enum SkillAoeType { NONE, SQUARE, CIRCLE }
}
