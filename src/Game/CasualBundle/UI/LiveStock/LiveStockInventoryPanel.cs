/*
 * Lists the player's livestock-related inventory in a grid of InventorySlot toggles, filtered by
 * the current mode and tab. The tab ToggleManager picks the animal or feed tab. Each tab pick or
 * inventory change runs Refresh, which queries the MapScene inventory manager, resizes the grid
 * and fills it. The last query result is kept so that slot positions can be mapped back to
 * inventory entries through GetIndex, GetSubtype and GetItemAmout. Dropping an item-type slot from
 * LiveStockPanel onto the grid asks that panel to reset the slot.
 */
using Game.CasualBundle.DataModel.LiveStock;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.UI.Inventory;
using Libraries;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Game.GameBundle.Scene;

namespace Game.CasualBundle.UI.LiveStock
{
    public class LiveStockInventoryPanel : BaseUI.BaseUIPanel
    {
        #region Panel LiveStock
        public PacketController cPacket;
        int SELECT_MODE = 0;
        /// <summary>
        /// The mode chooses the subtype table in Refresh: MAMMAL_MODE uses the mammal table, and
        /// any other value uses the poultry table.
        /// </summary>
        public int mModeSelect
        {
            get 
            {
                return SELECT_MODE;
            }
            set 
            {
                SELECT_MODE = value;
            }
        }

        public int MAMMAL_MODE = 1;
        public int POULTRY_MODE = 2;
        #endregion
        const int TAB_ANIMAL = 0;
        const int TAB_FEED = 1;

        [BaseUI.UIPath("SlotList/Scrollbar")]
        Scrollbar mScrollbar;

        [BaseUI.UIPath("SlotList/Container")]
        Transform mTFSlotList;

        [BaseUI.UIPath("Amount/Max")]
        Text mAmountMax;

        [BaseUI.UIPath("Amount/Min")]
        Text mAmountMin;

        InventoryManager mInventoryManager;
        InventoryIterator[] mIterator;
        InventorySlot[] mSlotList;

        Libraries.ToggleManager mTabToggle;
        Libraries.ToggleManager mSlotManager;

        InventorySlot mCurrentInventory;

        LiveStockPanel mFarmPanel;

        int mCurrentDetailId;
        int mCurrentTab;
        int[] mSlotSize;

        /// <summary>
        /// Indexed by tab: tab 0 (animal) maps to the animal subtype, and tab 1 maps to FEED in
        /// both tables.
        /// </summary>
        private static LiveStockType[] SUB_TYPE_MAMAL =
        {
            LiveStockType.MAMMAL,
            LiveStockType.FEED
        };

        private static LiveStockType[] SUB_TYPE_POULTRY =
        {
            LiveStockType.POULTRY,
            LiveStockType.FEED
        };



        /// <summary>
        /// mCurrentTab stays -1 until a tab is selected; toggle ids 0 and 1 match TAB_ANIMAL and
        /// TAB_FEED and index the subtype tables and mSlotSize.
        /// </summary>
        public override void Create()
        {
            mCurrentTab = -1;

            mTabToggle = new Libraries.ToggleManager(false);
            mTabToggle.Add(0, mObject.gameObject.transform.Find("Tab/AnimalButton").GetComponent<Toggle>());
            mTabToggle.Add(1, mObject.gameObject.transform.Find("Tab/FeedButton").GetComponent<Toggle>());
            mTabToggle.OnSelect += this.OnSelectTab;
        }

        public override void Init(object[] arguments)
        {
            mFarmPanel = GetPanel<LiveStockPanel>();

            mInventoryManager = GetScene<MapScene>().GetInventoryManager();

            mIterator = new InventoryIterator[0];
            mSlotList = new InventorySlot[0];
            mSlotManager = new Libraries.ToggleManager(true);
            mSlotManager.OnSelect += this.OnSelectSlot;
            mSlotManager.OnDeselect += this.OnDeselectSlot;
            // Holds one remembered item count per tab, used to size the grid before Refresh runs.
            mSlotSize = new int[2];
            mScene.AddListener(MapScene.EVENT_INVENTORY_ADD, OnUpdateItem);
            mScene.AddListener(MapScene.EVENT_INVENTORY_DELETE, OnUpdateItem);

            mModeSelect = MAMMAL_MODE;
        }
        /// <summary>
        /// Inventory changes can arrive before any tab is chosen; with mCurrentTab at -1, Refresh
        /// would index the subtype tables out of range, so those events are ignored.
        /// </summary>
        private void OnUpdateItem(int evt, object[] arguments)
        {
            if (mCurrentTab == -1)
            {
               return;
            }
            Refresh();
        }
        public void OpenPanel()
        {
            mTabToggle.First();
        }

        private void OnSelectTab(int id)
        {
            mScrollbar.value = 1;
            // The grid is sized from the selected tab's last known item count; Refresh updates it.
            UpdateSize(mSlotSize[id]);

            mCurrentTab = id;

            Refresh();
        }

