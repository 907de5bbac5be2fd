/*
 * Lists the stall's sale slots next to a mini inventory that shows what is left after items are
 * put on sale. AddItemSlot adds the slots; pressing or dropping onto one records it as
 * mCurrentAssign and opens StallAssignItemPanel, whose completion event fills that slot through
 * AssignSlot. mCarry holds, per tab and mini-inventory slot, how many units are assigned, and
 * UpdateMiniInventory subtracts those counts from the shown amounts and puts dummies in place of
 * emptied slots. InitInventory must follow an inventory-size event, because mInvSize sizes mCarry.
 * ItemPacket turns the filled slots into packet entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BaseGame;
using BaseUI;
using Libraries;

using UnityEngine;
using UnityEngine.UI;

using Game.GameBundle.Controller;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;
using Game.GameBundle.UI;
using Game.GameBundle.UI.Inventory;

namespace Game.OtherBundle.UI.Stall
{
    public class StallAssignItemListPanel : BaseUIPanel
    {
        [UIPath("Container")]
        private Transform mContainer;

        private ToggleManager mToggleManager;
        private List<StallAssignItemSlot> mSlotList;
        private StallAssignItemSlot mCurrentAssign;

        /// <summary>
        /// Main inventory size, set only by UpdateSize; it is the column count of mCarry and the
        /// loop bound in UpdateMiniInventory.
        /// </summary>
        private int mInvSize;
        /// <summary>
        /// Units assigned to the stall, indexed by mini-inventory tab, then by slot position;
        /// cleared only when InitInventory reallocates it.
        /// </summary>
        private int[,] mCarry;
        /// <summary>
        /// Dummy slots added to the mini inventory for emptied slots, kept so ClearDummySlot can
        /// remove them before the next rebuild.
        /// </summary>
        private List<InventorySlot> mDummySlotList;

        public override void Init(object[] arguments)
        {
            mSlotList = new List<StallAssignItemSlot>();
            mDummySlotList = new List<InventorySlot>();

            mToggleManager = new ToggleManager(true);
            mToggleManager.OnSelect += (id) => OnSelect(id);
            mToggleManager.OnDeselect += (id) => OnDeselect(id);

            // The create menu's hide, ticket and name events hide this panel; only its assign-item
            // event shows it.
            StallCreateMenuPanel scmp = GetPanel<StallCreateMenuPanel>();
            scmp.AddListener(BaseUIPanel.EVENT_HIDE, (evt, args) =>
            {
                HidePanel();
            });

            scmp.AddListener(StallCreateMenuPanel.EVENT_OPEN_TICKET_PANEL, (evt, args) =>
            {
                HidePanel();
            });

            scmp.AddListener(StallCreateMenuPanel.EVENT_OPEN_ASSIGN_ITEM_PANEL, (evt, args) =>
            {
                Show();
            });

            scmp.AddListener(StallCreateMenuPanel.EVENT_OPEN_ASSIGN_NAME_PANEL, (evt, args) =>
            {
                HidePanel();
            });

            GetPanel<StallAssignItemPanel>().AddListener(StallAssignItemPanel.EVENT_ASSIGN_COMPLETE, AssignSlot);
            GetPanel<MiniInventoryPanel>().AddListener(MiniInventoryPanel.EVENT_SELECT_TAB, OnSelectMiniInventoryTab);

            GetScene<MapScene>().AddListener(MapScene.EVENT_INVENTORY_SIZE, UpdateSize);
        }

        public override void Destroy()
        {
            Clear();
            base.Destroy();
        }

        public override void Show()
        {
            MiniInventoryPanel invPanel = GetPanel<MiniInventoryPanel>();
            // The shown amounts are rebuilt for whatever tab the mini inventory is on before it
            // becomes visible.
            int tabIndex = invPanel.CurrentTab;
            UpdateMiniInventory(tabIndex);
            if (!invPanel.IsShow())
            {
                invPanel.Show();
            }

            base.Show();
        }

        private void HidePanel()
        {
            GetPanel<MiniInventoryPanel>().OnHidePanel();
            // Removes the dummies so none are left in the mini inventory once this panel closes.
            ClearDummySlot();

            Hide();
        }

        public void AddItemSlot(int index, StallAssignItemSlot slot)
        {
            slot.Transform.SetParent(mContainer);
            mSlotList.Add(slot);
            // OnSelect uses the toggle id as a position in mSlotList, so the two match only when
            // slots are added with indexes 0, 1, 2 and so on, in order.
            mToggleManager.Add(index, slot.ToggleButton);

            slot.AddListener(StallAssignItemSlot.EVENT_ASSIGN_ITEM, OnAssignItem);
            slot.AddListener(StallAssignItemSlot.EVENT_DROP_ITEM, OnDropItem);
            slot.AddListener(StallAssignItemSlot.EVENT_DELETE_ITEM, OnDeleteItem);
        }

        private void OnAssignItem(int evt, object[] arguments)
        {
            StallAssignItemSlot slot = (StallAssignItemSlot)arguments[0];
            // Kept until AssignSlot fills it; this list stays hidden while StallAssignItemPanel is
            // open.
            mCurrentAssign = slot;
            GetPanel<StallAssignItemPanel>().Show();
            Hide();
        }

        private void OnDropItem(int evt, object[] arguments)
        {
            GameObject draged = (GameObject)arguments[0];
            StallAssignItemSlot target = (StallAssignItemSlot)arguments[1];

            mCurrentAssign = target;
            Hide();
            // The assign panel is shown before it receives the dragged object.
            GetPanel<StallAssignItemPanel>().Show();
            GetPanel<StallAssignItemPanel>().OnDropItem(draged);
        }

        private void OnDeleteItem(int evt, object[] arguments)
        {
            StallAssignItemSlot slot = (StallAssignItemSlot)arguments[0];
            // Switches the mini inventory to the tab that holds the item first, so the CurrentTab
            // read below names the mCarry row the units were added to.
            GetPanel<MiniInventoryPanel>().AutoSelectTap(InventoryType.MAIN, slot.Item);

            int currentTab = GetPanel<MiniInventoryPanel>().CurrentTab;
            // Example: assigning 5 units from slot 3 of tab 0 makes mCarry[0,3] 5, and deleting
            // the stall slot brings it back to 0, so the full amount shows again. The slot's
            // amount and index are read before ResetItem.
            mCarry[currentTab, slot.MiniInvSlotIndex] -= slot.ItemAmount;
            UpdateMiniInventory(currentTab);

            slot.ResetItem();
        }

        public void Clear()
        {
            foreach (StallAssignItemSlot slot in mSlotList)
            {
                slot.Destroy();
            }
            mSlotList.Clear();
            mToggleManager.Clear(false);
        }

        private void AssignSlot(int evt, object[] arguments)
        {
            // The assign panel sends the arguments in this order: item, inventory index, amount,
            // price, mini-inventory slot index.
            ItemInventory item = (ItemInventory)arguments[0];
            int itemIndex = (int)arguments[1];
            int amount = (int)arguments[2];
            int price = (int)arguments[3];
            int miniInvSlotIndex = (int)arguments[4];
            // Needs mCurrentAssign to have been set by OnAssignItem or OnDropItem; it is cleared
            // after each assignment.
            mCurrentAssign.SetItem(item, itemIndex, amount, price, miniInvSlotIndex);

            int currentTab = GetPanel<MiniInventoryPanel>().CurrentTab;
            // Repeated assignments from the same mini-inventory slot add up.
            mCarry[currentTab, miniInvSlotIndex] += amount;

            mCurrentAssign = null;

            UpdateMiniInventory(currentTab);
        }

        private void UpdateSize(int evt, object[] arguments)
        {
            InventoryType type = (InventoryType)arguments[0];
            if (type != InventoryType.MAIN)
            {
                return;
            }

            // The new size reaches mCarry only at the next InitInventory.
            mInvSize = (int)arguments[1];
        }

        public void InitInventory()
        {
            ClearDummySlot();

            // Reallocating drops all earlier carried amounts. If mInvSize is still 0, the array
            // has no columns and UpdateMiniInventory loops zero times.
            mCarry = new int[12, mInvSize];

            MiniInventoryPanel iip = GetPanel<MiniInventoryPanel>();
            iip.Refresh();

            TAB[] tabs =
            {
                TAB.POTION,
                TAB.MATERIAL,
                TAB.WEAPON,
                TAB.ARMOR,
                TAB.SPECIAL,
                TAB.FURNITURE,
                TAB.PLAN,
                TAB.HOUSE,
                TAB.GARDEN,
                TAB.PET,
                TAB.PET_ITEM,
            };
            // Limits the mini inventory to the tabs listed above.
            iip.Show(tabs);
        }

        private void OnSelectMiniInventoryTab(int evt, object[] arguments)
        {
            // Tab changes made while this panel is hidden are ignored; Show rebuilds for the
            // current tab.
            if (!IsShow())
            {
                return;
            }

            int index = (int)arguments[0];
            UpdateMiniInventory(index);
        }

        private void UpdateMiniInventory(int index)
        {
            // Earlier dummies are removed first, so each rebuild starts from the refreshed slots
            // alone.
            ClearDummySlot();

            MiniInventoryPanel invPanel = GetPanel<MiniInventoryPanel>();
            invPanel.Refresh();

            // The mini inventory has a slot per item of the tab (at least 9), not one per
            // bag slot, so the walk stops after the tab's last item.
            for (int i = 0; i < mInvSize && invPanel.GetInventoryIterator(i) != null; i++)
            {
                InventorySlot slot = invPanel.GetInventorySlot(i);

                // Empty slots are skipped and never get a dummy.
                if (slot.ItemId == 0)
                {
                    continue;
                }

                // Example: a slot showing 7 with 3 carried now shows 4. With 7 carried it reaches
                // 0 and is hidden, and a dummy built from the negated position is added to the
                // panel.
                slot.ItemAmount -= mCarry[index, i];
                slot.Object.SetActive(slot.ItemAmount != 0);
                if (slot.ItemAmount == 0)
                {
                    InventorySlot dummy = new InventorySlot(i * -1);
                    mDummySlotList.Add(dummy);
                    invPanel.AddDummyInventorySlot(dummy);
                }
            }
        }

        private void ClearDummySlot()
        {
            MiniInventoryPanel invPanel = GetPanel<MiniInventoryPanel>();

            mDummySlotList.ForEach(slot =>
            {
                invPanel.RemoveDummyInventorySlot(slot);
            });
            mDummySlotList.Clear();
        }

        public PacketStallSlot[] ItemPacket()
        {
            List<StallAssignItemSlot> list = new List<StallAssignItemSlot>();
            mSlotList.ForEach(slot =>
            {
                // Unfilled slots are left out, so the packet has one entry per filled slot, in
                // list order, and is an empty array when no slot is filled.
                if (slot.ItemId > 0)
                {
                    list.Add(slot);
                }
            });

            PacketStallSlot[] stalls = new PacketStallSlot[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                stalls[i] = new PacketStallSlot();
                stalls[i].Index = list[i].ItemIndex;
                stalls[i].Amount = list[i].ItemAmount;
                stalls[i].Price = list[i].Price;
            }

            return stalls;
        }

        private void OnSelect(int id)
        {
            // Ids at or past the end of the slot list are ignored.
            if (id >= mSlotList.Count)
            {
                return;
            }
            StallAssignItemSlot slot = mSlotList[id];
            // An empty slot passes false, so the detail view is told there is no item.
            GetPanel<DescriptionPanel>().ShowInventoryDetail(slot.ItemId > 0, InventoryType.MAIN, slot.ItemIndex);
        }

        private void OnDeselect(int id)
        {
            GetPanel<DescriptionPanel>().HideDescription();
        }
    }
}
