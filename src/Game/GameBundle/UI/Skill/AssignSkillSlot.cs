/*
 * Shows one skill shortcut slot: a skill icon chosen by id, a toggle and a lock icon. Setting Id,
 * directly or through SetSlot, updates the icon. TextLevel then greys the slot out or restores it.
 * A press dispatches EVENT_SELECT with the slot's index and current skill id. Dragging a filled,
 * active slot moves a floating copy of the icon, which is removed when the drag ends or the slot
 * is destroyed.
 */
using System;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.MMO;
using Settings;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using BaseUI;
using UnityEngine.Events;

namespace Game.GameBundle.UI.Skill
{
	public class AssignSkillSlot : BaseUI.BaseUI
	{
		public const int EVENT_SELECT = 10;
		private int mIndex;
		
		[UIPath("Icon")] private Image mIcon;
		[UIPath("Toggle")] private Toggle mToggle;
		[UIPath("LockIcon")] private Image mLockIcon;
		private int mCurrentId;
		private JobID mJobID;
		private int mStance;
		private int mSlot;
		public AssignSkillSlot(int index) 
		{
			mIndex = index;
			var touch = mObject.AddComponent<Components.TouchEventComponent>();
			touch.OnBeginDragLisenter += OnBeginDrag;
			touch.OnEndDragLisenter += OnEndDrag;
			touch.OnDragLisenter += OnDrag;
			// This fires on every press, before any drag starts, and an empty slot sends id 0.
			touch.OnPointerDownLisenter += (Components.TouchEventComponent drop, PointerEventData evt) => {
				Dispatch(EVENT_SELECT, this,mIndex , mCurrentId);
			};
			// Id 0 starts the slot empty with its icon hidden.
			ResetSlot ();
		}

		public override void Destroy ()
		{
			// The drag copy is parented to Core.UI, not to this slot, so it has to be removed here
			// if the slot is destroyed mid-drag.
			if (mDragImage != null)
			{
				UnityEngine.Object.Destroy(mDragImage.gameObject);
				mDragImage = null;
			}
			mIcon = null;
			base.Destroy ();
		}

		public void SetToggleOff()
		{
			mToggle.isOn = false;
		}
		public Toggle getToggle{
			get { return mToggle;}
		}
		public int getIndex{
			get { return mIndex;}
		}
		public void ResetSlot()
		{
			Id = 0;
		}
		private Image mDragImage;
		private IShortcutSlot mCurrentSlot;
			
		public void SetSlot(IShortcutSlot slot)
		{
			Id = slot.Id;
			mCurrentSlot = slot;
		}
		

		public IShortcutSlot GetSlot(){
			return mCurrentSlot;
		}
		/// <summary>
		/// For example, Id = 0 disables mIcon, while Id = 5 enables it and shows GetSkill(5).Icon.
		/// </summary>
		public int Id
		{
			get { return mCurrentId; }
			set
			{
				mCurrentId = value;
				if (mCurrentId == 0)
				{
					mIcon.enabled = false;
				}
				else 
				{  
					mIcon.enabled = true;
					var skill = Service.MMOResource.Instance.GetSkill(mCurrentId);
					mIcon.sprite = skill.Icon;
				}
			}
		}

		/// <summary>
		/// Level 0 greys the icon and hides the toggle, and shows the lock icon only when
		/// checkrequire is true. Any other level just restores the active color and leaves the
		/// toggle and lock icon as they were.
		/// </summary>
		public void TextLevel(int level,bool checkrequire)
		{
			if(level == 0)
			{
				mIcon.color = ColorSettings.MENU_INACTIVE_COLOR;
				mToggle.enabled = false;
				mToggle.transform.gameObject.SetActive(false);
				if(checkrequire)
				{
					mLockIcon.gameObject.SetActive(true);
				}else
				{
					mLockIcon.gameObject.SetActive(false);
				}
			}
			else
			{  
				mIcon.color = ColorSettings.MENU_ACTIVE_COLOR;
			}
		}

		public void SaveValue(JobID job,int Stance,int slot)
		{
			this.mJobID = job;
			this.mStance = Stance;
			this.mSlot = slot;
		}

		/// <summary>
		/// Unlike Id, this setter leaves the icon untouched. Reload re-reads the sprite for
		/// positive ids but never changes whether the icon is enabled.
		/// </summary>
		public int CurrentId{
			get { return mCurrentId; }
			set { mCurrentId = value; }
		}

		public JobID Job{
			get { return mJobID;}
		}

		public int Stance{
			get { return mStance;}
		}

		public int Slot{
			get { return mSlot; }
		}

		public void Reload()
		{
			if (mCurrentId > 0) {
				mIcon.sprite = Service.MMOResource.Instance.GetSkill (mCurrentId).Icon;
			}
		}

		private void OnBeginDrag(Components.TouchEventComponent touch, PointerEventData evt)
		{
			// Comparing the color against the inactive color is what detects a slot greyed out by
			// TextLevel level 0, so such slots cannot be dragged.
			if (Id == 0 || mIcon.color == ColorSettings.MENU_INACTIVE_COLOR)
				return;
			if (mDragImage == null && mCurrentId!= 0)
			{
				mDragImage = UnityEngine.Object.Instantiate(mIcon);
				mDragImage.transform.SetParent(Core.UI.transform);
				mDragImage.rectTransform.sizeDelta = new Vector2(96, 96);
				mDragImage.transform.position = touch.GetPositionFromScreen(evt);
                // With raycasts off, the pointer reaches whatever lies under the copy while it is
                // dragged.
                mDragImage.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
				mDragImage.rectTransform.sizeDelta = new Vector2(128, 128);
			}
		}

		private void OnDrag(Components.TouchEventComponent touch, PointerEventData evt)
		{
			if (mDragImage != null)
			{
				mDragImage.transform.position = touch.GetPositionFromScreen(evt);
			}
		}

		private void OnEndDrag(Components.TouchEventComponent touch, PointerEventData evt)
		{
			if (mDragImage != null)
			{
				// DestroyImmediate removes the copy within the same frame.
				UnityEngine.Object.DestroyImmediate(mDragImage.gameObject);
				mDragImage = null;
			}
		}
	}
}
