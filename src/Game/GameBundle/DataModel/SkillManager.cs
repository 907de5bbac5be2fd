/*
 * Builds and updates the client's skill trees from a fixed order of network packets. The data is
 * nested as job type, then job, then an array indexed by stance, then a list indexed by slot. A
 * preload packet empties one job type. Stance packets create the per-job stance arrays of empty
 * lists. Slot packets append SkillSlot objects, and level packets change the level of a slot that
 * already exists. Every lookup uses dictionary indexers and array or list indexers, so a missing
 * key, stance or slot throws instead of returning null.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Game.GameBundle.DataModel.MMO;

using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.DataModel.Skill;

using Game.GameBundle.Helper;

using Game.GameBundle.Network;

namespace Game.GameBundle.DataModel
{
    public class SkillManager
    {
        private Dictionary<JobType, Dictionary<JobID, List<SkillSlot>[]>> mSkill;

        public Dictionary<JobType, Dictionary<JobID, List<SkillSlot>[]>> Skill { get { return mSkill; } set { mSkill = value; } }

        public SkillManager()
        {
            mSkill = new Dictionary<JobType, Dictionary<JobID, List<SkillSlot>[]>>();
            // Adds one empty job table for each JobType from MAIN onward while its numeric value
            // stays below 2. Later packets can only use job types created here.
            for (JobType jobType = JobType.MAIN; (int)jobType < 2; ++jobType)
            {
                mSkill.Add(jobType, new Dictionary<JobID, List<SkillSlot>[]>());
            }
        }

        /// <summary>
        /// Empties every stance list and then removes all jobs for the packet's job type. Without
        /// this, the Dictionary.Add calls in OnStanceSkillTree would throw on a job that is already
        /// present.
        /// </summary>
        public void OnPreLoadSkillTree(PacketPreLoadSkillTree packet)
        {
            foreach (var skillStance in mSkill[(JobType)packet.JobType])
            {
                List<SkillSlot>[] skillTree = skillStance.Value;

                for (int i = 0; i < skillTree.Length; ++i)
                {
                    skillTree[i].Clear();
                }
            }

            mSkill[(JobType)packet.JobType].Clear();
        }

        public void OnStanceSkillTree(PacketStanceSkillTree packet)
        {
            for (int i = 0; i < packet.Jobs.Length; ++i)
            {
                // The array length is the stance count, so packet.Stance[i] must be the count for
                // packet.Jobs[i]. For example, a job with 3 stances gets indices 0 to 2.
                mSkill[(JobType)packet.JobType].Add(packet.Jobs[i], new List<SkillSlot>[packet.Stance[i]]);

                for (int s = 0; s < packet.Stance[i]; ++s)
                {
                    mSkill[(JobType)packet.JobType][packet.Jobs[i]][s] = new List<DataModel.Skill.SkillSlot>();
                }
            }
        }

        /// <summary>
        /// Needs OnStanceSkillTree to have run for this job and stance. The slot is appended, so
        /// its list index is its arrival order and not packet.Slot.
        /// </summary>
        public void OnSlotSkillTree(PacketSlotSkillTree packet)
        {
            SkillSlot skillSlot = new SkillSlot();
            skillSlot.Type = (int)packet.JobType;
            skillSlot.Job = (int)packet.Job;
            skillSlot.Id = (int)packet.SkillId;
            skillSlot.Stance = packet.Stance;
            skillSlot.Slot = packet.Slot;
            skillSlot.Maximum = packet.MaxLevel;
            skillSlot.Value = packet.Level;
            skillSlot.UseJobPoint = packet.SkillPoint;
            skillSlot.RequireCharacterLevel = packet.CharacterLevel;
            skillSlot.RequireCharacterMastary = packet.MasteryLevel;
            skillSlot.RequireSkillSlot = packet.RequireSkill;
            skillSlot.RequireStancePoint = packet.RequireStancePoint;

            mSkill[(JobType)packet.JobType][(JobID)packet.Job][packet.Stance].Add(skillSlot);
        }

        public void OnUpdateSkillLevel(PacketUpdateSkillLevel packet)
        {
            // packet.Slot is used as the list index, so it only finds the right slot when slots
            // arrived in slot order starting at 0.
            mSkill[(JobType)packet.JobType][(JobID)packet.Job][packet.Stance][packet.Slot].Value = packet.Level;
        }

        public SkillSlot GetSkillSlot(JobType jobType, JobID jobID, int stance, int slot)
        {
            return mSkill[jobType][jobID][stance][slot];
        }
    }
}
