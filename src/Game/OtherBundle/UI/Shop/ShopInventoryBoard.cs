/*
 * Shows the shop's grid of item slots under type tabs and reports the chosen slot to the cart
 * through EVENT_SELECT and EVENT_DESELECT. When the shop menu opens it, the board gets a trade
 * type and, for buys, the list of items for sale. The tabs are rebuilt from that data, and each
 * tab change refreshes the slots. Buy slots come from that list and sell slots from the main
 * inventory, both filtered by the current tab's type. Inventory add and delete events reset the
 * cart and rebuild the grid while the menu is shown. The gold and crystal labels follow the player
 * models through a binder created on first open.
 */
using BaseGame;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Scene;
using Game.GameBundle.UI;
using Game.OtherBundle.DataModel;
using Libraries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.UI;

namespace Game.OtherBundle.UI.Shop
{
    internal class ShopInventoryBoard : BaseUI.BaseUIPanel
    {
        #region Tabs
        private const int TAB_POTION = 0;
        private const int TAB_MATERIAL = 1;
        private const int TAB_WEAPON = 2;
        private const int TAB_ARMOR = 3;
        private const int TAB_SPECIAL = 4;
        private const int TAB_CASUAL_ITEM = 5;
        #endregion

        #region Events
        /// <summary>
        /// Raised with the selected slot as the only argument; ShopCartPanel listens for it.
        /// </summary>
        public const int EVENT_SELECT = 10;

        public const int EVENT_DESELECT = 11;
        #endregion

        #region UI Component
        [BaseUI.UIPath("TapList")]
        private Transform mTapListTransform;
        [BaseUI.UIPath("SlotList/Container")]
        private Transform mTFSlotList;
        [BaseUI.UIPath("SlotList/Scrollbar")]
        private Scrollbar mScrollbar;

        [BaseUI.UIPath("GoldBar/value")]
        private Text mGold;
        [BaseUI.UIPath("CrystalBar/value")]
        private Text mCrystal;
        #endregion

        #region Tap UI Manager
        private ToggleManager mTabManager;
        private ToggleManager mSlotManager;
        #endregion

        #region Binder
        /// <summary>
        /// Created lazily on the first open, once the player status and account are available.
        /// </summary>
        private DataBindingBinder mBinder;
        #endregion

        #region Component
        private MapScene mMapScene;
        private InventoryManager mInventoryManager;
        #endregion

        #region Data
        /// <summary>
        /// Holds every slot in the grid, including empty filler slots; list position equals the
        /// slot's toggle id.
        /// </summary>
        private List<ShopInventorySlot> mSlotList;
        private List<ShopInventoryTapMenu> mTapMenuList;

        /// <summary>
        /// Every item offered in the current buy session, in the order received; a slot's item
        /// index is its position here.
        /// </summary>
        private List<ShopItem> mShopItem;
        #endregion

        /// <summary>
        /// The selected tab's id, which is the ItemType value cast to int, or -1 while no tab
        /// exists.
        /// </summary>
        private int mCurrentTab;
        private ShopInventorySlot mCurrentSlot;
        private ShopMenuPanel mShopMenuPanel;
        private TradeType mCurrentTradeType;
        private MapScene mMap;

        #region Player
        private Status mStatus;
        private Account mAccount;
        #endregion

        #region Tab_Type
        //must be same as TAB let TAB param is line of this array
        private static ItemType[] TAB_TYPE = new ItemType[] { ItemType.USABLE, ItemType.MATERIAL, ItemType.WEAPON, ItemType.ARMOR, ItemType.SPECIAL, };
        #endregion

        #region Init
        public ShopInventoryBoard() { }

        public override void Init(params object[] arguments)
        {
            mMap = this.GetScene<MapScene>();
            
            // Sets up potential drag on the scrollbar at start with the pointer from Settings.
            mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);

            #region Tap UI INIT
            mCurrentTab = -1;
            // Tabs and slots each go through a ToggleManager, which reports selection changes by
            // id.
            mTabManager = new ToggleManager(false);
            mTabManager.OnSelect += OnSelectTab;

            mSlotManager = new ToggleManager(false);
            mSlotManager.OnSelect += OnSelectSlot;
            mSlotManager.OnDeselect += OnDeselectSlot;
            #endregion

