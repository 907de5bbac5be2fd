/*
 * Lets the player drag house equipment between a three-slot equipment strip and the main inventory
 * shown in the mini inventory panel. Each move changes the local inventory at once through packet
 * events and is also recorded in mMockItems by inventory index. OnSave later invokes the reverse
 * of every recorded change and then dispatches EVENT_SAVE. Init must run before Run, which creates
 * the slots that the drag handlers and Destroy iterate.
 */
using System.Collections.Generic;
using System.Linq;
using BaseUI;
using Game.CasualBundle.DataModel.Building.House;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;
using Game.GameBundle.UI.Inventory;
using UnityEngine;

namespace Game.CasualBundle.UI.House
{
    class HouseEquipmentPanel : BaseUIPanel
    {
        public const int EVENT_SELECT = 10;
        public const int EVENT_DESELECT = 11;
        public const int EVENT_EQUIP_ITEM = 12;
        public const int EVENT_UNEQUIP_ITEM = 13;
        public const int EVENT_CLICK_OK_BUTTON = 14;
        public const int EVENT_CLICK_CANCEL_BUTTON = 15;
        public const int EVENT_SAVE = 16;

        public enum EventType
        {
            CLICK_TO_EQUIP_ITEM = EVENT_EQUIP_ITEM,
            CLICK_TO_UNEQUIP_ITEM = EVENT_UNEQUIP_ITEM,
            CLICK_TO_CLOSE_PANEL = EVENT_SAVE,
        }

        private const int TAB_FLOOR = 0;
        private const int TAB_INSIDE_HOUSE = 1;
        private const int TAB_FULL_HOUSE = 2;
        public PacketController cPacket;
        private MiniInventoryPanel mHouseInvPanel;

        /// <summary>
        /// Binds each equipment data Id to its slot's ItemId in one direction.
        /// </summary>
        private BaseGame.DataBindingBinder mEquipBinder;
        private HouseEquipmentSlot mCurrentEquip;
        private HouseEquipmentSlot[] mSlotList;
        private Libraries.ToggleManager mSlotManager;
        private Libraries.ToggleManager mTabManager;

        [UIPath("EquipList/Container")]
        private Transform mTFSlotList;
        /// <summary>
        /// Holds pending inventory changes keyed by inventory index. ADD marks an item placed
        /// locally and DEL marks one removed, keeping the removed item so it can be restored.
        /// </summary>
        private Dictionary<int, MockItem> mMockItems;

        public override void Init(object[] arguments)
        {
            mSlotList = new HouseEquipmentSlot[HouseEquipment.EquipMask.Length];

            mSlotManager = new Libraries.ToggleManager(true);
            mSlotManager.OnSelect += OnSelect;
            mSlotManager.OnDeselect += OnDeselect;
            mEquipBinder = new BaseGame.DataBindingBinder();
            mMockItems = new Dictionary<int, MockItem>();

            mScene.AddListener(MapScene.EVENT_CHANGE_MAP_END, OnChangeMapEnd);
            GetPanel<MiniInventoryPanel>().AddListener(EVENT_SAVE, OnDragOut);
            // HousePanel dispatches its close button under the value 12, which equals
            // EVENT_EQUIP_ITEM here. Closing the house panel therefore runs OnSave.
            GetPanel<HousePanel>().AddListener(EVENT_EQUIP_ITEM, OnSave);
            mHouseInvPanel = GetPanel<MiniInventoryPanel>();
        }

        private void OnSave(int evt, object[] arguments)
        {
            // Each recorded change is undone: an ADD is deleted from its index, and a DEL is
            // re-added with its stored item.
            foreach (var item in mMockItems)
            {
                switch (item.Value.Action)
                {
                    case Action.ADD:
                        cPacket.GetPacketEvent().InventoryDeleteItem.Invoke(InventoryType.MAIN, item.Key);
                        break;
                    case Action.DEL:
                        cPacket.GetPacketEvent().InventoryAddItem.Invoke(InventoryType.MAIN, item.Key, item.Value.Item);
                        break;
                }
            }
            mMockItems.Clear();
            Dispatch(EVENT_SAVE);
        }