        /// <summary>
        /// Keeps at least 32 slots and otherwise rounds up to a whole row of 8. Example: 10 gives
        /// 32, 33 gives 40, and 48 stays 48. New slots take the indexes that follow the old length;
        /// when shrinking, the trailing slots are removed before the array is cut.
        /// </summary>
        private void UpdateSize(int size)
        {
            if (size < 32)
            {
                size = 32;
            }
            else if (size > 32)
            {
                int remain = size % 8;
                if (remain != 0)
                {
                    size += 8 - remain;
                }
            }

            if (mSlotList.Length < size)
            {
                int start = mSlotList.Length;
                Array.Resize(ref mSlotList, size);
                for (int i = start; i < size; i++)
                {
                    AddInventorySlot(new InventorySlot(i));
                }
            }
            else if (mSlotList.Length > size)
            {
                for (int i = size; i < mSlotList.Length; i++)
                {
                    RemoveInventorySlot(i);
                }
                Array.Resize(ref mSlotList, size);
            }
        }
        private void AddInventorySlot(InventorySlot slot)
        {
            slot.Object.transform.SetParent(this.mTFSlotList);
            slot.AddListener(InventorySlot.EVENT_DROP_ITEM, OnDropItem);
            mSlotManager.Add(slot.Index, slot.Object.GetComponent<Toggle>());
            mSlotList[slot.Index] = slot;
        }
        /// <summary>
        /// A selected slot is deselected before it is removed from the manager, so no selection is
        /// left on the removed id.
        /// </summary>
        private void RemoveInventorySlot(int index)
        {
            if (mSlotManager.SelectId() == index)
            {
                mSlotManager.Deselect();
            }
            mSlotManager.Remove(index);
            mSlotList[index].Destroy();
            mSlotList[index] = null;
        }
        /// <summary>
        /// Deselects first, then filters the inventory to pet and pet-item entries whose subtype
        /// matches the current mode and tab.
        /// </summary>
        private void Refresh()
        {
            this.mSlotManager.Deselect();
            LiveStockType type;
            if (SELECT_MODE == MAMMAL_MODE)
            {
                type = SUB_TYPE_MAMAL[mCurrentTab];
            }
            else
            {
                type = SUB_TYPE_POULTRY[mCurrentTab];
            }
            
            InventoryIterator[] iterators = mInventoryManager.FindAll((ItemInventory item) =>
            {
                return (item.Type == ItemType.PET || item.Type == ItemType.PET_ITEM) && item.SubType == (int)type;
            });

            // The count is remembered for this tab so that switching back sizes the grid before
            // the next query; both amount texts show this count.
            mSlotSize[mCurrentTab] = iterators.Length;
            UpdateSize(mSlotSize[mCurrentTab]);
            mAmountMax.text = mSlotSize[mCurrentTab].ToString();

            // The grid was resized above to hold at least as many slots as matching items.
            for (int i = 0; i < iterators.Length; i++)
            {
                mSlotList[i].SetItem(iterators[i].Item);
            }

            // Slots beyond the new count that showed items from the previous result are emptied;
            // the length check skips slots removed when the grid shrank.
            if (mIterator.Length > iterators.Length)
            {
                for (int j = iterators.Length; j < mIterator.Length && j < mSlotList.Length; j++)
                {
                    mSlotList[j].ResetItem();
                }
            }

            // Kept so that the slot at position i maps to iterator i for GetIndex, GetSubtype and
            // GetItemAmout.
            mIterator = iterators;
            mAmountMin.text = iterators.Length.ToString();
        }

        /// <summary>
        /// An empty slot replaces the current selection only when the previous one held an item. A
        /// filled slot becomes current and stamps mCurrentDetailId with Environment.TickCount, the
        /// milliseconds since system start.
        /// </summary>
        private void OnSelectSlot(int id)
        {
            InventorySlot slot = mSlotList[id];

            if (slot.ItemId == 0)
            {
                if (mCurrentInventory != null && mCurrentInventory.ItemId > 0)
                {
                    mCurrentInventory = slot;
                }
                return;
            }

            mCurrentInventory = slot;
            mCurrentDetailId = Environment.TickCount;
        }

        private void OnDeselectSlot(int obj)
        {
        }

        /// <summary>
        /// arguments holds the target InventorySlot and the dragged GameObject. Only a drag that
        /// started on one of LiveStockPanel's item-type slots is handled, by asking that panel to
        /// reset the slot.
        /// </summary>
        private void OnDropItem(int evt, object[] arguments)
        {
            InventorySlot slot = (InventorySlot)arguments[0];
            ItemtypeSlot tslot = mFarmPanel.GetItemTypeSlot((GameObject)arguments[1]);

            if (tslot == null)
            {
                return;
            }

            mFarmPanel.OnResetSlot(tslot);
        }

        /// <summary>
        /// Returns null when no slot owns the object.
        /// </summary>
        public InventorySlot GetInventorySlot(GameObject obj)
        {
            return mSlotList.FirstOrDefault((InventorySlot i) => { return i.Object == obj; });
        }

        /// <summary>
        /// Returns -1 for a slot beyond the last query result; otherwise returns the inventory
        /// index of the item shown there.
        /// </summary>
        public int GetIndex(InventorySlot slot)
        {
            if (slot.Index >= mIterator.Length || mIterator.Length == 0)
            {
                return -1;
            }
            return mIterator[slot.Index].Index;
        }

        public int GetSubtype(InventorySlot slot)
        {
            if (slot.Index >= mIterator.Length || mIterator.Length == 0)
            {
                return -1;
            }
            return mIterator[slot.Index].Item.SubType;
        }

        /// <summary>
        /// Expects a slot position within the last query result; this method does no range check.
        /// </summary>
        public int GetItemAmout(int InventorySlotID)
        {
            return mIterator[InventorySlotID].Item.Amount;
        }
    }
}
