/*
 * Character-creation appearance slot that shows a label and an optional item with an amount and
 * cooldown, and dispatches EVENT_CHANGE with its id when clicked. SetItem copies an ItemInventory
 * into the widgets and binds the item to the ItemAmount and CooldownRate properties. ResetItem and
 * Destroy clear those bindings. The amount and cooldown live only in the Text and Image, so the
 * properties read their state back from them.
 */
using System;
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.UI;
using Game.GameBundle.DataModel.Item;
using BaseGame;
using Components;
using Libraries;

namespace Game.GameBundle.UI.CreateCharacter
{
	public class AppearanceSlot : BaseUI.BaseUI
	{
		/// <summary>
		/// Event id dispatched on click; the payload array holds only the slot id.
		/// </summary>
		public const int EVENT_CHANGE = 10;

		[BaseUI.UIPath("Icon")] private Image mItemIcon;
		[BaseUI.UIPath("Amount")] private Image mAmountBG;
		[BaseUI.UIPath("Amount/Text")] private Text mItemAmount;

		[BaseUI.UIPath("")] private Toggle mToggle;

		[BaseUI.UIPath("Cooldown")] private Image mCooldown;
		[BaseUI.UIPath("Notification")] private Image mNotificationBG;
		[BaseUI.UIPath("Text")] private Text mText;

		private int mIndex;
		private int mId;

		private Image mDragImage;

		private DataBindingBinder mDataBindingBinder;
		private ItemInventory mItem;

		private float mTapStartTime;

		/// <summary>
		/// The icon and amount start hidden and the amount text starts empty, so ItemAmount reads 0
		/// until an item is set.
		/// </summary>
		public AppearanceSlot(int index, int id, string name)
		{
			mIndex = index;
			mId = id;
			
			mItemIcon.enabled = false;
			mAmountBG.enabled = false;
			mItemAmount.text = string.Empty;
			mText.text = name;

			TouchEventComponent touch = mObject.gameObject.AddComponent<TouchEventComponent>();
			touch.OnPointerClickLisenter += delegate(Components.TouchEventComponent click, UnityEngine.EventSystems.PointerEventData evt) {
				
				Dispatch(EVENT_CHANGE, new object[] { mId });
			};

			mDataBindingBinder = new DataBindingBinder();
		}


		public override void Destroy()
		{
			mDataBindingBinder.Clear();
			
			if (mDragImage != null)
			{
				UnityEngine.Object.DestroyImmediate(mDragImage.gameObject);
				mDragImage = null;
			}
			
			base.Destroy();
		}

		public Toggle GetToggle()
		{
			return mToggle;
		}

		public void ResetItem()
		{
			mDataBindingBinder.Clear();
			
			ItemAmount = 0;
			CooldownRate = 0f;
			
			SetOnoffNotification(false);
		}

		public void SetItem(ItemInventory item)
		{
			// Clearing first drops the bindings made for a previously set item before this item's
			// bindings are added.
			mDataBindingBinder.Clear();
			
			
			mItem = item;
			ItemAmount = item.Amount;
			CooldownRate = item.CooldownRate;
			
			// The notification badge shows while the item's select flag is false.
			if(!item.select)
			{
				SetOnoffNotification(true);
			}
			else 
			{
				SetOnoffNotification(false);
			}

			mDataBindingBinder.Add<int, int>(() => item.Amount, () => this.ItemAmount, DataBindingFlag.ONE);
			mDataBindingBinder.Add<float, float>(() => item.CooldownRate, () => this.CooldownRate, DataBindingFlag.ONE);
		}

		/// <summary>
		/// Nulling the field after destroying it makes a second call do nothing.
		/// </summary>
		public void StopDrug() {
			if (mDragImage != null)
			{
				UnityEngine.Object.DestroyImmediate(mDragImage.gameObject);
				mDragImage = null;
			}
		}

		public ItemInventory Item
		{
			get { return mItem; }
		}

		public int Index 
		{
			get { return mIndex; }
		}
		
		public int Id 
		{
			get { return mId; }
		}

		public void SetOnoffNotification(bool Select) 
		{
			mNotificationBG.gameObject.SetActive(Select);
		}

		public int ItemAmount
		{
			// Empty text stands for zero: setting 0 or -3 writes an empty string that reads back
			// as 0, and setting 5 writes "5" that reads back as 5.
			get { return mItemAmount.text == string.Empty ? 0 : int.Parse(mItemAmount.text); }
			set { mItemAmount.text = value <= 0 ? string.Empty : value.ToString(); }
		}

		public void NotShowAmount() {

			mAmountBG.enabled = false;
			mItemAmount.enabled = false;
			mCooldown.enabled = false;
		}

		public float CooldownRate
		{
			get { return mCooldown.fillAmount; }
			set
			{
				// A value of zero or less hides the overlay, but fillAmount is still assigned, so
				// the getter returns the value just set, such as 0 after ResetItem.
				if (value <= 0)
				{
					mCooldown.gameObject.SetActive(false);
				}
				else if (!mCooldown.gameObject.activeInHierarchy)
				{
					mCooldown.gameObject.SetActive(true);
				}
				
				mCooldown.fillAmount = value;
			}
		}
	}
}
