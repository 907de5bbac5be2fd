/*
 * Holds the player's items in one slot array per InventoryType, plus a per-id total for usable
 * items with a cooldown timer bound to their items. The arrays start empty, so SetSize must run
 * before AddItem or GetItem can use an index. AddItem and RemoveItem keep the usable totals and
 * bindings in step with the slots. The Find methods scan the arrays and return InventoryIterator
 * records of inventory, slot and item. Destroy clears every binding and stops every cooldown
 * timer.
 */
using System;
using System.Collections.Generic;

using BaseGame;

using Game.CasualBundle.DataModel.Building.House;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.Player;

namespace Game.GameBundle.DataModel
{
    public class InventoryManager
    {
        private DataBindingBinder mDataBindingBinder;

        /// <summary>
        /// Indexed first by InventoryType cast to int, then by slot; empty slots hold null.
        /// </summary>
        private ItemInventory[][] mItems;

        /// <summary>
        /// Keyed by item id. Value is the summed Amount of usable items with that id across all
        /// slots: slots holding 3 and 2 of id 5 give 5.
        /// </summary>
        private Dictionary<int, ItemUsable> mItemUsableList;

        public InventoryManager()
        {
            mDataBindingBinder = new DataBindingBinder();

            mItemUsableList = new Dictionary<int, ItemUsable>();
            mItems = new ItemInventory[(int)InventoryType.MAX][];

            for (int i = 0, e = (int)InventoryType.MAX; i < e; i++)
            {
                mItems[i] = new ItemInventory[0];
            }
        }

        #region Method

        public void Destroy()
        {
            mDataBindingBinder.Clear();

            foreach (KeyValuePair<int, ItemUsable> entry in mItemUsableList)
            {
                entry.Value.CooldownTimer.Stop();
            }
        }

        /// <summary>
        /// Writes the slot directly, so an item already there is replaced without its amount being
        /// subtracted; call RemoveItem first to keep totals right. For a usable item, an existing
        /// total grows by Amount, otherwise a new entry starts at Amount. The entry's cooldown time
        /// and rate are then linked to this item.
        /// </summary>
        public void AddItem(InventoryType type, int index, ItemInventory item)
        {
            mItems[(int)type][index] = item;
            if (item.Type == ItemType.USABLE)
            {
                ItemUsable useable;
                if (mItemUsableList.TryGetValue(item.Id, out useable))
                {
                    useable.Value += item.Amount;
                }
                else
                {
                    useable = new ItemUsable();
                    useable.Id = item.Id;
                    useable.Value = item.Amount;
                    mItemUsableList.Add(item.Id, useable);
                }

                mDataBindingBinder.Add(() => useable.CooldownTimer.CooldownTime, () => item.Cooldown, DataBindingFlag.LINK_BINDER);
                mDataBindingBinder.Add(() => useable.CooldownTimer.CooldownRate, () => item.CooldownRate, DataBindingFlag.LINK_BINDER);
            }
        }

        /// <summary>
        /// An empty slot is a no-op. A usable item's Amount is subtracted from its total, which
        /// stays in the dictionary even at 0, and its cooldown bindings are removed before the slot
        /// is cleared.
        /// </summary>
        public void RemoveItem(InventoryType type, int index)
        {
            ItemInventory item = mItems[(int)type][index];
            if (item == null)
            {
                return;
            }

            if (item.Type == ItemType.USABLE)
            {
                mItemUsableList[item.Id].Value -= item.Amount;

                mDataBindingBinder.Remove(() => item.Cooldown);
                mDataBindingBinder.Remove(() => item.CooldownRate);
            }
            mItems[(int)type][index] = null;
        }

        public int GetSize(InventoryType type)
        {
            return mItems[(int)type].Length;
        }

        /// <summary>
        /// Array.Resize keeps existing items up to the new count and pads with nulls when growing.
        /// When shrinking it drops items past the new count without touching usable totals or
        /// bindings.
        /// </summary>
        public void SetSize(InventoryType type, int count)
        {
            Array.Resize<ItemInventory>(ref mItems[(int)type], count);
        }

