
/*
 * NPC quest steps whose Detail is the description copied unchanged, with no placeholder filling.
 */
namespace Game.GameBundle.DataModel.Quest
{
    public class QuestBehaviorNPC : QuestBehavior
    {
        public QuestBehaviorNPC()
        {
            Type = QuestBehaviorType.NPC;
        }

        public string Name { get; set; }

        protected override void UpdateDetail()
        {
            // No substitution is done, so Name is not inserted into the text.
            Detail = mDescription;
        }

    }

    public class QuestBehaviorNPCMultiple : QuestBehavior
    {
        public QuestBehaviorNPCMultiple()
        {
            Type = QuestBehaviorType.NPCMULTIPLE;
        }

        public int Count { get; set; }
        public string[] Name { get; set; }
        public bool[] ActiveSuccess { get; set; }

        protected override void UpdateDetail()
        {
            Detail = mDescription;
        }

        public void SetValue(int index, bool value)
        {
            // Only the flag is stored; Detail is not rebuilt because its text never depends on
            // these flags.
            ActiveSuccess[index] = value;
        }
    }
}
