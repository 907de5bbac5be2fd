/*
 * Holds the stall's menu, one toggle slot per StallMenu value, built in Create. When a slot turns
 * on, it dispatches EVENT_SELECT. The panel records that menu, turns the other slots off and
 * raises EVENT_OPEN_STALL_SHOP or EVENT_OPEN_STALL_CHAT, which StallItemPanel and StallOwnerPanel
 * use to show or hide. Show binds the player's gold to the money text the first time and switches
 * on the first slot. On hide, every slot turns off and the menu resets to SHOP. The close buttons
 * raise EVENT_LEAVE_STALL or EVENT_CLOSE_STALL.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using BaseGame;
using BaseUI;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Scene;
using Game.GameBundle.UI;

namespace Game.OtherBundle.UI.Stall
{
	public class StallMenuPanel : BaseUIPanel {
		#region EVENT
		public const int EVENT_OPEN_STALL_SHOP = 10;
		public const int EVENT_OPEN_STALL_CHAT = 11;
		public const int EVENT_LEAVE_STALL = 12;
		public const int EVENT_CLOSE_STALL = 13;
		#endregion
		
		#region UI Widget
		[UIPath("MenuList/Container")]
		private Transform mMenuContainer;
		
		[UIPath("MenuList/Scrollbar")]
		private Scrollbar mScrollbar;

		[UIPath("CloseStallButton")]
		private Button mCloseStallButton;
		
		[UIPath("CloseButton")]
		private Button mCloseButton;

		[UIPath("Money/Value")]
		private Text mMoneyText;
		#endregion

		private DataBindingBinder mBinder;

		private Status mStatus;

		private List<StallMenuSlot> mMenuSlotList;

		/// <summary>
		/// Defaults to SHOP, which is enum value 0.
		/// </summary>
		private StallMenu mCurrentMenu;

		public override void Create () {
			mMenuSlotList = new List<StallMenuSlot>();
			// Slots are added in enum order, so mMenuSlotList[0] is SHOP, which Show relies on.
			foreach (StallMenu menuType in System.Enum.GetValues(typeof(StallMenu)))
			{
				StallMenuSlot slot = new StallMenuSlot(menuType);
				slot.Object.transform.SetParent(mMenuContainer);
				slot.AddListener(StallMenuSlot.EVENT_SELECT, OnSelect);
				mMenuSlotList.Add(slot);
			}
		}

		public override void Init (object[] arguments) 
		{
			mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);

			mCloseButton.onClick.AddListener(OnLeave);
			mCloseStallButton.onClick.AddListener(() => {
				Dispatch(EVENT_CLOSE_STALL);
			});

			GetPanel<MainMenuPanel>().AddListener(EVENT_OPEN_STALL_SHOP, (int evt, object[] args) => {
				Hide();
			});

			AddListener(EVENT_HIDE, OnHidePanel);
		}

		public override void Show ()
		{
			// The player status is read from MapScene and bound to Gold only on the first Show.
			// Later shows reuse the binder.
			if (mBinder == null) {
				mStatus = GetScene<MapScene>().GetPlayerStatus();
				mBinder = new DataBindingBinder();
				mBinder.Add(() => mStatus.Gold, () => Gold, DataBindingFlag.ONE);
			}
			// If the toggle was off, turning it on fires onValueChanged. That leads through
			// OnSelectedMenu and OnSelect to OpenMenu, so showing the panel opens the shop. A
			// toggle that is already on fires nothing.
			mMenuSlotList[0].SetActive();
			base.Show ();
			GetPanel<DescriptionPanel>().ShowTop();
		}

		public override void Hide ()
		{
			// The description panel is hidden before this panel, the reverse of Show's order.
			GetPanel<DescriptionPanel>().Hide();
			base.Hide ();
		}

		public override void Destroy ()
		{
			foreach (StallMenuSlot slot in mMenuSlotList) {
				slot.Destroy();
			}
			// mBinder is still null if the panel was never shown.
			if (mBinder != null)
				mBinder.Clear();
			mMenuSlotList.Clear();
			base.Destroy ();
		}

		/// <summary>
		/// Resetting every slot to off means the next Show's SetActive changes the toggle state and
		/// dispatches the shop event again.
		/// </summary>
		private void OnHidePanel (int evt, object[] arguments) {
			foreach (StallMenuSlot slot in mMenuSlotList) {
				if (slot.IsActive()) {
					slot.SetInactive();
				}
			}
			mCurrentMenu = StallMenu.SHOP;
		}

		/// <summary>
		/// Turns off every other active slot and leaves the selected one on.
		/// </summary>
		private void SetOnOffMenuSlot () {
			foreach (StallMenuSlot slot in mMenuSlotList) {
				if (slot.Menu != mCurrentMenu && slot.IsActive()) {
					slot.SetInactive();
				}
			}
		}

		private void OnSelect (int evt, object[] arguments) {
			StallMenuSlot slot = (StallMenuSlot) arguments[0];
			mCurrentMenu = slot.Menu;
			SetOnOffMenuSlot();
			OpenMenu();
		}

		private void OpenMenu () {
			switch (mCurrentMenu)
			{
			case StallMenu.SHOP:
				Dispatch(EVENT_OPEN_STALL_SHOP);
				break;
			case StallMenu.CHAT:
				Dispatch(EVENT_OPEN_STALL_CHAT);
				break;
			}
		}

		public int Gold {
			// The setter only writes the text. The getter reads mStatus, so it needs Show to have
			// run first.
			set {
				mMoneyText.text = value.ToString("N0");
			}
			get {
				return mStatus.Gold;
			}
		}

		private void OnLeave () {
			// Dispatches before hiding, so listeners see the leave event while the panel is still
			// shown.
			Dispatch(EVENT_LEAVE_STALL);
			Hide();
		}

		/// <summary>
		/// StallOwnerPanel sets this to true only when the viewer owns the stall.
		/// </summary>
		public bool SetCloseStallButton {
			set {
				mCloseStallButton.gameObject.SetActive(value);
			}
		}

		public enum StallMenu {
			SHOP = 0,
			CHAT = 1
		}
	}

	public class StallMenuSlot : BaseUI.BaseUI {
		#region Event
		public const int EVENT_SELECT = 10;
		#endregion

		#region UI Widget
		[UIPath("")]
		private Toggle mToggle;

		[UIPath("Icon")]
		private Image mIcon;

		[UIPath("NameText")]
		private Text mNameText;
		#endregion

		private StallMenuPanel.StallMenu mCurrentMenu;
		private bool mActive;

		/// <summary>
		/// Each menu value gets its own icon and label. The toggle's changes are routed to
		/// OnSelectedMenu.
		/// </summary>
		public StallMenuSlot (StallMenuPanel.StallMenu menu) {
			this.mCurrentMenu = menu;
			switch(mCurrentMenu)
			{
			case StallMenuPanel.StallMenu.SHOP:
				mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("icon_shop_press");
				mNameText.text = "ร้านค้า";
				break;
			case StallMenuPanel.StallMenu.CHAT:
				mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("icon_talk_press");
				mNameText.text = "พูดคุย";
				break;
			}

			mToggle.onValueChanged.AddListener(OnSelectedMenu);
		}

		public override void Destroy ()
		{
			mToggle.onValueChanged.RemoveListener(OnSelectedMenu);
			base.Destroy ();
		}

		public StallMenuPanel.StallMenu Menu {
			get {
				return mCurrentMenu;
			}
		}

		public bool IsActive () {
			return mActive;
		}

		public void SetActive () {
			// Setting isOn may fire onValueChanged, which calls SetActive again and dispatches
			// EVENT_SELECT.
			mActive = mToggle.isOn = true;
			mNameText.color = mIcon.color = Settings.ColorSettings.MENU_ACTIVE_COLOR;
		}

		public void SetInactive () {
			// Turning the toggle off fires onValueChanged(false), which OnSelectedMenu ignores.
			mActive = mToggle.isOn = false;
			mNameText.color = mIcon.color = Settings.ColorSettings.MENU_INACTIVE_COLOR;
		}
		
		private void OnSelectedMenu (bool active) {
			// Only a change to on counts as a selection.
			if (active) {
				SetActive();
				Dispatch(EVENT_SELECT, this);
			}
		}
	}
}