        public ItemInventory GetItem(InventoryType type, int index)
        {
            return mItems[(int)type][index];
        }

        /// <summary>
        /// Returns null when the id already has an entry; otherwise it adds and returns a new entry
        /// with Value 0.
        /// </summary>
        public ItemUsable AddEmptyUseable(int id)
        {
            if (mItemUsableList.ContainsKey(id))
            {
                return null;
            }

            ItemUsable useable = new ItemUsable();
            useable.Id = id;
            useable.Value = 0;
            mItemUsableList.Add(id, useable);
            return useable;
        }

        /// <summary>
        /// Throws KeyNotFoundException for an id with no entry.
        /// </summary>
        public ItemUsable GetItemUseable(int id)
        {
            return mItemUsableList[id];
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made through it affect this manager.
        /// </summary>
        public Dictionary<int, ItemUsable> GetItemUsables()
        {
            return mItemUsableList;
        }

        /// <summary>
        /// Checks inventories in InventoryType order and slots in ascending order, skipping nulls,
        /// and returns the first match or null.
        /// </summary>
        public InventoryIterator Find(Predicate<ItemInventory> predicate)
        {
            for (int i = 0, e = (int)InventoryType.MAX; i < e; i++)
            {
                ItemInventory[] items = mItems[i];

                for (int j = 0; j < items.Length; j++)
                {
                    ItemInventory item = items[j];
                    if (item == null)
                    {
                        continue;
                    }

                    if (predicate(item))
                    {
                        return new InventoryIterator
                        {
                            Inventory = (InventoryType)i,
                            Index = j,
                            Item = item,
                        };
                    }
                }
            }

            return null;
        }

        public InventoryIterator Find(InventoryType type, Predicate<ItemInventory> predicate)
        {
            ItemInventory[] items = mItems[(int)type];
            for (int i = 0; i < items.Length; i++)
            {
                ItemInventory item = items[i];
                if (item == null)
                {
                    continue;
                }

                if (predicate(item))
                {
                    return new InventoryIterator
                    {
                        Inventory = type,
                        Index = i,
                        Item = item,
                    };
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same scan order as Find but collects every match. Returns an empty array, never
        /// null, when nothing matches.
        /// </summary>
        public InventoryIterator[] FindAll(Predicate<ItemInventory> predicate)
        {
            List<InventoryIterator> iterList = new List<InventoryIterator>();

            for (int i = 0, e = (int)InventoryType.MAX; i < e; i++)
            {
                ItemInventory[] items = mItems[i];

                for (int j = 0; j < items.Length; j++)
                {
                    ItemInventory item = items[j];
                    if (item == null)
                    {
                        continue;
                    }

                    if (predicate(item))
                    {
                        InventoryIterator iter = new InventoryIterator();
                        iter.Inventory = (InventoryType)i;
                        iter.Index = j;
                        iter.Item = item;
                        iterList.Add(iter);
                    }
                }
            }

            return iterList.ToArray();
        }

        public InventoryIterator[] FindAll(InventoryType type, Predicate<ItemInventory> predicate)
        {
            List<InventoryIterator> iterList = new List<InventoryIterator>();

            ItemInventory[] items = mItems[(int)type];
            for (int i = 0; i < items.Length; i++)
            {
                ItemInventory item = items[i];
                if (item == null)
                {
                    continue;
                }

                if (predicate(item))
                {
                    InventoryIterator iter = new InventoryIterator();
                    iter.Inventory = type;
                    iter.Index = i;
                    iter.Item = item;
                    iterList.Add(iter);
                }
            }

            return iterList.ToArray();
        }

        /// <summary>
        /// Lists every occupied slot of one inventory, with no filter.
        /// </summary>
        public InventoryIterator[] FindAll(InventoryType type)
        {
            List<InventoryIterator> iterList = new List<InventoryIterator>();

            ItemInventory[] items = mItems[(int)type];
            for (int i = 0; i < items.Length; i++)
            {
                ItemInventory item = items[i];
                if (item == null)
                {
                    continue;
                }

                InventoryIterator iter = new InventoryIterator();
                iter.Inventory = type;
                iter.Index = i;
                iter.Item = item;
                iterList.Add(iter);
            }

            return iterList.ToArray();
        }

        /// <summary>
        /// Tests the mask for the equipment type bitwise against each item's EquipMask: mask 4
        /// matches an item mask of 6 but not 3. Returns the first hit in InventoryType order, or
        /// null.
        /// </summary>
        public InventoryIterator FindEquip(PlayerEquipmentType equip)
        {
            var mask = (int)PlayerEquipment.EquipMask[(int)equip];
            for (int i = 0, e = (int)InventoryType.MAX; i < e; i++)
            {
                var iter = Find((InventoryType)i, (item) => (item.EquipMask & mask) != 0);
                if (iter != null)
                {
                    return iter;
                }
            }

            return null;
        }

        public InventoryIterator FindEquip(InventoryType type, PlayerEquipmentType equip)
        {
            var mask = (int)PlayerEquipment.EquipMask[(int)equip];
            return Find(type, (item) => (item.EquipMask & mask) != 0);
        }

        public InventoryIterator[] FindEquipAll(PlayerEquipmentType equip)
        {
            var mask = (int)PlayerEquipment.EquipMask[(int)equip];

            List<InventoryIterator> equipList = new List<InventoryIterator>();
            for (int i = 0, e = (int)InventoryType.MAX; i < e; i++)
            {
                var iterList = FindAll((InventoryType)i, (item) => (((int)item.EquipMask & mask) != 0));
                if (iterList.Length > 0)
                {
                    equipList.AddRange(iterList);
                }
            }

            return equipList.ToArray();
        }

        public InventoryIterator[] FindEquipAll(InventoryType type, PlayerEquipmentType equip)
        {
            var mask = (int)PlayerEquipment.EquipMask[(int)equip];

            return FindAll(type, (item) => (((int)item.EquipMask & mask) != 0));
        }

        /// <summary>
        /// Unlike the equipment searches, this compares the looked-up mask for equality with
        /// SubType rather than bitwise, and only HOUSE items qualify.
        /// </summary>
        public InventoryIterator[] FindHouseEquipAll(HouseEquipmentType equip)
        {
            var mask = (int)HouseEquipment.EquipMask[(int)equip];

            List<InventoryIterator> equipList = new List<InventoryIterator>();
            for (int i = 0, e = (int)InventoryType.MAX; i < e; i++)
            {
                var iterList = FindAll((InventoryType)i, (item) => (((int)item.Type == (int)ItemType.HOUSE) && ((int)item.SubType == mask)));
                if (iterList.Length > 0)
                {
                    equipList.AddRange(iterList);
                }
            }

            return equipList.ToArray();
        }

        /// <summary>
        /// Searches only the MAIN inventory. Unlike Find, it passes empty slots to the predicate as
        /// null, so the predicate must accept null; item =&gt; item == null finds the first free
        /// slot.
        /// </summary>
        public InventoryIterator FindIncludeFreeSlot(Predicate<ItemInventory> predicate)
        {
            ItemInventory[] items = mItems[(int)InventoryType.MAIN];
            for (int j = 0; j < items.Length; j++)
            {
                ItemInventory item = items[j];
                if (predicate(item))
                {
                    return new InventoryIterator
                    {
                        Inventory = InventoryType.MAIN,
                        Index = j,
                        Item = item,
                    };
                }
            }

            return null;
        }

        #endregion
    }

    /// <summary>
    /// Snapshot of where an item was found; it is not updated if the inventory changes later.
    /// </summary>
    public class InventoryIterator
    {
        public InventoryType Inventory;
        public int Index;
        public ItemInventory Item;
    }
}