            #region Component
            mMapScene = this.GetScene<MapScene>();
            mMapScene.AddListener(MapScene.EVENT_INVENTORY_ADD, OnAddItem);
            mMapScene.AddListener(MapScene.EVENT_INVENTORY_DELETE, OnDeleteItem);
            mInventoryManager = mMapScene.GetInventoryManager();
            #endregion

            #region DATA
            mShopMenuPanel = this.GetPanel<ShopMenuPanel>();
            // Listens on the menu panel for the event id EVENT_SELECT; arguments[0] is the
            // TradeType and, for buys, arguments[1] is the item list.
            mShopMenuPanel.AddListener(EVENT_SELECT, OnOpenShopInventory);
            mShopMenuPanel.AddListener(BaseUI.BaseUIPanel.EVENT_HIDE, OnShopInventoryPanelHide);

            mSlotList = new List<ShopInventorySlot>();
            mTapMenuList = new List<ShopInventoryTapMenu>();

            mShopItem = new List<ShopItem>();
            #endregion
        }

        public override void Destroy()
        {
            mShopMenuPanel.RemoveListener(EVENT_SELECT, OnOpenShopInventory);
            mShopMenuPanel.RemoveListener(BaseUI.BaseUIPanel.EVENT_HIDE, OnShopInventoryPanelHide);

            mMapScene.RemoveListener(MapScene.EVENT_INVENTORY_ADD, OnAddItem);
            mMapScene.RemoveListener(MapScene.EVENT_INVENTORY_DELETE, OnDeleteItem);

            foreach (var item in mTapMenuList)
            {
                item.Destroy();
            }
            mTapMenuList.Clear();

            // Tab views are destroyed above, and their toggles are then removed from the manager.
            mTabManager.Clear(false);

            ClearAllSlot();

            base.Destroy();
        }
        #endregion

        #region Public Method
        /// <summary>
        /// Rebuilds the tabs for the trade type before showing the board. The binder is created
        /// only on the first open, so gold and crystal labels are bound once for the panel's
        /// lifetime.
        /// </summary>
        private void OnOpenShopInventory(int evt, params object[] arguments)
        {
            mCurrentTradeType = (TradeType)arguments[0];

            if (mCurrentTradeType == TradeType.BUY)
            {
                var itemList = (List<ShopItem>)arguments[1];

                RefreshShop(mCurrentTradeType, itemList);
            }
            else
            {
                RefreshShop(mCurrentTradeType);
            }

            if (mBinder == null)
            {
                mStatus = this.GetScene<MapScene>().GetPlayerStatus();
                mAccount = this.GetScene<MapScene>().GetAccount();

                mBinder = new DataBindingBinder();
                mBinder.Add<int, int>(() => mStatus.Gold, () => Gold, DataBindingFlag.ONE);
                mBinder.Add<int, int>(() => mAccount.Crystal, () => Crystal, DataBindingFlag.ONE);
            }

            Show();
        }

        private void OnShopInventoryPanelHide(int evt, params object[] arguments)
        {
            Hide();
        }

        private void OnAddItem(int evt, params object[] arguments)
        {
            CheckBeforeRefresh();
        }

        private void OnDeleteItem(int evt, params object[] arguments)
        {
            CheckBeforeRefresh();
        }

        /// <summary>
        /// Acts only while the shop menu is visible. The cart is reset first because the rebuild
        /// destroys the slot objects the cart may be referencing.
        /// </summary>
        private void CheckBeforeRefresh()
        {
            if (mShopMenuPanel.IsShow())
            {
                this.GetPanel<ShopCartPanel>().DefaultCart();
                Refresh(mCurrentTradeType);
            }
        }

