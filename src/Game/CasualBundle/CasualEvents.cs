/*
 * An empty class with only a parameterless constructor.
 */
namespace Game.CasualBundle
{
    public class CasualEvents
    {
        public CasualEvents()
        {
        }
    }
}
