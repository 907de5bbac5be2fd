/*
 * Four craft modes, POOR through EXCELLENT, valued 0 to 3.
 */
namespace Game.GameBundle.DataModel.Craft
{
    public enum CraftMode { POOR, NORMAL, GOOD, EXCELLENT }
}