        #region Tap Manager
        /// <summary>
        /// Receives the tab id from the tab manager. It swaps the active look from the old tab to
        /// the new one, resets the scrollbar value to 1, and rebuilds the slots for the new tab.
        /// The swap is skipped when no tab was current, since RefreshShop has already activated the
        /// first tab.
        /// </summary>
        private void OnSelectTab(int id)
        {
            // The sound plays only while the board is shown.
            if (IsShow())
                mMap.OnSoundActive(1013);
			
			mScrollbar.value = 1f;

            if (mCurrentTab != -1)
            {
                if (mCurrentTab != id)
                {
                    foreach (var nextTab in mTapMenuList)
                    {
                        if ((int)nextTab.TapType == mCurrentTab)
                        {
                            nextTab.SetInactive();
                        }
                        else if ((int)nextTab.TapType == id)
                        {
                            nextTab.SetActive();
                        }
                    }
                }
            }
            mCurrentTab = id;

            Refresh(mCurrentTradeType);
        }
        #endregion

        #region Refresh window
        //For Buy method
        private void RefreshShop(TradeType tradeType, List<ShopItem> items = null)
        {
            mSlotManager.Deselect();
            mTabManager.Clear(false);
            mShopItem.Clear();

            mCurrentTab = -1;

            if (mTapMenuList.Count > 0)
            {
                foreach (var item in mTapMenuList)
                {
                    item.Destroy();
                }
                mTapMenuList.Clear();
            }

            if (tradeType == TradeType.BUY)
            {
                foreach (var item in items)
                {
                    mShopItem.Add(item);
                }

                var itemTypeList = new List<ItemType>();
                foreach (var item in mShopItem)
                {
                    if (itemTypeList.Contains(item.ItemType) == false)
                        itemTypeList.Add(item.ItemType);
                }

                if (itemTypeList.Contains(ItemType.USABLE))
                    AddTapMenu(ItemType.USABLE);

                if (itemTypeList.Contains(ItemType.MATERIAL))
                    AddTapMenu(ItemType.MATERIAL);

                if (itemTypeList.Contains(ItemType.WEAPON))
                    AddTapMenu(ItemType.WEAPON);

                if (itemTypeList.Contains(ItemType.ARMOR))
                    AddTapMenu(ItemType.ARMOR);

                if (itemTypeList.Contains(ItemType.SPECIAL))
                    AddTapMenu(ItemType.SPECIAL);

                if (itemTypeList.Contains(ItemType.FURNITURE)
                    || itemTypeList.Contains(ItemType.PLAN)
                    || itemTypeList.Contains(ItemType.HOUSE)
                    || itemTypeList.Contains(ItemType.GARDEN)
                    || itemTypeList.Contains(ItemType.PET)
                    || itemTypeList.Contains(ItemType.PET_ITEM)
                )
                    AddTapMenu(ItemType.FURNITURE);
            }
            else if (tradeType == TradeType.SELL)
            {
                AddTapMenu(ItemType.USABLE);
                AddTapMenu(ItemType.MATERIAL);
                AddTapMenu(ItemType.WEAPON);
                AddTapMenu(ItemType.ARMOR);
            }

            mCurrentTab = (int)mTapMenuList[0].TapType;
            mTapMenuList[0].SetActive();
        }

        /// <summary>
        /// Registers the tab's toggle under the id (int)type, which OnSelectTab later receives.
        /// </summary>
        private void AddTapMenu(ItemType type)
        {
            var item = new ShopInventoryTapMenu(type);
            item.Transform.SetParent(mTapListTransform);

            mTapMenuList.Add(item);

            mTabManager.Add((int)type, item.GetToggle());
        }