        public override void Run()
        {
            // The equipment data here is freshly constructed rather than read from a model.
            ItemEquip[] items = new ItemEquip[3] { new ItemEquip(), new ItemEquip(), new ItemEquip() };

            // slot and data are declared inside the loop, so each binder lambda captures its own
            // pair instead of the last one.
            for (int i = 0, length = 3; i < length; i++)
            {
                var slot = new HouseEquipmentSlot((HouseEquipmentType)i);
                var data = items[i];
                mEquipBinder.Add(() => data.Id, () => slot.ItemId, BaseGame.DataBindingFlag.ONE);
                // The loop index is also the HouseEquipmentType, so slot i lands at mSlotList[i].
                AddEquipmentSlot(slot, i);
            }
        }

        public override void Destroy()
        {
            mSlotManager.Clear(false);
            mEquipBinder.Clear();
            mMockItems.Clear();
            foreach (var slot in mSlotList)
            {
                slot.Destroy();
            }
            mScene.RemoveListener(MapScene.EVENT_CHANGE_MAP_END, OnChangeMapEnd);
            GetPanel<MiniInventoryPanel>().RemoveListener(EVENT_SAVE, OnDragOut);
            base.Destroy();
        }

        public bool IsItemExist()
        {

            // Returns true as soon as any slot holds a non-zero item id. Zero means empty.
            foreach (var equipment in mSlotList)
            {
                if (equipment.ItemId != 0)
                {
                    return true;
                }
            }
            return false;
        }

        public void AddEquipmentSlot(HouseEquipmentSlot slot, int i)
        {
            slot.Object.transform.SetParent(mTFSlotList);
            slot.Object.transform.localPosition = Vector3.zero;
            // drag
            slot.AddListener(EVENT_DESELECT, OnDropIn);
            // The toggle id is the equipment type, matching the array index, so OnSelect and
            // OnDeselect can index mSlotList by it.
            mSlotManager.Add((int)slot.Type, slot.Button);
            mSlotList[(int)slot.Type] = slot;
        }

        public HouseEquipmentSlot GetEquipmentSlot(GameObject obj)
        {
            return mSlotList.FirstOrDefault(i => i.Object == obj);
        }

        public HouseEquipmentSlot[] GetHouseEquipmentSlot { get { return mSlotList; } }
        private void OnChangeMapEnd(int evt, object[] arguments)
        {
            foreach (var slot in mSlotList)
            {
                slot.ReloadIcon();
            }
        }

        private void OnSelect(int id)
        {
            var slot = mSlotList[id];
            Dispatch(EVENT_SELECT, slot);
            if (slot.ItemId == 0)
            {
                mCurrentEquip = slot;
            }
            else
            {
                mCurrentEquip = slot;
            }
        }

        private void OnDeselect(int id)
        {
            mCurrentEquip = null;
            Dispatch(EVENT_DESELECT, mSlotList[id]);
        }

