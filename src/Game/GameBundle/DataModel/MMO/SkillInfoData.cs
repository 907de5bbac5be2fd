/*
 * Plain skill data types: job requirements held in arrays, generic values keyed by job and stance
 * or by job, stance and slot, stance names, and per-skill cost, timing, flag and text fields.
 */
using UnityEngine;

namespace Game.GameBundle.DataModel.MMO
{
    /// <summary>
    /// SkillStance, SkillSlot and SkillLevel are separate arrays, and nothing here keeps their
    /// lengths equal, so any reader that uses one shared index must check each length.
    /// </summary>
    public class SkillJobRequireData
    {
        public int JobPoint;
        public int SkillCount;
        public int[] SkillStance;
        public int[] SkillSlot;
        public int[] SkillLevel;
    }

    public class SkillStanceValue<T>
    {
        public JobID Job;
        public int Stance;

        public T Value;
    }

    /// <summary>
    /// Same as SkillStanceValue&lt;T&gt; with an added Slot, so a value can be keyed per job,
    /// stance and slot.
    /// </summary>
    public class SkillSlotValue<T>
    {
        public JobID Job;
        public int Stance;
        public int Slot;

        public T Value;
    }

    public class SkillStanceData
    {
        public string[] StanceName;
    }

    public class SkillInfoData
    {
        public string SkillName;

        public SkillType SkillType;
        
        /// <summary>
        /// Damage is kept as strings while the other per-entry arrays hold ints, and nothing here
        /// parses them.
        /// </summary>
        public string[] Damage;
        public int[] UseHP;
        public int[] UseMP;
        public System.Collections.Generic.Dictionary<int, int> UseItem;
        public int[] Cooldown;
        public int[] CastTime;
        public int[] Duration;
        public bool IsGlobalCooldown;
        public bool IsWalkable;
        public bool IsFocusTarget;
        public string Detail;
        public string Description;
        public string Required;
        public int TargetType;
    }
}
