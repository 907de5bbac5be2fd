/*
 * Drives the inventory grid panel: twelve tab toggles, split into a main group and a casual group,
 * pick an item category. Each pick pulls the matching items from the scene's InventoryManager,
 * resizes the pool of InventorySlot objects to fit, and fills the slots in order. Create wires the
 * tab toggles and badge lists, Init hooks scene and panel events and sets up the empty slot state,
 * and Run selects the first tab. mIterator keeps the fetched entries in slot order, so slot
 * selection, the description panel and the drop flow can map a slot index back to the item's
 * inventory index. Scene inventory events refresh the grid only when they touch the visible tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Libraries;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Scene;
using Game.GameBundle.UI;
using Service;
using Settings;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using SystemResource = Service.SystemResource;

namespace Game.GameBundle.UI.Inventory {
    public class InventoryBoard : BaseUI.BaseUIPanel {
        public PacketController cPacket;
        /// <summary>
        /// Tab ids 0 to 11 index mTabManager, TAB_TYPE, mInvTranformList, mInvCountList and
        /// mInvCount alike. The two lists built in Create must therefore follow the order of these
        /// values.
        /// </summary>
        private const int TAB_POTION = 0;
        private const int TAB_MATERIAL = 1;
        private const int TAB_WEAPON = 2;
        private const int TAB_ARMOR = 3;
        private const int TAB_SPECIAL = 4;
        private const int TAB_FURNITURE = 5;
        private const int TAB_PLAN = 6;
        private const int TAB_HOUSE = 7;
        private const int TAB_GARDEN = 8;
        private const int TAB_PET = 9;
        private const int TAB_PET_ITEM = 10;
        private const int TAB_KEY_ITEM = 11;
        /// <summary>
        /// Dispatched from AddItemCount with the tab index and the change in count.
        /// </summary>
        public const int EVENT_UPDATE_ITEM_NOTIFICATION = 10;
        private const int INVENTORY_ITEM_TYPE_SIZE = 12;
        /// <summary>
        /// Dispatched by the use button on the weapon and armor tabs, carrying the selected
        /// InventorySlot; this panel does not equip the item itself.
        /// </summary>
        public const int EVENT_EQUIP = 21;
        
        [BaseUI.UIPath("SlotList/Container")]
        private Transform mTFSlotList;
        [BaseUI.UIPath("SlotList/Scrollbar")]
        private Scrollbar mScrollbar;
        

        [BaseUI.UIPath("TapList/Main")]
        private GameObject mMainFilter;
        [BaseUI.UIPath("TapList/Main/Usable")]
        private Toggle mUsableToggle;
        [BaseUI.UIPath("TapList/Main/Usable/Icon")]
        private Image mUsableImage;
        [BaseUI.UIPath("TapList/Main/Usable/NameText")]
        private Text mUsableNameText;
        [BaseUI.UIPath("TapList/Main/Material")]
        private Toggle mMaterialToggle;
        [BaseUI.UIPath("TapList/Main/Material/Icon")]
        private Image mMaterialImage;
        [BaseUI.UIPath("TapList/Main/Material/NameText")]
        private Text mMaterialNameText;
        [BaseUI.UIPath("TapList/Main/Weapon")]
        private Toggle mWeaponToggle;
        [BaseUI.UIPath("TapList/Main/Weapon/Icon")]
        private Image mWeaponImage;
        [BaseUI.UIPath("TapList/Main/Weapon/NameText")]
        private Text mWeaponNameText;
        [BaseUI.UIPath("TapList/Main/Armor")]
        private Toggle mArmorToggle;
        [BaseUI.UIPath("TapList/Main/Armor/Icon")]
        private Image mArmorImage;
        [BaseUI.UIPath("TapList/Main/Armor/NameText")]
        private Text mArmorNameText;
        [BaseUI.UIPath("TapList/Main/Special")]
        private Toggle mSpecialToggle;
        [BaseUI.UIPath("TapList/Main/Special/Icon")]
        private Image mSpecialImage;
        [BaseUI.UIPath("TapList/Main/Special/NameText")]
        private Text mSpecialNameText;
        [BaseUI.UIPath("TapList/Main/Key")]
        private Toggle mKeyToggle;
        [BaseUI.UIPath("TapList/Main/Key/Icon")]
        private Image mKeyImage;
        [BaseUI.UIPath("TapList/Main/Key/NameText")]
        private Text mKeyNameText;

        [BaseUI.UIPath("TapList/Casual")]
        private GameObject mCasualFilter;
        [BaseUI.UIPath("TapList/Casual/Furniture")]
        private Toggle mFurnitureToggle;
        [BaseUI.UIPath("TapList/Casual/Furniture/Icon")]
        private Image mFurnitureImage;
        [BaseUI.UIPath("TapList/Casual/Furniture/NameText")]
        private Text mFurnitureNameText;
        [BaseUI.UIPath("TapList/Casual/Plan")]
        private Toggle mPlanToggle;
        [BaseUI.UIPath("TapList/Casual/Plan/Icon")]
        private Image mPlanImage;
        [BaseUI.UIPath("TapList/Casual/Plan/NameText")]
        private Text mPlanNameText;
        [BaseUI.UIPath("TapList/Casual/House")]
        private Toggle mHouseToggle;
        [BaseUI.UIPath("TapList/Casual/House/Icon")]
        private Image mHouseImage;
        [BaseUI.UIPath("TapList/Casual/House/NameText")]
        private Text mHouseNameText;
        [BaseUI.UIPath("TapList/Casual/Garden")]
        private Toggle mGardenToggle;
        [BaseUI.UIPath("TapList/Casual/Garden/Icon")]
        private Image mGardenImage;
        [BaseUI.UIPath("TapList/Casual/Garden/NameText")]
        private Text mGardenNameText;
        [BaseUI.UIPath("TapList/Casual/Pet")]
        private Toggle mPetToggle;
        [BaseUI.UIPath("TapList/Casual/Pet/Icon")]
        private Image mPetImage;
        [BaseUI.UIPath("TapList/Casual/Pet/NameText")]
        private Text mPetNameText;
        [BaseUI.UIPath("TapList/Casual/PetItem")]
        private Toggle mPetItemToggle;
        [BaseUI.UIPath("TapList/Casual/PetItem/Icon")]
        private Image mPetItemImage;
        [BaseUI.UIPath("TapList/Casual/PetItem/NameText")]
        private Text mPetItemNameText;

        
        /// <summary>
        /// Notification badges for each tab, shown by AddItemCount while that tab's count is above
        /// zero.
        /// </summary>
        [BaseUI.UIPath("TapList/Main/Usable/Icon/Notification")]
        private Transform UsableImage;
        [BaseUI.UIPath("TapList/Main/Material/Icon/Notification")]
        private Transform MaterialImage;
        [BaseUI.UIPath("TapList/Main/Weapon/Icon/Notification")]
        private Transform WeaponImage;
        [BaseUI.UIPath("TapList/Main/Armor/Icon/Notification")]
        private Transform ArmorImage;
        [BaseUI.UIPath("TapList/Main/Special/Icon/Notification")]
        private Transform SpecialImage;
        [BaseUI.UIPath("TapList/Main/Key/Icon/Notification")]
        private Transform KeyImage;

        
        [BaseUI.UIPath("TapList/Casual/Furniture/Icon/Notification")]
        private Transform FurnitureImage;
        [BaseUI.UIPath("TapList/Casual/Plan/Icon/Notification")]
        private Transform PlanImage;
        [BaseUI.UIPath("TapList/Casual/House/Icon/Notification")]
        private Transform HouseImage;
        [BaseUI.UIPath("TapList/Casual/Garden/Icon/Notification")]
        private Transform GardenImage;
        [BaseUI.UIPath("TapList/Casual/Pet/Icon/Notification")]
        private Transform PetImage;
        [BaseUI.UIPath("TapList/Casual/PetItem/Icon/Notification")]
        private Transform PetItemImage;


        /// <summary>
        /// Badge number texts, in the same order as the badges.
        /// </summary>
        [BaseUI.UIPath("TapList/Main/Usable/Icon/Notification/Number")]
        private Text UsableCount;
        [BaseUI.UIPath("TapList/Main/Material/Icon/Notification/Number")]
        private Text MaterialCount;
        [BaseUI.UIPath("TapList/Main/Weapon/Icon/Notification/Number")]
        private Text WeaponCount;
        [BaseUI.UIPath("TapList/Main/Armor/Icon/Notification/Number")]
        private Text ArmorCount;
        [BaseUI.UIPath("TapList/Main/Special/Icon/Notification/Number")]
        private Text Specialcount;
        [BaseUI.UIPath("TapList/Main/Key/Icon/Notification/Number")]
        private Text KeyCount;


        [BaseUI.UIPath("TapList/Casual/Furniture/Icon/Notification/Number")]
        private Text FurnitureCount;
        [BaseUI.UIPath("TapList/Casual/Plan/Icon/Notification/Number")]
        private Text PlanCount;
        [BaseUI.UIPath("TapList/Casual/House/Icon/Notification/Number")]
        private Text HouseCount;
        [BaseUI.UIPath("TapList/Casual/Garden/Icon/Notification/Number")]
        private Text GardenCount;
        [BaseUI.UIPath("TapList/Casual/Pet/Icon/Notification/Number")]
        private Text PetCount;
        [BaseUI.UIPath("TapList/Casual/PetItem/Icon/Notification/Number")]
        private Text PetItemCount;
        
        [BaseUI.UIPath("Amount/AmountText")]
        public Text AmountText;
        /// <summary>
        /// Step the slot scrollbar by 0.1, clamped to the 0 to 1 range in Init; Refresh enables
        /// them only when more than 21 items are shown.
        /// </summary>
        [BaseUI.UIPath("UpButton")]
        private Button mUpButton;
        [BaseUI.UIPath("DownButton")]
        private Button mDownButton;
        
        [BaseUI.UIPath("UseButton")]
        private Button mUseItemButton;
        [BaseUI.UIPath("DropButton")]
        private Button mDropButton;

        /// <summary>
        /// Tab toggles are keyed by tab id; slot toggles are keyed by slot index.
        /// </summary>
        private ToggleManager mTabManager;
        private ToggleManager mSlotManager;
        
        /// <summary>
        /// Indexed by tab id; Create fills both lists in the order of the TAB_ constants.
        /// </summary>
        private List<Transform> mInvTranformList;
        private List<Text> mInvCountList;
        
        private InventoryPanel mInventoryPanel;
        private InventoryManager mInventoryManager;
        /// <summary>
        /// Items of the current tab in display order, where entry i belongs to slot i; every
        /// Refresh replaces it.
        /// </summary>
        private InventoryIterator[] mIterator;

        /// <summary>
        /// Slot pool, never fewer than 21 entries once Refresh has run; UpdateSize grows or shrinks
        /// it.
        /// </summary>
        private InventorySlot[] mSlotList;
        /// <summary>
        /// Capacity per inventory type, recorded from EVENT_INVENTORY_SIZE and read by GetSlotSize.
        /// </summary>
        private int[] mSlotSize;

        /// <summary>
        /// Holds -1 until a tab is selected; item events are ignored until then.
        /// </summary>
        private int mCurrentTab;
        private InventorySlot mCurrentSlot;

        private MapScene mMap;

        /// <summary>
        /// Badge counts per tab id, changed only by AddItemCount.
        /// </summary>
        private int[] mInvCount = new int[12];

        /// <summary>
        /// Registers every tab toggle with its id and hides all twelve badges. Counts start at
        /// zero, so AddItemCount shows a badge once its count rises above zero.
        /// </summary>
        public override void Create() {
            mCurrentTab = -1;
            mTabManager = new ToggleManager(false);
            mTabManager.OnSelect += OnSelectTab;
            mTabManager.Add(TAB_POTION, mUsableToggle);
            mTabManager.Add(TAB_MATERIAL, mMaterialToggle);
            mTabManager.Add(TAB_WEAPON, mWeaponToggle);
            mTabManager.Add(TAB_ARMOR, mArmorToggle);
            mTabManager.Add(TAB_SPECIAL, mSpecialToggle);
            mTabManager.Add(TAB_FURNITURE, mFurnitureToggle);
            mTabManager.Add(TAB_PLAN, mPlanToggle);
            mTabManager.Add(TAB_HOUSE, mHouseToggle);
            mTabManager.Add(TAB_GARDEN, mGardenToggle);
            mTabManager.Add(TAB_PET, mPetToggle);
            mTabManager.Add(TAB_PET_ITEM, mPetItemToggle);
            mTabManager.Add(TAB_KEY_ITEM, mKeyToggle);


            mInvTranformList = new List<Transform> {
                UsableImage,
                MaterialImage,
                WeaponImage,
                ArmorImage,
                SpecialImage,
                FurnitureImage,
                PlanImage,
                HouseImage,
                GardenImage,
                PetImage,
                PetItemImage,
                KeyImage
            };
           
            mInvCountList = new List<Text>{
                UsableCount,
                MaterialCount,
                WeaponCount,
                ArmorCount,
                Specialcount,
                FurnitureCount,
                PlanCount,
                HouseCount,
                GardenCount,
                PetCount,
                PetItemCount,
                KeyCount
            };
            
            for (var i = 0; i < mInvTranformList.Count; i++) {
                mInvTranformList[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Refresh, reached through tab selection, needs the mInventoryManager, mSlotManager and
        /// mSlotList set here.
        /// </summary>
        public override void Init(object[] arguments) {
            mMap = GetScene<MapScene>();
            mScrollbar.OnInitializePotentialDrag(EventSetting.Pointer);
            
            // Add and delete share one handler, which compares the event's inventory type and item
            // type with the open tab.
            mScene.AddListener(MapScene.EVENT_INVENTORY_ADD, OnUpdateItem);
            mScene.AddListener(MapScene.EVENT_INVENTORY_DELETE, OnUpdateItem);
            mScene.AddListener(MapScene.EVENT_INVENTORY_SIZE, OnUpdateSize);

            mScene.AddListener(MapScene.EVENT_CHANGE_MAP_END, OnChangeMapEnd);

            mUseItemButton.onClick.AddListener(OnUseItemButton);
            mDropButton.onClick.AddListener(OnDropButton);
            // Dropping a dragged slot onto the drop button starts the same confirmation flow as
            // clicking it. The current slot is what gets dropped, and OnBeginDrag makes the
            // dragged slot current.
            mDropButton.gameObject.AddComponent<Components.DropComponent>().OnDropLisenter += (Components.DropComponent drop, PointerEventData evt) => {
                OnDropButton();
            }; ;
            

            mInventoryPanel = GetPanel<InventoryPanel>();
            mInventoryPanel.AddListener(InventoryPanel.EVENT_OPEN_INVENTORY_BOARD, OnOpenInventoryBoard);
            mInventoryPanel.AddListener(BaseUI.BaseUIPanel.EVENT_HIDE, OnInventoryPanelHide);

            mInventoryManager = GetScene<MapScene>().GetInventoryManager();

            mSlotManager = new ToggleManager(false);
            mSlotManager.OnSelect += OnSelectSlot; 
            mSlotManager.OnDeselect += OnDeselectSlot;
            // Starts empty, so the first Refresh grows the pool from zero to at least 21 slots.
            mIterator = new InventoryIterator[0];
            mSlotList = new InventorySlot[0];
            mSlotSize = new int[2];
            
            // Example: a value of 0.85 goes to 0.95, and 0.95 is snapped to 1 instead of passing
            // it.
            mUpButton.onClick.AddListener(() => {
                if (mScrollbar.value < 0.9f) {
                    mScrollbar.value += 0.1f;
                }
                else {
                    mScrollbar.value = 1f;
                }
            });
            // Example: a value of 0.15 goes to 0.05, and 0.05 is snapped to 0.
            mDownButton.onClick.AddListener(() => {
                if (mScrollbar.value > 0.1f) {
                    mScrollbar.value -= 0.1f;
                }
                else {
                    mScrollbar.value = 0;
                }
            });

        }

        public override void Run() {
            mTabManager.First();
        }

        /// <summary>
        /// Unhooks every listener added in Init and destroys each pooled slot before the base
        /// teardown.
        /// </summary>
        public override void Destroy() {
            mSlotManager.Clear(true);
            mTabManager.Clear(true);
            mScene.RemoveListener(MapScene.EVENT_INVENTORY_ADD, OnUpdateItem);
            mScene.RemoveListener(MapScene.EVENT_INVENTORY_DELETE, OnUpdateItem);
            mScene.RemoveListener(MapScene.EVENT_INVENTORY_SIZE, OnUpdateSize);
            mScene.RemoveListener(MapScene.EVENT_CHANGE_MAP_END, OnChangeMapEnd);
            mInventoryPanel.RemoveListener(InventoryPanel.EVENT_OPEN_INVENTORY_BOARD, OnOpenInventoryBoard);
            mInventoryPanel.RemoveListener(BaseUI.BaseUIPanel.EVENT_HIDE, OnInventoryPanelHide);

            for (int i = 0; i < mSlotList.Length; i++) {
                mSlotList[i].Destroy();
            }

            base.Destroy();
        }

        /// <summary>
        /// Clears the slot selection and stops any drag on the current slot, so neither carries
        /// over to the next Show.
        /// </summary>
        public override void Hide() {
            mSlotManager.Deselect();
            if (mCurrentSlot != null) {
                mCurrentSlot.StopDrug();
                mCurrentSlot = null;
            }

            base.Hide();
        }
        
        /// <summary>
        /// arguments[0] is the bag type. The matching tab group is shown, and its first tab (Usable
        /// or Furniture) is turned on unless it is already on. Any other bag type changes neither
        /// group but still shows the board.
        /// </summary>
        private void OnOpenInventoryBoard(int evt, object[] arguments) {
            switch ((InventoryBagType) arguments[0]) {
                case InventoryBagType.MAIN:
                    mMainFilter.SetActive(true);
                    mCasualFilter.SetActive(false);
                    if (!mUsableToggle.isOn) {
                        mUsableToggle.isOn = true;
                    }

                    break;

                case InventoryBagType.CASUAL:
                    mMainFilter.SetActive(false);
                    mCasualFilter.SetActive(true);
                    if (!mFurnitureToggle.isOn) {
                        mFurnitureToggle.isOn = true;
                    }

                    break;
            }

            Show();
        }
        
        /// <summary>
        /// Adds number, which may be negative, to the tab's badge count and updates the badge:
        /// counts above 99 read "99+", and counts of zero or below hide it. Example: 98 plus 5
        /// gives 103 and shows 99+; 2 plus -2 gives 0 and hides the badge. The event is raised in
        /// every case.
        /// </summary>
        public void AddItemCount(int index, int number) {
            mInvCount[index] += number;
            if (mInvCount[index] > 0) {
                mInvTranformList[index].gameObject.SetActive(true);
                mInvCountList[index].text = mInvCount[index].ToString();
                if (mInvCount[index] > 99)
                {
                    mInvCountList[index].text = "99+";
                }
            } else {
                mInvTranformList[index].gameObject.SetActive(false);
            }

            Dispatch(EVENT_UPDATE_ITEM_NOTIFICATION, new object[] {
                index, number
            });
        }

        private void OnInventoryPanelHide(int evt, object[] arguments) {
            Hide();
        }

        public InventorySlot[] GetSlotList() {
            return mSlotList;
        }

        /// <summary>
        /// MAX returns 0; any other type indexes the two-entry mSlotSize by its integer value.
        /// </summary>
        public int GetSlotSize(InventoryType type) {
            if (type == InventoryType.MAX) {
                return 0;
            }

            return mSlotSize[(int) type];
        }

        /// <summary>
        /// Parents the slot's object under the grid, listens for its drag start, and stores it at
        /// its own index. mSlotList must already be long enough, which UpdateSize ensures.
        /// </summary>
        public void AddInventorySlot(InventorySlot slot) {
            slot.Object.transform.SetParent(mTFSlotList);
            slot.AddListener(InventorySlot.EVENT_DRAG_BEGIN, OnBeginDrag);
            mSlotManager.Add(slot.Index, slot.GetToggle());
            mSlotList[slot.Index] = slot;
        }

        /// <summary>
        /// Drops the selection first when the removed slot is current, then destroys the slot and
        /// nulls its entry; UpdateSize trims the array afterwards.
        /// </summary>
        public void RemoveInventorySlot(int index) {
            if (mCurrentSlot != null && mCurrentSlot.Index == index) {
                mSlotManager.Deselect();
            }

            mSlotManager.Remove(index);
            mSlotList[index].Destroy();
            mSlotList[index] = null;
        }

        /// <summary>
        /// Selecting on drag start makes the dragged slot current, which the drop button handler
        /// relies on.
        /// </summary>
        private void OnBeginDrag(int evt, object[] arguments) {
            InventorySlot slot = (InventorySlot) arguments[0];
            if (slot == null) {
                return;
            }

            OnSelectSlot(slot.Index);
        }

        public InventorySlot GetInventorySlot(GameObject obj) {
            return mSlotList.FirstOrDefault(i => i.Object == obj);
        }

        /// <summary>
        /// Returns null for indexes past the current tab's items, such as an empty slot; callers
        /// then fall back to inventory index 0.
        /// </summary>
        public InventoryIterator GetInventoryIterator(int index) {
            if (index < 0 || index >= mIterator.Length) {
                return null;
            }

            return mIterator[index];
        }

        /// <summary>
        /// Every pooled slot reloads its icon after a map change.
        /// </summary>
        private void OnChangeMapEnd(int evt, object[] arguments) {
            foreach (InventorySlot slot in mSlotList) {
                slot.ReloadIcon();
            }
        }

        private void OnSelectTab(int id) {
            mCurrentSlot = null;    // Refresh's Deselect raises no OnDeselectSlot
            mScrollbar.value = 1;
            OnChangeColor(false);
            GetPanel<DescriptionPanel>().HideDescription();
            mCurrentTab = id;
            Refresh();
        }

        /// <summary>
        /// Plays sound 1013 only when activating while the board is visible.
        /// </summary>
        private void OnChangeColor(bool active) {
            if (active && IsShow()) {
                mMap.OnSoundActive(1013);
            }

            Color color;
            if (active) {
                color = ColorSettings.MENU_ACTIVE_COLOR;
            }
            else {
                color = ColorSettings.MENU_INACTIVE_COLOR;
            }
        }

        /// <summary>
        /// Builds the item list for the current tab: the key tab reads the whole KEY inventory, and
        /// other tabs filter the MAIN inventory by TAB_TYPE. The pool is resized to the item count,
        /// with a floor of 21, before slots are filled in order. Example: 25 weapons give 25 slots
        /// and enable the scroll buttons; 8 potions give 21 slots, clear the last 13 and disable
        /// the buttons.
        /// </summary>
        private void Refresh() {
            // Deselects before UpdateSize, which may destroy the selected slot.
            mSlotManager.Deselect();
            
            InventoryIterator[] iterator;
            if (mCurrentTab != TAB_KEY_ITEM) {
                var type = TAB_TYPE[mCurrentTab];
                iterator = mInventoryManager.FindAll(InventoryType.MAIN, (item) => { return item.Type == type; });
                UpdateSize(iterator.Length);
            }
            else {
                
                iterator = mInventoryManager.FindAll(InventoryType.KEY);
                UpdateSize(iterator.Length);
            }

            mSlotManager.Deselect();
            for (int i = 0; i < iterator.Length; i++) {
                mSlotList[i].SetItem(iterator[i].Item);
            }                                   

            // With more than 21 items the pool equals the item count, so no slot is left over to
            // reset.
            if (iterator.Length > 21) {
                mUpButton.interactable = true;
                mDownButton.interactable = true;
            }
            else {
                for (int i = iterator.Length; i < 21; i++) {
                    mSlotList[i].ResetItem();
                }
                mUpButton.interactable = false;
                mDownButton.interactable = false;
            }
            
            // Kept so that a slot index maps back to the item's inventory index.
            mIterator = iterator;
        }

        /// <summary>
        /// arguments[0] is the inventory type and arguments[2] the changed item.
        /// </summary>
        private void OnUpdateItem(int evt, object[] arguments) {
            if (mCurrentTab == -1) {
                return;
            }

            InventoryType type = (InventoryType) arguments[0];
            ItemInventory item = (ItemInventory) arguments[2];
            if (item == null) {
                return;
            }

            // The TAB_KEY_ITEM check runs before TAB_TYPE is indexed, because the key tab has no
            // entry there.
            if ((type == InventoryType.KEY && mCurrentTab == TAB_KEY_ITEM)
                || (type == InventoryType.MAIN && mCurrentTab != TAB_KEY_ITEM && item.Type == TAB_TYPE[mCurrentTab])) {
                Refresh();
            }
        }

        /// <summary>
        /// The capacity is stored before the early returns, so GetSlotSize stays current even when
        /// no tab is open or the KEY size changes while another tab shows.
        /// </summary>
        private void OnUpdateSize(int evt, object[] arguments) {
            InventoryType type = (InventoryType) arguments[0];
            int size = mSlotSize[(int) type] = (int) arguments[1];
            if (mCurrentTab == -1) {
                return;
            }
            if (type == InventoryType.KEY && mCurrentTab != TAB_KEY_ITEM) {
                return;
            }
            
            // Rebuilds the pool at the 21-slot floor; Refresh then resizes it to the actual item
            // count.
            UpdateSize(21);
            
            Refresh();
        }

        /// <summary>
        /// Clamps size to at least 21, then creates slots for new indexes or removes those past the
        /// new size. Example: 25 slots and size 21 remove indexes 21 to 24 and shrink the array to
        /// 21; 21 slots and size 30 add slots 21 to 29.
        /// </summary>
        private void UpdateSize(int size) {
            if (size < 21) {
                size = 21;
            }
            
            if (mSlotList.Length < size) {
                int tmpIndex = mSlotList.Length;
                Array.Resize(ref mSlotList, size);
                for (int i = tmpIndex; i < size; i++) {
                    AddInventorySlot(new InventorySlot(i));
                }
            }
            else if(mSlotList.Length > size) {
                for (int i = size; i < mSlotList.Length; i++) {
                    RemoveInventorySlot(i);
                }
                
                Array.Resize(ref mSlotList, size);
            }
        }

        /// <summary>
        /// Shows the item's details and, the first time a character selects a given inventory
        /// index, clears its item notification. An empty slot (item id 0) only hides the
        /// description and becomes current, and selecting the current slot again does nothing.
        /// </summary>
        private void OnSelectSlot(int id) {
            var slot = mSlotList[id];
            if (slot.ItemId == 0) {
                GetPanel<DescriptionPanel>().HideDescription();
                mCurrentSlot = slot;
                return;
            }

            if (mCurrentSlot != null && mCurrentSlot.Index == slot.Index) {
                return;
            }
            InventoryIterator iterator = GetInventoryIterator(slot.Index);
            var itemIndex = 0;
            if (iterator != null) {
                itemIndex = iterator.Index;
            }
            // Key tab items live in the KEY inventory; all other tabs use MAIN.
            var type = mCurrentTab == TAB_KEY_ITEM ? InventoryType.KEY : InventoryType.MAIN;
            GetPanel<DescriptionPanel>().ShowInventoryDetail(slot.ItemId > 0, type, itemIndex);

            //close icon notification
            Status status = GetScene<MapScene>().GetPlayerStatus();
            // The config key is per character and per inventory index, so once it is saved this
            // block is skipped for that index; the stored value is the slot's item id.
            string notificationConfigName = status.CharId + "_inventory_" + itemIndex;
            if (!SystemResource.Instance.HasConfig(notificationConfigName))
            {
                var invManager = GetScene<MapScene>().GetInventoryManager();
                var item = invManager.GetItem(type, itemIndex);
               
                // Lowers the InventoryPanel count for this item's type by one.
                GetPanel<InventoryPanel>().UpdateNumberCount(type, item.Type, -1);
                SystemResource.Instance.SetConfig(status.CharId+"_inventory_" + itemIndex, slot.ItemId);
                SystemResource.Instance.SaveConfig();
                slot.SetOnoffNotification(false);
                item.select = true;
            }
            
            mCurrentSlot = slot;
        }

        /// <summary>
        /// The potion tab uses the item directly, and the weapon and armor tabs raise EVENT_EQUIP;
        /// other tabs ignore the button.
        /// </summary>
        private void OnUseItemButton() {
            if (mCurrentSlot == null) {
                return;
            }

            if (mCurrentSlot.ItemId == 0) {
                return;
            }

            switch (mCurrentTab) {
                case TAB_POTION:
                    cPacket.UseItem(mCurrentSlot.ItemId);
                    break;

                case TAB_WEAPON:
                case TAB_ARMOR:
                    Dispatch(EVENT_EQUIP, new object[] { mCurrentSlot });
                    break;
            }
        }

        /// <summary>
        /// Drops the current slot's item after confirmation. A stack of more than one first asks
        /// for an amount and then confirms that amount; a single item goes straight to one
        /// confirmation that drops 1. The inventory type and index are captured before the dialogs,
        /// so a later change of selection does not alter the request.
        /// </summary>
        private void OnDropButton() {
            if (mCurrentSlot == null) {
                return;
            }

            if (mCurrentSlot.ItemId == 0) {
                return;
            }

            InventoryIterator iterator = GetInventoryIterator(mCurrentSlot.Index);
            var itemIndex = 0;
            if (iterator != null) {
                itemIndex = iterator.Index;
            }
            
            var mInvType = mCurrentTab == TAB_KEY_ITEM ? InventoryType.KEY : InventoryType.MAIN;
            var mAmount = 1;
            var name = string.Empty;
            ItemResource.Instance.LoadItemAsync(mCurrentSlot.ItemId, (i) => {
                name = i.Name;
            });
            if (mCurrentSlot.ItemAmount > 1) {
            	AlertDropItemPanel.AlertShow(2, "ยืนยันรายการ", "จำนวนไอเทมที่ต้องการทิ้ง", mCurrentSlot.ItemAmount, (int pevt, object[] pargs) => {
                        mAmount = AlertDropItemPanel.Amount;
				        AlertDropItemPanel.AlertDropItemHide();
				        // pargs[1] is the confirm flag; the amount is read before the flag is
				        // checked, and a cancel sends nothing.
				        if (!(bool) pargs[1]) {
				            return;
				        }
				        AlertPanel.AlertShow(2, "ยืนยันรายการ", "คุณต้องการทิ้งไอเทม [" + name + "] จำนวน [" + mAmount + "] ใช่หรือไม่",
				            (int pevt2, object[] pargs2) => {
				                AlertPanel.AlertHide();
				                if (!(bool) pargs2[1]) {
				                    return;
				                }
				                cPacket.InventoryDeleteItem(mInvType, itemIndex, mAmount);
				            }, true, 3, false);
				    }, true, 3, false);
            }
            else {
	            AlertPanel.AlertShow(2, "ยืนยันรายการ", "คุณต้องการทิ้งไอเทม [" + name + "] ใช่หรือไม่",
	                (int evt, object[] arguments) => {
	                    AlertPanel.AlertHide();
	                    if (!(bool) arguments[1]) {
	                        return;
	                    }
	                    cPacket.InventoryDeleteItem(mInvType, itemIndex, mAmount);
	                }, true, 3, false);
            }
        }

        /// <summary>
        /// Clears the current slot, so the use and drop buttons do nothing until another slot is
        /// selected.
        /// </summary>
        private void OnDeselectSlot(int id) {
            mCurrentSlot = null;
        }

        /// <summary>
        /// Item type for tab ids 0 to 10; TAB_KEY_ITEM (11) has no entry, so callers handle it
        /// before indexing.
        /// </summary>
        private static readonly ItemType[] TAB_TYPE = new[] {
            ItemType.USABLE,
            ItemType.MATERIAL,
            ItemType.WEAPON,
            ItemType.ARMOR, 
            ItemType.SPECIAL, 
            ItemType.FURNITURE, 
            ItemType.PLAN, 
            ItemType.HOUSE, 
            ItemType.GARDEN, 
            ItemType.PET, 
            ItemType.PET_ITEM
        };

    }
}
