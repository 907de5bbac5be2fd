/*
 * Holds a monster's status values for display. ID, name, level, HP and max HP each live in a
 * DataBindingProperty and are exposed as [DataBinding] properties whose getters and setters pass
 * straight through to that property's Value. PhaseName is a plain field.
 */
using BaseGame;
using UnityEngine;

namespace Game.GameBundle.DataModel.Monster
{
    public class MonsterStatus
    {
        private DataBindingProperty<int> mID = new DataBindingProperty<int>();

        private DataBindingProperty<string> mName = new DataBindingProperty<string>();

        private DataBindingProperty<int> mLevel = new DataBindingProperty<int>();

        private DataBindingProperty<int> mHP = new DataBindingProperty<int>();

        private DataBindingProperty<int> mMaxHP = new DataBindingProperty<int>();

        private string mPhaseName;

        [DataBinding]
        public int ID
        {
            get { return mID.Value; }
            set { mID.Value = value; }
        }

        [DataBinding]
        public string Name
        {
            get { return mName.Value; }
            set { mName.Value = value; }
        }

        [DataBinding]
        public int Level
        {
            get { return mLevel.Value; }
            set { mLevel.Value = value; }
        }

        [DataBinding]
        public int HP
        {
            get { return mHP.Value; }
            set { mHP.Value = value; }
        }

        [DataBinding]
        public int MaxHP
        {
            get { return mMaxHP.Value; }
            set { mMaxHP.Value = value; }
        }

        /// <summary>
        /// Carries no DataBinding attribute and bypasses DataBindingProperty, unlike the other
        /// values.
        /// </summary>
        public string PhaseName
        {
            get { return mPhaseName; }
            set
            {
                mPhaseName = value;
            }
        }
    }
}
