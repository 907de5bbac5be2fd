/*
 * Groups the skill slots of one stance: callers add SkillBoardSlot entries to SkillSlotList and
 * may parent their objects under SkillObjectList. The stance owns the listed slots. On Destroy it
 * destroys each one and empties the list, and Reload forwards to every slot so each refetches its
 * icon.
 */
using System.Collections.Generic;
using BaseUI;
using UnityEngine;

namespace Game.GameBundle.UI.Skill
{
    internal class SkillBoardStance : BaseUI.BaseUI
    {
        [UIPath("Container")] private Transform mSlotContainer;

        private List<SkillBoardSlot> mSkillSlotList;

        public SkillBoardStance()
        {
            mSkillSlotList = new List<SkillBoardSlot>();
        }

        public override void Destroy()
        {
            foreach (SkillBoardSlot skillSlot in mSkillSlotList)
            {
                skillSlot.Destroy();
            }

            mSkillSlotList.Clear();
            base.Destroy();
        }

        public List<SkillBoardSlot> SkillSlotList
        {
            get { return mSkillSlotList; }
        }

        public Transform SkillObjectList
        {
            get { return mSlotContainer; }
        }

        public void Reload()
        {
            foreach (SkillBoardSlot skillSlot in mSkillSlotList)
            {
                skillSlot.Reload();
            }
        }
    }
}
