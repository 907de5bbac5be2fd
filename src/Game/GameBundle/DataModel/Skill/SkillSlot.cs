/*
 * Holds the data for one skill position in a skill tree, with its job type, job, skill id, stance
 * and slot index, plus its requirement arrays and its own cooldown timer. The int properties Type,
 * Job and Id cast to and from enum fields, so callers can pass raw packet numbers. Maximum and
 * Value are stored in DataBindingProperty fields named by the DataBinding attributes, so bound
 * views follow changes to the maximum and current level. SkillManager fills one instance from each
 * slot packet and later changes only Value.
 */
using System;

using UnityEngine;

using BaseGame;

using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Helper;


namespace Game.GameBundle.DataModel.Skill
{
    public class SkillSlot : IShortcutSlot
    {
        private JobType mJobType;
        private JobID mJobID;

        private SkillID mSkillID;
        private int mStance;
        private int mSlot;

        /// <summary>
        /// Backing stores for the bound Maximum and Value properties, created with each slot so the
        /// setters never meet a null property.
        /// </summary>
        private DataBindingProperty<int> mMaximum = new DataBindingProperty<int>();
        private DataBindingProperty<int> mLevel = new DataBindingProperty<int>();

        private int[] mUseJobPoint;
        private int[] mRequireCharacterLevel;
        private int[] mRequireMasteryLevel;

        private SkillSlotValue<int>[] mRequireSkillSlot;
        private SkillStanceValue<int>[] mRequireStancePoint;

        /// <summary>
        /// Each slot gets its own timer, so cooldowns are tracked per slot unless a caller replaces
        /// it through CooldownTimer.
        /// </summary>
        private CooldownTimer mCooldown = new CooldownTimer();

        public SkillSlot()
        {

        }

        public int Type
        {
            get { return (int)mJobType; }
            set { mJobType = (JobType)value; }
        }

        public int Job
        {
            get { return (int)mJobID; }
            set { mJobID = (JobID)value; }
        }

        public int Id
        {
            get { return (int)mSkillID; }
            set { mSkillID = (SkillID)value; }
        }

        public int Stance
        {
            get { return mStance; }
            set { mStance = value; }
        }

        public int Slot
        {
            get { return mSlot; }
            set { mSlot = value; }
        }

        [DataBinding("mMaximum")]
        public int Maximum
        {
            get { return mMaximum.Value; }
            set { mMaximum.Value = value; }
        }

        /// <summary>
        /// Exposed as Value but kept in mLevel: this is the current skill level.
        /// </summary>
        [DataBinding("mLevel")]
        public int Value
        {
            get { return mLevel.Value; }
            set { mLevel.Value = value; }
        }

        public int[] UseJobPoint { get { return mUseJobPoint; } set { mUseJobPoint = value; } }

        public int[] RequireCharacterLevel { get { return mRequireCharacterLevel; } set { mRequireCharacterLevel = value; } }
        public int[] RequireCharacterMastary { get { return mRequireMasteryLevel; } set { mRequireMasteryLevel = value; } }

        public SkillSlotValue<int>[] RequireSkillSlot { get { return mRequireSkillSlot; } set { mRequireSkillSlot = value; } }

        public SkillStanceValue<int>[] RequireStancePoint { get { return mRequireStancePoint; } set { mRequireStancePoint = value; } }

        public CooldownTimer CooldownTimer { get { return mCooldown; } set { mCooldown = value; } }
    }
}
