/*
 * A row in a community member list: a toggle, a job icon, a name label and a job/level label.
 * UpdateDetail copies a GroupMember into the row through the property setters. The toggle's
 * changes are re-sent as select or deselect events. SetNone turns the row into an empty
 * placeholder instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using BaseUI;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.MMO;

namespace Game.GameBundle.UI.Community
{
    internal class CommunityPlayerSlot : BaseUI.BaseUI
    {
        public const int EVENT_SELECT = 10;
        public const int EVENT_DESELECT = 11;

        [UIPath] private Toggle mButton;
        [UIPath("JobIcon")] private Image mJobIcon;
        [UIPath("NameText")] private Text mNameText;
        [UIPath("JobText")] private Text mJobText;

        private int mId;
        private int mLevel;
        private JobID mJobId;
        private bool mActive;

        public CommunityPlayerSlot()
        {
            mActive = true;
            // The listener is added when the slot is built, and Destroy removes it, so the toggle
            // stops calling into a destroyed slot.
            mButton.onValueChanged.AddListener(OnSelectPlayer);
        }

        public void SetNone()
        {
            // The placeholder hides the icon and the job line, then centres a fixed message. It
            // moves the name label 50 units right to fill the space the icon leaves.
            mJobIcon.gameObject.SetActive(false);
            mNameText.text = "ไม่มีรายชื่อ";
            mNameText.fontSize = 16;
            mNameText.alignment = TextAnchor.MiddleCenter;
            mNameText.gameObject.transform.localPosition = new Vector3(50, 0);
            mJobText.gameObject.SetActive(false);
        }

        public override void Destroy()
        {
            mButton.onValueChanged.RemoveListener(OnSelectPlayer);
            base.Destroy();
        }

        private void OnSelectPlayer(bool flag)
        {
            // A select sends the slot itself and its active flag, so a listener can tell an
            // offline member apart. A deselect sends no arguments.
            if (flag)  Dispatch(EVENT_SELECT, this, mActive);
            else Dispatch(EVENT_DESELECT);
        }

        public int Id
        {
            get { return mId; }
            set
            {
                mId = value;
            }
        }

        public string Name
        {
            get { return mNameText.text; }
            set
            {
                mNameText.text = value;
            }
        }

        public int Level
        {
            get { return mLevel; }
            set
            {
                mLevel = value;
            }
        }

        public Game.GameBundle.DataModel.MMO.JobID Job
        {
            get { return mJobId; }
            set
            {
                mJobId = value;
                // Both the icon and the job data are looked up from the new job id on every
                // assignment.
                mJobIcon.sprite = Service.UIResource.Instance.GetJobIcon(value);
                JobData data = Service.MMOResource.Instance.GetJob(value);
                // The job line uses the level stored at this moment, so a Level set later does not
                // refresh it. A stored level of exactly 999 blanks the whole line, job name
                // included.
                if (mLevel != 999) mJobText.text = data.Name + " LV." + mLevel;
                else mJobText.text = string.Empty;
            }
        }

        public void UpdateDetail(GroupMember member)
        {
            Id = member.Id;
            Name = member.Name;
            // Level must be assigned before Job, because the Job setter reads mLevel to build the
            // job line.
            Level = member.Level;
            Job = member.Job;
            ActivePlayer = member.Online;
        }

        public bool ActivePlayer
        {
            get { return mActive; }
            set
            {
                mActive = value;
                // Only the name label's colour shows online state; the toggle stays usable either
                // way.
                mNameText.color = mActive ? Settings.ColorSettings.MENU_ACTIVE_COLOR : Settings.ColorSettings.MENU_INACTIVE_COLOR;
            }
        }

        public bool IsToggle
        {
            get { return mButton.isOn; }
            set { mButton.isOn = value; }
        }
    }
}
