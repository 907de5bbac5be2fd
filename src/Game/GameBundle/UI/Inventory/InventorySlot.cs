/*
 * Drives one inventory grid cell. It shows an item's icon, stack amount, cooldown fill and a
 * notification marker, and turns drop, click and drag input into events for its owner. SetItem
 * binds the amount and cooldown one-way to the ItemInventory so they follow later changes, and
 * ResetItem or Destroy clears those bindings. A drag creates a floating copy of the icon under
 * Core.UI that follows the pointer until the drag ends or StopDrug is called.
 */
namespace Game.GameBundle.UI.Inventory
{
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.EventSystems;
	using BaseUI;
	using BaseGame;
	using Components;
	using Service;
	using System.Linq.Expressions;
	
	public class InventorySlot : BaseUI
	{
		public const int EVENT_DROP_ITEM = 10;
		public const int EVENT_DRAG_BEGIN = 11;
		public const int EVENT_DRAG_END = 12;
		public const int EVENT_DOUBLE_TAP = 13;
		
		[UIPath("Icon")]
		private Image mItemIcon = null;
		[UIPath("Amount")]
		private Image mAmountBG = null;
		[UIPath("Amount/Text")]
		private Text mItemAmount = null;
		[UIPath("")]
		private Toggle mToggle = null;
		[UIPath("Cooldown")]
		private Image mCooldown = null;
		[UIPath("Notification")]
		private Image mNotificationBG = null;
		
		private int mIndex;
		private int mItemId;
		private Image mDragImage;
		private DataBindingBinder mDataBindingBinder;
		private Game.GameBundle.DataModel.Item.ItemInventory 			mItem;
		private float mTapStartTime;
		
		public InventorySlot(int index)
		{
			mIndex = index;
			
			mItemIcon.enabled = false;
			mAmountBG.enabled = false;
			mItemAmount.text = string.Empty;
			
			// EVENT_DROP_ITEM carries this slot and the object being dragged onto it.
			mObject.AddComponent<DropComponent>().OnDropLisenter += (DropComponent drop, PointerEventData evt) => {
				Dispatch(EVENT_DROP_ITEM, this, evt.pointerDrag);
			};
			
			TouchEventComponent drag = mObject.gameObject.AddComponent<TouchEventComponent>();
			// Two clicks within 0.3 seconds raise EVENT_DOUBLE_TAP. The time is then zeroed so a
			// third quick click starts a new pair. Example: clicks at 5.0 and 5.2 fire the event,
			// and a click at 5.35 only records its time.
			drag.OnPointerClickLisenter += (TouchEventComponent click, PointerEventData evt) => {
				if (Time.time - mTapStartTime <= 0.3f)
				{
					Dispatch(EVENT_DOUBLE_TAP, this);
					mTapStartTime = 0;
				}
				else
				{
					mTapStartTime = Time.time;
				}
				
				
			};
			drag.OnBeginDragLisenter += OnBeginDrag;
			drag.OnEndDragLisenter += OnEndDrag;
			drag.OnDragLisenter += OnDrag;
			
			mDataBindingBinder = new DataBindingBinder();
		}
		
		public override void Destroy()
		{
			mDataBindingBinder.Clear();
			if(mDragImage != null)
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
			ItemId = 0;
			ItemAmount = 0;
			CooldownRate = 0.0f;
			SetOnoffNotification(false);
		}
		
		public void SetItem(Game.GameBundle.DataModel.Item.ItemInventory item)
		{
			mDataBindingBinder.Clear();
			mItem = item;
			ItemId = item.Id;
			ItemAmount = item.Amount;
			CooldownRate = item.CooldownRate;
			if(item.select == false){
				SetOnoffNotification(true);
			} else {
				SetOnoffNotification(false);
			}
			mDataBindingBinder.Add<int, int>(()=>item.Amount, ()=>ItemAmount, DataBindingFlag.ONE);
			mDataBindingBinder.Add<float, float>(()=>item.CooldownRate, ()=>CooldownRate, DataBindingFlag.ONE);
			
		}
		