        private void OnDropIn(int evt, object[] arguments)
        {
            var slot = (HouseEquipmentSlot)arguments[0];
            // arguments[1] is the dragged object, which must belong to a mini inventory slot.
            // Drags from anywhere else are ignored.
            var slot2 = mHouseInvPanel.GetInventorySlot((GameObject)arguments[1]);

            if (slot2 == null)
            {
                return;
            }
            var index = mHouseInvPanel.GetIndex(slot2);
            if (index == -1)
            {
                return;
            }

            var m = GetScene<MapScene>().GetInventoryManager();
            var item = m.GetItem(InventoryType.MAIN, index);

            var itemId = slot2.ItemId;
            // The item's SubType decides the target slot, not the slot it was dropped on. For
            // example, an item with SubType 2 always goes to mSlotList[2].
            var itemType = (HouseEquipmentType)item.SubType;

            // If the target slot is occupied, its item is returned to the inventory first. The
            // free-slot search happens while the dragged item still occupies its own index, so the
            // returned item goes elsewhere.
            if (mSlotList[item.SubType].ItemId > 0)
            {
                AddItemIntoInventory((HouseEquipmentType)item.SubType, mSlotList[item.SubType].ItemId);
            }
            // The inventory item is read inside DeleteMockItem before removal, so a DEL record
            // keeps the item for restoring.
            DeleteMockItem(index);

            mSlotList[item.SubType].ItemId = itemId;
            Dispatch(EVENT_EQUIP_ITEM, itemId, itemType);
        }

        private void OnDragOut(int evt, object[] arguments)
        {
            // The listener stays attached while the panel is hidden, so drags are ignored unless
            // it is shown.
            if (!IsShow()) { return; }
            GameObject obj = (GameObject)arguments[1];
            var slot = GetSlot(obj);
            // Only objects that belong to one of this panel's equipment slots are handled.
            if (slot == null)
            {
                return;
            }
            // มีข้าวของอยู่
            if (slot.ItemId == 0)
            {
                return;
            }

            // The item goes back first, then the slot is cleared. Its id would be lost if the
            // order were reversed.
            AddItemIntoInventory(slot.Type, slot.ItemId);

            // Unequip
            slot.ItemId = 0;
            Dispatch(EVENT_UNEQUIP_ITEM, slot.Type);
        }

        private void AddItemIntoInventory(HouseEquipmentType type, int itemId)
        {
            // ใส่
            var item = new ItemInventory();
            item.Id = itemId;
            item.Type = ItemType.HOUSE;
            item.SubType = (int)type;
            // Equipment is always returned as a single HOUSE item whose SubType is the slot type.
            item.Amount = 1;

            // เพิ่มเข้า mock ของ inventory ใหม่
            var m = GetScene<MapScene>().GetInventoryManager();
            // The first inventory position holding no item is used as the target index.
            var j = m.FindIncludeFreeSlot(itemInSlot => itemInSlot == null);

            // เพิ่มข้าวของเข้า mock inventory
            AddMockItem(j.Index, item);
        }

        public HouseEquipmentSlot GetSlot(GameObject obj)
        {
            return mSlotList.FirstOrDefault(i => i.Object == obj);
        }

        public void AddMockItem(int index, ItemInventory item)
        {
            // A record already at this index is an opposite DEL, so the two cancel out. For
            // example, dragging an item out of index 5 and later returning an item into 5 leaves
            // no pending change.
            if (mMockItems.ContainsKey(index))
            {
                mMockItems.Remove(index);
            }
            else
            {
                mMockItems.Add(index, new MockItem(Action.ADD, item));
            }

            cPacket.GetPacketEvent().InventoryAddItem.Invoke(InventoryType.MAIN, index, item);
        }

        private void DeleteMockItem(int index)
        {
            var m = GetScene<MapScene>().GetInventoryManager();
            var item = m.GetItem(InventoryType.MAIN, index);
            // As in AddMockItem, a pending ADD at this index is cancelled by the delete rather
            // than turned into a DEL.
            if (mMockItems.ContainsKey(index))
            {
                mMockItems.Remove(index);
            }
            else
            {
                mMockItems.Add(index, new MockItem(Action.DEL, item));
            }

            cPacket.GetPacketEvent().InventoryDeleteItem.Invoke(InventoryType.MAIN, index);
        }
    }

    /// <summary>
    /// One pending inventory change: the action taken locally and, for DEL, the item to restore.
    /// </summary>
    public class MockItem
    {
        public Action Action;
        public ItemInventory Item;

        public MockItem(Action action, ItemInventory item)
        {
            Action = action;
            Item = item;
        }
    }
}
