
/*
 * Keeps the Detail text of item-collection quest steps in line with progress: each change to an
 * amount reruns UpdateDetail, which fills placeholders in the description template with the
 * current numbers.
 */
namespace Game.GameBundle.DataModel.Quest
{
    public class QuestBehaviorItem : QuestBehavior
    {
        public QuestBehaviorItem()
        {
            Type = QuestBehaviorType.ITEM;
        }

        public int Id { get; set; }

        public int Max { get; set; }

        /// <summary>
        /// Amount
        /// </summary>
        private int mAmount;

        protected override void UpdateDetail()
        {
            // With no template, Detail keeps whatever value it already had.
            if (mDescription == null)
            {
                return;
            }
            Detail = mDescription.Replace("{amount}", mAmount.ToString()).Replace("{max}", Max.ToString());
        }

        public int Amount
        {
            get { return mAmount; }
            set
            {
                mAmount = value;
                // Detail is refreshed only here, so a later change to Max shows up once Amount is
                // next set.
                UpdateDetail();
            }
        }
    }

    public class QuestBehaviorItemMultiple : QuestBehavior
    {
        public QuestBehaviorItemMultiple()
        {
            Type = QuestBehaviorType.ITEMMULTIPLE;
        }
        public int Count { get; set; }
        public int[] Id { get; set; }
        public int[] Max { get; set; }

        public int[] Amount { get; set; }

        protected override void UpdateDetail()
        {
            string _desc = Description;
            // Count must not exceed the lengths of Amount and Max, or indexing throws; e.g. Count
            // 2 with Amount[1]=3 and Max[1]=5 turns "{amount1}/{max1}" into "3/5".
            for(var i = 0; i < Count; ++i)
            {
                _desc = _desc
                    .Replace("{amount" + i + "}", Amount[i].ToString())
                    .Replace("{max" + i + "}", Max[i].ToString());
            }
            Detail = _desc;
        }
        public void SetValue(int index, int value)
        {
            Amount[index] = value;
            UpdateDetail();
        }
    }
}