        /// <summary>
        /// Destroys the current slots and builds new ones for the current tab, then pads the grid
        /// with empty slots up to 21. For example, 8 matching items give slots 0 to 7 with data and
        /// 13 empty slots with ids 8 to 20. With 21 or more items, no padding is added.
        /// </summary>
        private void Refresh(TradeType tradeType)
        {
            ClearAllSlot();

            if (tradeType == TradeType.BUY)
            {
                var itemList = new List<ShopItem>();

                if (mCurrentTab == TAB_CASUAL_ITEM)
                {
                    itemList = mShopItem.FindAll(item =>
                       item.ItemType == ItemType.FURNITURE
                       || item.ItemType == ItemType.PLAN
                       || item.ItemType == ItemType.HOUSE
                       || item.ItemType == ItemType.GARDEN
                       || item.ItemType == ItemType.PET
                       || item.ItemType == ItemType.PET_ITEM);
                }
                else
                {
                    var type = TAB_TYPE[mCurrentTab];
                    itemList = mShopItem.FindAll(item => item.ItemType == type);
                }

                for (int i = 0; i < itemList.Count; ++i)
                {
                    var item = new ShopInventorySlot(i);
                    item.Transform.SetParent(mTFSlotList);
                    // Passes the item's position in the full shop list, not in the filtered one.
                    // For example, with shop list [potion A, sword B, potion C], the potion tab
                    // shows A with index 0 and C with index 2.
                    item.SetShopItem(itemList[i], mShopItem.IndexOf(itemList[i]));
                    mSlotManager.Add(i, item.GetToggle());

                    mSlotList.Add(item);
                }
            }
            else if (tradeType == TradeType.SELL)
            {
                InventoryIterator[] finditems;
                if (mCurrentTab == TAB_CASUAL_ITEM)
                {
                    finditems = mInventoryManager.FindAll(InventoryType.MAIN, item =>
                        item.Type == ItemType.FURNITURE
                        || item.Type == ItemType.PLAN
                        || item.Type == ItemType.HOUSE
                        || item.Type == ItemType.GARDEN
                        || item.Type == ItemType.PET
                        || item.Type == ItemType.PET_ITEM
                        );
                }
                else
                {
                    var type = TAB_TYPE[mCurrentTab];
                    finditems = mInventoryManager.FindAll(InventoryType.MAIN, item => item.Type == type);
                }

                for (int i = 0; i < finditems.Length; ++i)
                {
                    var slot = new ShopInventorySlot(i);
                    slot.Transform.SetParent(mTFSlotList);
                    // Sell slots keep the item's position in the main inventory, which ShopSell
                    // later sends.
                    slot.SetItem(finditems[i].Item, finditems[i].Index);
                    mSlotManager.Add(i, slot.GetToggle());

                    mSlotList.Add(slot);
                }
            }

            if (mSlotList.Count < 21)
            {
                for (int i = mSlotList.Count; i < 21; ++i)
                {
                    var slot = new ShopInventorySlot(i);
                    slot.Transform.SetParent(mTFSlotList);
                    mSlotManager.Add(i, slot.GetToggle());

                    mSlotList.Add(slot);
                }
            }
        }

        private void ClearAllSlot()
        {
            // Deselects before clearing, so OnDeselectSlot can notify the cart before the slot
            // objects are destroyed.
            mSlotManager.Deselect();
            mSlotManager.Clear(false);

            foreach (var item in mSlotList)
            {
                item.Destroy();
            }
            mSlotList.Clear();
        }

        /// <summary>
        /// Looks up the slot by its toggle id and passes it to the cart. The description panel is
        /// told whether the slot holds an item (ItemId &gt; 0). Buys are described by shop list
        /// index and sells by main inventory index.
        /// </summary>
        private void OnSelectSlot(int id)
        {
            mMap.OnSoundActive(1005);

            var slot = mSlotList[id];
            mCurrentSlot = slot;

            Dispatch(EVENT_SELECT, mCurrentSlot);

            var panel = this.GetPanel<DescriptionPanel>();
            if (mCurrentTradeType == TradeType.BUY)
                panel.ShowShopDetail(slot.ItemId > 0, slot.ItemIndex);
            else
            {
                panel.ShowInventoryDetail(
                    slot.ItemId > 0,
                    InventoryType.MAIN,
                    slot.ItemIndex);
            }

        }

        /// <summary>
        /// Raises EVENT_DESELECT with no arguments; the cart resets itself on it.
        /// </summary>
        private void OnDeselectSlot(int id)
        {
            mCurrentSlot = null;

            Dispatch(EVENT_DESELECT);

            this.GetPanel<DescriptionPanel>().HideDescription();
        }
        #endregion

        #region Data Binding
        /// <summary>
        /// The binder's target. The getter reads the live model, and the setter only rewrites the
        /// label in N0 format, for example 1234567 becomes 1,234,567 under a comma-grouping
        /// culture.
        /// </summary>
        public int Gold
        {
            get { return mStatus.Gold; }
            set { mGold.text = value.ToString("N0"); }
        }

        public int Crystal
        {
            get { return mAccount.Crystal; }
            set { mCrystal.text = value.ToString("N0"); }
        }
        #endregion
        #endregion
    } 
}