		public void StopDrug()
		{
			if(mDragImage != null)
			{
				UnityEngine.Object.DestroyImmediate(mDragImage.gameObject);
				mDragImage = null;
			}
		}
		
		
		public Game.GameBundle.DataModel.Item.ItemInventory Item
		{
			get
			{
				return mItem;
			}
		}
		
		
		public int Index
		{
			get
			{
				return mIndex;
			}
		}
		
		public int ItemId
		{
			get
			{
				return mItemId;
			}
			set
			{
				// Setting 0 on a filled slot hides the icon and amount. Any other new id shows the
				// amount and reloads the icon asynchronously. Setting 0 on an empty slot, or the
				// same id again, does nothing.
				if (mItemId > 0 && value == 0)
				{
					mItemId = 0;
					mItemIcon.enabled = false;
					mAmountBG.enabled = false;
					mItemAmount.enabled = false;
				}
				else if (mItemId != value)
				{
					mItemId = value; 
					mAmountBG.enabled = true;
					mItemAmount.enabled = true;
					ReloadIcon();
				}
			}
		}
		
		public void SetOnoffNotification(bool Select){
			mNotificationBG.gameObject.SetActive(Select);
		}
		
		/// <summary>
		/// The label text is the storage: values of 0 or less show as empty and read back as 0.
		/// </summary>
		public int ItemAmount
		{
			get
			{
				return mItemAmount.text == string.Empty ? 0 : int.Parse(mItemAmount.text);
			}
			set
			{
				mItemAmount.text = value <= 0 ? string.Empty : value.ToString();
			}
		}
		
		public void NotShowAmount()
		{
			mAmountBG.enabled = false;
			mItemAmount.enabled = false;
			mCooldown.enabled = false;
		}
		
		public float CooldownRate
		{
			get
			{
				return mCooldown.fillAmount;
			}
			set
			{
				// A rate of 0 or less hides the cooldown overlay, and a positive rate shows it.
				// fillAmount is stored in both cases.
				if (value <= 0.0f)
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
		
		/// <summary>
		/// The icon stays hidden while loading. The callback applies the sprite only if the slot
		/// still holds that id, so a slow load for a replaced item cannot overwrite the newer icon.
		/// </summary>
		public void ReloadIcon()
		{
			if(mItemId > 0)
			{
				
				mItemIcon.enabled = false;
				ItemResource.Instance.LoadItemAsync(mItemId, (ItemData item)=>{
					if(mItemId == item.Id) {
						mItemIcon.sprite = item.Icon;
						mItemIcon.enabled = true;
					}
				});
			}
		}
		
		/// <summary>
		/// Only a filled slot with no drag in progress starts a drag. The copy ignores raycasts so
		/// drop targets under the pointer receive the drop. It is sized 80 by 80 before
		/// EVENT_DRAG_BEGIN and 128 by 128 after.
		/// </summary>
		private void OnBeginDrag(TouchEventComponent touch, PointerEventData evt)
		{
			if(mDragImage == null && mItemId > 0) {
				mDragImage = UnityEngine.Object.Instantiate(mItemIcon);
				mDragImage.transform.SetParent(Core.UI.transform);
				mDragImage.rectTransform.sizeDelta = new Vector2(80, 80);
				mDragImage.transform.position = touch.GetPositionFromScreen(evt);
				mDragImage.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
				Dispatch(EVENT_DRAG_BEGIN, this);
				mDragImage.rectTransform.sizeDelta = new Vector2(128, 128);
			}
		}
		
		/// <summary>
		/// EVENT_DRAG_END carries the slot and the release position, and is sent only if a drag
		/// image existed.
		/// </summary>
		private void OnEndDrag(TouchEventComponent touch, PointerEventData evt)
		{
			if(mDragImage != null) {
				UnityEngine.Object.DestroyImmediate(mDragImage.gameObject);
				mDragImage = null;
				Dispatch(EVENT_DRAG_END, this, touch.GetPositionFromScreen(evt));
			}
		}
		
		private void OnDrag(TouchEventComponent touch, PointerEventData evt)
		{
			if(mDragImage != null) {
				mDragImage.transform.position = touch.GetPositionFromScreen(evt);
			}
		}
	}
}
