/*
 * Lists the job slots of the skill tree and switches between each job's skill board and the
 * skill-assign panel. Create builds the slot list, so it must come before Show and before the tree
 * event. Init subscribes to the map scene, whose end-of-load event rebuilds the slots from the
 * main-job skill table plus one trailing assign slot. Picking a job records it in mCurrentJob,
 * switches off the other slots and dispatches EVENT_OPEN_SKILL_BOARD with the job id, while the
 * assign slot opens AssignSkillPanel instead. mCurrentJob stays NONE until a pick and is reset
 * when the panel hides.
 */
using System.Collections.Generic;
using BaseGame;
using BaseUI;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Scene;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Skill
{
    internal class SkillPanel : BaseUIPanel
    {
        [UIPath("ClassList/Container")]  private Transform mClassList;
        [UIPath("ClassList/Scrollbar")]  private Scrollbar mScrollbar;
        [UIPath("CloseButton")]          private Button mCloseButton;

        public const int EVENT_OPEN_SKILL_BOARD = 10;
        public const int EVENT_END_LOAD_SKILLTREE = 11;

        private MapScene mapScene;
        private List<JobSlot> mJobSlotList;

        private JobID mCurrentJob = JobID.NONE;

        public SkillPanel() { }

        public override void Create()
        {
            mJobSlotList = new List<JobSlot>();
        }

        public override void Init(object[] arguments)
        {
            mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);
            mapScene = GetScene<MapScene>();
            mapScene.AddListener(MapScene.EVENT_END_LOAD_SKILL_TREE, OnEndLoadSkillTree);

            // Closing goes through the main menu, which deselects its toggle; the panel does not
            // hide itself here.
            mCloseButton.onClick.AddListener(() => { GetPanel<MainMenuPanel>().DeselectToggle(); });
        }

        public override void Show()
        {
            // Opening picks the first slot only when nothing is chosen, so reopening keeps the
            // last class. It is skipped while no slots exist because the tree event has not come yet.
            if (mCurrentJob == JobID.NONE && mJobSlotList.Count > 0)
            {
                OnOpenPanel();
            }

            base.Show();
        }

        public override void Destroy()
        {
            ClearJobSlotList();
            base.Destroy();
        }

        private void ClearJobSlotList()
        {
            foreach (JobSlot job in mJobSlotList)
            {
                job.Destroy();
            }

            mJobSlotList.Clear();
        }

        private void OnEndLoadSkillTree(int evt, object[] arguments)
        {
            // Destroying the old slots first keeps a repeated load from stacking duplicates in the
            // list and under mClassList.
            ClearJobSlotList();

            Dictionary<JobType, Dictionary<JobID, List<DataModel.Skill.SkillSlot>[]>> skill =
                mapScene.GetSkillManager().Skill;

            // The indexer throws if the table has no MAIN entry. Slot order follows the
            // dictionary's enumeration, and OnOpenPanel activates the first slot in that order.
            foreach (JobID id in skill[JobType.MAIN].Keys)
            {
                JobSlot job = new JobSlot(id);
                job.Object.transform.SetParent(mClassList);
                mJobSlotList.Add(job);
                job.AddListener(EVENT_OPEN_SKILL_BOARD, OnSelectJob);
            }

            // JobID.MAX marks the assign slot. It is added last, so it never takes index 0 while
            // at least one main job exists.
            JobSlot assignJob = new JobSlot(JobID.MAX);
            assignJob.Object.transform.SetParent(mClassList);
            mJobSlotList.Add(assignJob);
            assignJob.AddListener(EVENT_OPEN_SKILL_BOARD, OnAssignSkill);

            Dispatch(EVENT_END_LOAD_SKILLTREE, new object[0]);
        }

        private void OnClosePanel()
        {
            foreach (JobSlot job in mJobSlotList)
            {
                if (job.IsActive() == true)
                {
                    job.SetInactive();
                }
            }

            mCurrentJob = JobID.NONE;
        }

        /// <summary>
        /// Public counterpart of OnClosePanel that also hides the panel, so the next Show picks the
        /// first slot again.
        /// </summary>
        public void OnHidePanel()
        {
            foreach (JobSlot job in mJobSlotList)
            {
                if (job.IsActive() == true)
                {
                    job.SetInactive();
                }
            }

            mCurrentJob = JobID.NONE;
            Hide();
        }

        private void OnHidePanel(int evt, object[] arguments)
        {
            OnClosePanel();
        }

        private void OnOpenPanel()
        {
            // Assumes at least one slot; Show calls this only when the list is non-empty.
            mJobSlotList[0].SetActive();
        }

        private void OnSelectJob(int evt, object[] arguments)
        {
            // The slot passes itself as the event's first argument.
            JobSlot job = (JobSlot)arguments[0];
            mCurrentJob = job.JobId;
            SetOnOffJobSlot();

            AssignSkillPanel assign = GetPanel<AssignSkillPanel>();
            if (assign.IsShow() == true)
            {
                assign.Hide();
                GetPanel<DescriptionSkillPanel>().Hide();
            }

            Dispatch(EVENT_OPEN_SKILL_BOARD, new object[] { mCurrentJob });
        }

        private void OnAssignSkill(int evt, object[] arguments)
        {
            mapScene.OnSoundActive(1013);
            JobSlot job = (JobSlot)arguments[0];
            mCurrentJob = job.JobId;
            SetOnOffJobSlot();

            SkillBoard board = GetPanel<SkillBoard>();
            if (board.IsShow() == true)
            {
                board.Hide();
                GetPanel<DescriptionSkillPanel>().Hide();
            }

            GetPanel<AssignSkillPanel>().Show();
        }

        private void SetOnOffJobSlot()
        {
            foreach (JobSlot job in mJobSlotList)
            {
                // Only other slots are switched off; the picked slot keeps its state. With slots
                // A, B and assign, picking B deactivates A or the assign slot if either is active.
                if (job.JobId != mCurrentJob && job.IsActive() == true)
                {
                    job.SetInactive();
                }
            }
        }
    }
}
