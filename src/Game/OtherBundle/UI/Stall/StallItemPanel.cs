/*
 * Shows a stall's goods as a grid of StallItemSlot widgets. SetSlot creates the empty slots, and
 * SetItem fills them, so Init, SetSlot and SetItem must run in that order. Each slot is registered
 * in a ToggleManager under its list index. Selecting a slot raises show or hide detail, and a
 * slot's buy button is passed on as the panel's EVENT_BUY with that index. The panel follows
 * StallMenuPanel: it shows on the shop menu, hides on the chat menu, and on that panel's hide it
 * destroys every slot and resets the item count.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;
using BaseGame;
using BaseUI;
using Libraries;
using Game.GameBundle.DataModel;
using Game.GameBundle.UI;
using Game.OtherBundle.DataModel.Stall;
namespace Game.OtherBundle.UI.Stall
{
	public class StallItemPanel : BaseUIPanel {
		#region EVENT
		/// <summary>
		/// Its payload is the running number of slots that have gone from empty to filled since the
		/// last clear.
		/// </summary>
		public const int EVENT_STALL_ITEM_COUNT = 10;
		/// <summary>
		/// Its payload is the slot index, not the item id.
		/// </summary>
		public const int EVENT_BUY = 11;
		public const int EVENT_SHOW_DETAIL = 12;
		public const int EVENT_HIDE_DETAIL = 13;
		#endregion
		
		#region UI WIDGET
		[UIPath("ItemList/Container")]
		private Transform mItemContainer;
		
		[UIPath("ItemList/Scrollbar")]
		private Scrollbar mScrollbar;
		#endregion
		
		private List<StallItemSlot> mStallSlotList;
		
		private ToggleManager mSlotManager;
		
		private StallMenuPanel mStallMenuPanel;
		
		/// <summary>
		/// Counts first fills only. Init and ClearSlot reset it to 0.
		/// </summary>
		private int mItemCount;

		public override void Init (object[] arguments) 
		{
			mStallSlotList = new List<StallItemSlot>();

			mScrollbar.OnInitializePotentialDrag (Settings.EventSetting.Pointer);

			mStallMenuPanel = GetPanel<StallMenuPanel>();
			// Opening the menu panel's shop shows this panel.
			mStallMenuPanel.AddListener(StallMenuPanel.EVENT_OPEN_STALL_SHOP, (int evt, object[] args) => {
				Show();
			});
			// Switching the menu panel to chat hides this panel.
			mStallMenuPanel.AddListener(StallMenuPanel.EVENT_OPEN_STALL_CHAT, (int evt, object[] args) => {
				Hide();
			});
			mStallMenuPanel.AddListener(StallMenuPanel.EVENT_HIDE, OnClose);

			mSlotManager = new ToggleManager(true);
			mSlotManager.OnSelect += OnSelectSlot;
			mSlotManager.OnDeselect += OnDeselectSlot;

			mItemCount = 0;
		}
		
		public override void Destroy ()
		{
			mStallMenuPanel.RemoveListener(StallMenuPanel.EVENT_OPEN_STALL_SHOP, (int evt, object[] args) => {
				Show();
			});
			mStallMenuPanel.RemoveListener(StallMenuPanel.EVENT_OPEN_STALL_CHAT, (int evt, object[] args) => {
				Hide();
			});
			mStallMenuPanel.RemoveListener(StallMenuPanel.EVENT_HIDE, OnClose);

			ClearSlot();
			base.Destroy ();
		}

		private void OnClose (int evt, object[] arguments) {
			ClearSlot();
			Hide();
		}
		
		/// <summary>
		/// Empties the slot list, so SetItem ignores every item until SetSlot builds new slots.
		/// </summary>
		private void ClearSlot () {
			mItemCount = 0;
			mSlotManager.Clear(false);
			foreach (StallItemSlot slot in mStallSlotList) {
				slot.Destroy();
			}
			mStallSlotList.Clear();
		}

		public void SetItem (StallItem item) {
			// Items whose index has no slot are dropped without notice. For example, after
			// SetSlot(8), an item with Index 8 is ignored.
			if (item.Index >= mStallSlotList.Count) return;
			// Only a slot that still has ItemId 0 raises the count. Sending a second item to index
			// 3 refreshes that slot but leaves the count as it was.
			if (mStallSlotList[item.Index].ItemId == 0) {
				mStallSlotList[item.Index].SetShopItem(item);
				Dispatch(EVENT_STALL_ITEM_COUNT, ++mItemCount);
			} else
				mStallSlotList[item.Index].SetShopItem(item);
		}
		
		/// <summary>
		/// Creates slots indexed 0 to max-1 and parents them to the container in that order, so the
		/// visual order matches the index.
		/// </summary>
		public void SetSlot (int max) {
			for (int i = 0; i < max; i++) {
				StallItemSlot stallSlot = new StallItemSlot(i);
				stallSlot.Transform.SetParent(mItemContainer);
				mStallSlotList.Add(stallSlot);
				
				// The toggle key is the list index, so the ids passed to OnSelectSlot and
				// OnDeselectSlot index straight into mStallSlotList.
				mSlotManager.Add(i, stallSlot.GetToggle());

				stallSlot.AddListener(StallItemSlot.EVENT_BUY, OnBuyButton);
			}
		}
		
		private void OnSelectSlot(int index)
		{
			// Selecting an empty slot, or an index outside the list, raises no detail event.
			if (mStallSlotList.Count > index && mStallSlotList[index].ItemId > 0)
				Dispatch(EVENT_SHOW_DETAIL, index);
		}
		
		private void OnDeselectSlot(int index)
		{
			Dispatch(EVENT_HIDE_DETAIL);
		}
		
		private void OnBuyButton (int evt, object[] arguments) {
			// StallItemSlot dispatches itself as the first argument, so the panel can read the
			// slot's Index here.
			StallItemSlot slot = (StallItemSlot) arguments[0];
			Dispatch(EVENT_BUY, slot.Index);
		}
	}

	/// <summary>
	/// Stall item slot.
	/// </summary>
	public class StallItemSlot : BaseUI.BaseUI {	
		#region EVENT
		public const int EVENT_BUY = 10;
		#endregion
		
		#region UI Widget	
		[UIPath("")]
		private Toggle mToggle;
		
		[UIPath("Item/Icon")]
		private Image mIcon;

		[UIPath("Item/Amount")]
		private GameObject mAmount;
		
		[UIPath("Item/Amount/Text")]
		private Text mAmountText;
		
		[UIPath("BuyButton")]
		private Button mBuyButton;
		
		[UIPath("BuyButton/Text")]
		private Text mBuyPriceText;
		
		[UIPath("SoldOut")]
		private GameObject mSoldOut;
		
		[UIPath("SoldOut/Text")]
		private Text mSoldOutText;

		[UIPath("Empty")]
		private GameObject mEmpty;
		#endregion

		/// <summary>
		/// Fixed at construction and used as the slot's position in the panel.
		/// </summary>
		private int mIndex;

		/// <summary>
		/// 0 means the slot is empty, and the ItemId setter and ReloadIcon rely on that.
		/// </summary>
		private int mItemId;
		
		private bool mIsStackable;
		
		private int mGold;

		/// <summary>
		/// Starts with the icon and amount hidden, and the buy button raises EVENT_BUY with this
		/// slot.
		/// </summary>
		public StallItemSlot (int index) {
			mIndex = index;

			mIcon.enabled = false;
			mAmount.SetActive(false);
			mBuyButton.onClick.AddListener(OnBuyButton);
		}

		public override void Destroy ()
		{
			ResetItem();
			base.Destroy ();
		}

		/// <summary>
		/// Gets the toggle.
		/// </summary>
		/// <returns>The toggle.</returns>
		public Toggle GetToggle () {
			return mToggle;
		}
		
		/// <summary>
		/// Setting ItemId to 0 shows the Empty marker only if the slot held an item. Amount and
		/// price then read "0".
		/// </summary>
		public void ResetItem () {
			ItemId = 0;
			ItemAmount = 0;
			GoldPrice = 0;
		}

		/// <summary>
		/// Sets the shop item.
		/// </summary>
		/// <param name="stallItem">Stall item.</param>
		public void SetShopItem (StallItem stallItem) {
			// If the id is unchanged, the ItemId setter does not reload the icon.
			ItemId = stallItem.ItemId;

			ItemAmount = stallItem.Amount;
			// An active item shows the buy button and its price. A sold item shows the sold-out
			// marker with the purchaser's name after a label, and GoldPrice keeps its previous
			// value.
			if (stallItem.IsActive) {
				mBuyButton.gameObject.SetActive(true);
				mSoldOut.SetActive(false);
				GoldPrice = stallItem.Gold;
			}
			else {
				mBuyButton.gameObject.SetActive(false);
				mSoldOut.SetActive(true);
				mSoldOutText.text = "ผู้ซื้อ " + stallItem.Purchaser;
			}
		}

		/// <summary>
		/// Gets the index.
		/// </summary>
		/// <value>The index.</value>
		public int Index {
			get {
				return mIndex;
			}
		}

		/// <summary>
		/// Gets or sets the item ID.
		/// </summary>
		/// <value>The item ID.</value>
		public int ItemId
		{
			set {
				// Going from an item to 0 clears the visuals and shows Empty. A new nonzero id
				// shows the amount, hides Empty and reloads the icon. Setting the same id does
				// nothing.
				if (mItemId != 0 && value == 0) {
					mItemId = 0;
					mIcon.enabled = false;
					mAmount.SetActive(false);
					mBuyButton.gameObject.SetActive(false);
					mEmpty.SetActive(true);
				} else if (mItemId != value) {
					mItemId = value;

					mAmount.SetActive(true);
					mEmpty.SetActive(false);
					ReloadIcon();
				}
			}
			get {
				return mItemId;
			}
		}

		/// <summary>
		/// Gets or sets the gold price.
		/// </summary>
		/// <value>The gold price.</value>
		public int GoldPrice
		{
			set {
				mGold = value;
				// Formats with group separators, so 12500 becomes "12,500" in cultures that group
				// with commas.
				mBuyPriceText.text = value.ToString("N0");
			}
			get {
				return mGold;
			}
		}

		/// <summary>
		/// Gets or sets the item amount.
		/// </summary>
		/// <value>The item amount.</value>
		public int ItemAmount
		{
			set {
				// The amount lives only in the text. The getter's plain int.Parse works because
				// this setter writes no separators.
				mAmountText.text = value.ToString ();
			}
			get {
				return int.Parse (mAmountText.text);
			}
		}

		/// <summary>
		/// Reloads the icon.
		/// </summary>
		public void ReloadIcon () {
			// The icon stays hidden until the async load returns. The callback sets the icon only
			// if mItemId still matches the loaded id, so if the slot switches from id 5 to 7
			// before 5 arrives, the late 5 is ignored.
			if (mItemId != 0) {
				mIcon.enabled = false;
				Service.ItemResource.Instance.LoadItemAsync(mItemId, (Service.ItemData item) => {
					if (mItemId == item.Id)
					{
						mIcon.sprite = item.Icon;
						mIcon.enabled = true;
					}
				});
			}
		}

		/// <summary>
		/// Raises the buy button event.
		/// </summary>
		private void OnBuyButton () {
			Dispatch(EVENT_BUY, this);
		}
	}
}
