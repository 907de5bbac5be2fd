/*
 * Four fish modes, A to D, valued 0 to 3.
 */
namespace Game.GameBundle.DataModel.Fish
{
    public enum FishMode { A, B, C, D }
}
