/*
 * Shows a selectable tab for one job, or the shortcut tab when the job is JobID.MAX, and picks the
 * normal and pressed sprites to match. When the toggle turns on, the tab marks itself active and
 * dispatches EVENT_SELECT with itself as the argument.
 */
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.MMO;
using Settings;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using BaseUI;
using UnityEngine.Events;
using Service;


namespace Game.GameBundle.UI.Skill
{
	class JobSlot : BaseUI.BaseUI
	{
		public const int EVENT_SELECT = 10;
		[UIPath("")] private Toggle mToggle;
		[UIPath("")] private Image mImage;
		[UIPath("PressImage")] private Image mPressImage;
		private JobData mJobData;
		private JobID mJobId;
		private bool mActive;
		public JobSlot(JobID job) 
		{
			if (job != JobID.MAX) {
				mImage.sprite = UIResource.Instance.GetInterfaceSprite ("Head_Skill_Battle");
				mPressImage.sprite = UIResource.Instance.GetInterfaceSprite ("Head_Skill_Battle_Press");
			} else 
			{
				mImage.sprite = UIResource.Instance.GetInterfaceSprite ("Head_Skill_Shortcut");
				mPressImage.sprite = UIResource.Instance.GetInterfaceSprite ("Head_Skill_Shortcut_Press");
			}
			mJobId = job;

			mToggle.onValueChanged.AddListener (OnSelectedJob);
		}

		public override void Destroy ()
		{
			base.Destroy ();
		}

		public JobID JobId{
			get { return mJobId; }
		}

		public JobData JobData{
			get { return mJobData; }
		}

		public bool IsActive(){
			return mActive;
		}

		public void SetActive()
		{
			// Unity's Toggle raises onValueChanged only when isOn actually changes, so calling
			// this on an off toggle also runs OnSelectedJob and dispatches.
			mActive = mToggle.isOn = true;
		}

		public void SetInactive(){
			mActive = mToggle.isOn = false;
		}
		
		void OnSelectedJob(bool active)
		{
			// Switching off dispatches nothing and leaves mActive as it was, so only SetInactive
			// clears it.
			if(active)
			{
				SetActive ();
				Dispatch (EVENT_SELECT, this);
			}
		}
	}
}
