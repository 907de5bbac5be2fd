/*
 * Shop panel holding the trade-mode menu (buy, sell) and the player's gold. Create builds one menu
 * slot per TradeType, and Init binds the close button and the panel's own close event. Before
 * Show, callers fill the shop item list with OnShopPreLoad and then OnShopItemLoad for each item.
 * Show binds the gold, selects the first mode and dispatches EVENT_TRADE, which carries the item
 * list only for BUY; selecting a slot later dispatches it again. HidePanel dispatches
 * EVENT_SHOP_CLOSE, which this panel handles by resetting its slots and sending ShopClose through
 * the packet controller.
 */
using System;
using System.Collections.Generic;

using BaseUI;
using BaseGame;
using Libraries;

using UnityEngine;
using UnityEngine.UI;

using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Scene;
using Game.GameBundle.UI;
using Game.GameBundle.Controller;
using Game.GameBundle.Network;

using Game.OtherBundle.DataModel;
using Service;

namespace Game.OtherBundle.UI.Shop
{
    /// <summary>
    /// Shop menu panel class.
    /// Trade menu(buy, sell)
    /// </summary>
    class ShopMenuPanel : BaseUIPanel
    {
        /// <summary>
        /// Dispatched with the trade type, plus the shop item list when the type is BUY.
        /// </summary>
        public const int EVENT_TRADE = 10;
        public const int EVENT_SHOP_CLOSE = 11;

        [UIPath("MenuList/Container")]
        private Transform mMenuContainer;

        [UIPath("MenuList/Scrollbar")]
        private Scrollbar mScrollbar;

        [UIPath("CloseButton")]
        private Button mCloseButton;

        [UIPath("Money/Value")]
        private Text mCurrentMoneyText;

        // Controller
        private PacketController cPacket;
        private Game.GameBundle.Network.PacketBinder mPacketBinder;

        // Current toggle item.
        private TradeType mCurrentTradeType;

        // Trader's shop menu list.
        private List<ShopMenuSlot> mMenuSlotList;

        // Data binder.
        private DataBindingBinder mBinder;

        /// <summary>
        /// Player status from the map scene, read in Init. Show's gold binding and the Gold getter
        /// depend on it, so Init must run first.
        /// </summary>
        private Status mStatus;

        private MainMenuPanel mMainMenuPanel;

        private List<ShopItem> mShopItemList;

        private MapScene mMap;

        public override void Create()
        {
            mMenuSlotList = new List<ShopMenuSlot>();

            // Slots are created in the enum's declaration order, and OnOpenPanel treats the first
            // one as the default mode.
            foreach (TradeType type in Enum.GetValues(typeof(TradeType)))
            {
                ShopMenuSlot slot = new ShopMenuSlot(type);
                slot.Object.transform.SetParent(mMenuContainer);
                // Slots dispatch their EVENT_SELECT, which has the same value 10 as EVENT_TRADE,
                // so OnSelect receives slot selections.
                slot.AddListener(EVENT_TRADE, OnSelect);
                mMenuSlotList.Add(slot);
            }
        }

        public override void Init(object[] arguments)
        {
            mMap = GetScene<MapScene>();
            mStatus = GetScene<MapScene>().GetPlayerStatus();

            mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);
            mCloseButton.onClick.AddListener(() =>
            {
                HidePanel();
            });
            // The panel listens to its own close event, so the reset and ShopClose run on every
            // HidePanel.
            AddListener(EVENT_SHOP_CLOSE, OnHidePanel);
        }

        #region Show or Hide
        public void OnShopPreLoad()
        {
            // The list starts null, so this must run before any OnShopItemLoad call. Later calls
            // empty it, which keeps a previous shop's items out.
            if (mShopItemList == null)
            {
                mShopItemList = new List<ShopItem>();
            }
            else
            {
                mShopItemList.Clear();
            }
        }

        public void OnShopItemLoad(ShopItem item)
        {
            mShopItemList.Add(item);
        }

        public override void Show()
        {
            // The binding is made only once and kept across later Show calls; it pushes status
            // gold into the Gold setter in one direction.
            if (mBinder == null)
            {
                mBinder = new DataBindingBinder();
                mBinder.Add(() => mStatus.Gold, () => Gold, DataBindingFlag.ONE);
            }
            OnOpenPanel();

            base.Show();
        }

        public void HidePanel()
        {
            // The sound plays only when a visible panel is closed; the close event and the hides
            // run even when the panel is already hidden.
            if(IsShow())
            {
                mMap.OnSoundActive(1012);
            }
            Dispatch(EVENT_SHOP_CLOSE);
            GetPanel<DescriptionPanel>().Hide();
            Hide();
        }
        #endregion

        public override void Destroy()
        {
            foreach (ShopMenuSlot slot in mMenuSlotList)
            {
                slot.Destroy();
            }
            mMenuSlotList.Clear();

            if (mBinder != null)
            {
                mBinder.Clear();
            }

            if (mMainMenuPanel != null)
            mMainMenuPanel.RemoveListener(EVENT_TRADE, (evt, args) =>
            {
                Hide();
            });

            base.Destroy();
        }

        #region Panel event
        private void OnHidePanel(int evt, object[] arguments)
        {
            OnClosePanel();

            cPacket.ShopClose();
        }

        private void OnOpenPanel()
        {
            // Main menu
            mCurrentTradeType = mMenuSlotList[0].TradeType;
            mMenuSlotList[0].SetActive();
            // Every opening starts on the first slot, whatever mode was chosen before, and turns
            // off any other slot still marked active.
            SetOnOffMenuSlot();

            // Buy need shop item list.
            if (mCurrentTradeType == TradeType.BUY)
            {
                Dispatch(EVENT_TRADE, mCurrentTradeType, mShopItemList);
            }
            else
            {
                Dispatch(EVENT_TRADE, mCurrentTradeType);
            }
        }

        private void OnClosePanel()
        {
            foreach (ShopMenuSlot slot in mMenuSlotList)
            {
                if (slot.IsActive())
                {
                    slot.SetInactive();
                }
            }

            // Resets the mode to BUY; OnOpenPanel sets it again from the first slot.
            mCurrentTradeType = TradeType.BUY;
        }
        #endregion

        #region Menu evnet
        private void SetOnOffMenuSlot()
        {
            foreach (ShopMenuSlot slot in mMenuSlotList)
            {
                // Only slots whose mActive flag is set are touched; the selected slot has already
                // turned itself on in its own toggle handler.
                if (slot.TradeType != mCurrentTradeType && slot.IsActive())
                {
                    slot.SetInactive();
                }
            }
        }

        private void OnSelect(int evt, object[] arguments)
        {
            // The slot passes itself as the only argument.
            ShopMenuSlot current = (ShopMenuSlot)arguments[0];
            mCurrentTradeType = current.TradeType;
            SetOnOffMenuSlot();

            GetPanel<DescriptionPanel>().Hide();

            // Buy need shop item list.
            if (mCurrentTradeType == TradeType.BUY)
            {
                Dispatch(EVENT_TRADE, mCurrentTradeType, mShopItemList);
            }
            else
            {
                Dispatch(EVENT_TRADE, mCurrentTradeType);
            }
        }
        #endregion

        // Gold
        public int Gold
        {
            get
            {
                return mStatus.Gold;
            }
            // The setter only updates the text, formatted with group separators (1234567 becomes
            // 1,234,567 under a comma culture); the getter reads the player status, not the text.
            set { mCurrentMoneyText.text = value.ToString("N0"); }
        }

        public List<ShopItem> ShopItemList
        {
            get
            {
                return mShopItemList;
            }
        }
    }
}
