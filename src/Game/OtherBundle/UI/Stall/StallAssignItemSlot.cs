/*
 * One row of the stall's item list, showing an assigned item's icon, amount and price. It reports
 * clicks and drops to its owner through events that carry the slot itself. The listener reads
 * Item, ItemIndex, ItemAmount, Price and MiniInvSlotIndex back from the slot, and calls SetItem to
 * fill it or ResetItem to empty it. SetItem hides the assign button and ResetItem shows it again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using Game.GameBundle.DataModel;
using Service;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.UI.Inventory;
using Components;
using UnityEngine.EventSystems;

namespace Game.OtherBundle.UI.Stall
{
    public class StallAssignItemSlot : BaseUI.BaseUI
    {
        /// <summary>
        /// Each event's arguments contain this slot; EVENT_DROP_ITEM puts the dragged GameObject
        /// first and the slot second.
        /// </summary>
        public const int EVENT_ASSIGN_ITEM = 10;
        public const int EVENT_DROP_ITEM = 11;
        public const int EVENT_DELETE_ITEM = 12;

        [UIPath("ItemArea")]
        private Toggle mToggle;
        [UIPath("ItemArea/Item/Icon")]
        private Image mIcon;
        [UIPath("ItemArea/Item/Amount")]
        private Image mAmountBG;
        [UIPath("ItemArea/Item/Amount/Text")]
        private Text mAmountText;
        [UIPath("ItemArea/PriceText")]
        private Text mPriceText;
        [UIPath("AssignButton")]
        private Button mAssignButton;
        [UIPath("DeleteButton")]
        private Button mDeleteButton;

        private ItemInventory mItem;
        /// <summary>
        /// Position of this slot in its list, fixed at construction.
        /// </summary>
        private int mIndex;
        private int mItemId;
        private int mItemIndex;
        private int mPrice;
        private int mMiniInvSlotIndex;

        public StallAssignItemSlot(int index)
        {
            mIndex = index;

            // reset icon
            mIcon.enabled = false;
            // The badge and amount stay hidden until ItemId turns nonzero.
            mAmountBG.enabled = false;
            mAmountText.enabled = false;

            // add drop
            DropComponent drop = mObject.AddComponent<DropComponent>();
            drop.OnDropLisenter += (component, evt) =>
            {
                OnDropItem(evt.pointerDrag);
            };

            // assign clicked
            mAssignButton.onClick.AddListener(OnAssign);
            // delete clicked
            mDeleteButton.onClick.AddListener(OnDelete);
        }

        private void OnAssign()
        {
            object[] arguments = new object[] { this };
            Dispatch(EVENT_ASSIGN_ITEM, arguments);
        }

        private void OnDelete()
        {
            // Delete is only reported for a slot that holds an item.
            if (ItemId > 0)
            {
                object[] arguments = new object[] { this };
                Dispatch(EVENT_DELETE_ITEM, arguments);
            }
        }

        /// <summary>
        /// ItemId 0 hides the icon and badge only if an item was shown; the amount text becomes "0"
        /// and the price label "0".
        /// </summary>
        public void ResetItem()
        {
            ItemId = 0;
            ItemIndex = 0;
            ItemAmount = 0;
            Price = 0;
            mAssignButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// The slot does not check what was dropped; the listener decides.
        /// </summary>
        private void OnDropItem(GameObject dropItem)
        {
            object[] arguments = new object[] { dropItem, this };
            Dispatch(EVENT_DROP_ITEM, arguments);
        }

        public void SetItem(ItemInventory item, int itemIndex, int amount, int sellPrice, int miniSlotIndex)
        {
            mItem = item;
            // A different id starts an async icon load; the same id keeps the current icon.
            ItemId = item.Id;
            ItemIndex = itemIndex;
            ItemAmount = amount;
            Price = sellPrice;
            mMiniInvSlotIndex = miniSlotIndex;

            mAssignButton.gameObject.SetActive(false);
        }

        public Toggle ToggleButton
        {
            get { return mToggle; }
        }

        public ItemInventory Item
        {
            get { return mItem; }
        }

        public int Index
        {
            get { return mIndex; }
        }

        public int ItemId
        {
            get { return mItemId; }
            set
            {
                if (mItemId != 0 && value == 0)
                {
                    mItemId = 0;
                    mIcon.enabled = false;
                    mAmountBG.enabled = false;
                    mAmountText.enabled = false;
                }
                else if (mItemId != value)
                {
                    mItemId = value;
                    mIcon.enabled = true;
                    mAmountBG.enabled = true;
                    mAmountText.enabled = true;
                    ReloadIcon();
                }
            }
        }

        public int ItemIndex
        {
            get { return mItemIndex; }
            set { mItemIndex = value; }
        }

        /// <summary>
        /// Stored only as label text, so a read parses mAmountText.
        /// </summary>
        public int ItemAmount
        {
            get { return int.Parse(mAmountText.text); }
            set
            {
                mAmountText.text = value.ToString();
            }
        }

        public int Price
        {
            get { return mPrice; }
            set
            {
                mPrice = value;
                // N0 adds group separators and no decimals, so 12500 shows as 12,500 in a culture
                // that groups with commas.
                mPriceText.text = value.ToString("N0");
            }
        }

        public int MiniInvSlotIndex
        {
            get { return mMiniInvSlotIndex; }
        }

        private void ReloadIcon()
        {
            if (mItemId != 0)
            {
                mIcon.enabled = false;
                ItemResource.Instance.LoadItemAsync(mItemId, (item) =>
                {
                    // Ignores a load that finishes after ItemId has moved on to another item.
                    if (mItemId == item.Id)
                    {
                        mIcon.sprite = item.Icon;
                        mIcon.enabled = true;
                    }
                });
            }
        }
    }
}
