/*
 * Plain pairing of a JobID with a name.
 */
namespace Game.GameBundle.DataModel.MMO
{
    public class JobData
    {
        public JobID Id;
        public string Name;
    }
}
