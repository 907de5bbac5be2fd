/*
 * Shared member record for friend and guild groups. Job and Level keep their values in
 * DataBindingProperty fields, and the DataBinding attributes name those fields so bound views can
 * follow changes. The other properties are plain auto-properties.
 */
using BaseGame;

using Game.GameBundle.DataModel.MMO;

namespace Game.GameBundle.DataModel
{
    public class GroupMember
    {
        protected DataBindingProperty<JobID> mJob = new DataBindingProperty<JobID>();
        protected DataBindingProperty<int> mLevel = new DataBindingProperty<int>();

        //กลุ่ม
        public GroupType Type { get; set; }

        //รหัส
        public int Id { get; set; }

        //ชื่อ
        public string Name { get; set; }

        //ออนไลน์
        public bool Online { get; set; }

        [DataBinding("mJob")]
        public JobID Job
        {
            get
            {
                return mJob.Value;
            }
            set
            {
                mJob.Value = value;
            }
        }

        [DataBinding("mLevel")]
        public int Level
        {
            get
            {
                return mLevel.Value;
            }
            set
            {
                mLevel.Value = value;
            }
        }
    }
}
