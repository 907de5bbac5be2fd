/*
 * A bundle that only passes the game manager to BaseBundle.
 */
using BaseGame;

namespace Game.CasualBundle
{
    public class CasualBundle : BaseBundle
    {
        public CasualBundle(IGameManager gm) : base(gm)
        {
        }
    }
}
