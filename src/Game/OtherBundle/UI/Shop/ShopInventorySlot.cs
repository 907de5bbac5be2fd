using BaseGame;
using BaseUI;

using UnityEngine;
using UnityEngine.UI;

using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.Controller;

using Game.OtherBundle.DataModel;

using Service;

namespace Game.OtherBundle.UI.Shop
{
    /// <summary>
    /// Shop plyaer's inventory item.
    /// </summary>
    class ShopInventorySlot : BaseUI.BaseUI
    {
        [UIPath("Icon")]
        private Image mItemIcon;

        [UIPath("AmountBG")]
        private Image mAmountBG;

        [UIPath("Amount")]
        private Text mItemAmount;

        [UIPath("")]
        private Toggle mToggle;

        // Inventory slot index.
        private int mSlotIndex;

        // Item ID
        private int mItemId;

        // Shop item index.
        private int mItemIndex;

        // Item is stackable or not.
        private bool mIsStackable;

        // If item is ShopItem then show it's gold price.
        private int mGold;

        // If item is ShopItem then show it's crsytal price.
        private int mCrystal;

        private DataBindingBinder mDataBindingBinder;

        /// <summary>
        /// Fields bound through UIPath are read in this constructor, so binding must already be
        /// done before it runs.
        /// </summary>
        public ShopInventorySlot(int index)
        {
            mSlotIndex = index;
            mItemIcon.enabled = false;
            mAmountBG.enabled = false;
            mItemAmount.text = string.Empty;
            mDataBindingBinder = new DataBindingBinder();
        }

        public override void Destroy()
        {
            // -Remove binder-
            ResetItem();

            base.Destroy();
        }

        #region Toggle

        public Toggle GetToggle()
        {
            return mToggle;
        }

        #endregion

        #region Item setter
        public void ResetItem()
        {
            // -Remove data binder-
            mDataBindingBinder.Clear();

            // Clearing ItemId first hides the icon, amount background and amount text while the
            // old ID is still non-zero. The later zero writes then reset the stored values only.
            ItemId = 0;
            ItemIndex = 0;
            // This writes "0" into the amount text, so the ItemAmount getter can still parse it
            // after a reset.
            ItemAmount = 0;
            GoldPrice = 0;
            CrystalPrice = 0;
            IsStackable = false;
        }

        /// <summary>
        /// Set item slot for inventory item slot.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="itemIndex"></param>
        public void SetItem(ItemInventory item, int itemIndex)
        {
            ItemId = item.Id;
            ItemAmount = item.Amount;
            ItemIndex = itemIndex;

            // Use item binder.
            mDataBindingBinder.Add(() => item.Amount, () => this.ItemAmount, DataBindingFlag.ONE);
        }

        /// <summary>
        /// Set item slot for shop item slot.
        /// </summary>
        /// <param name="shopItem"></param>
        /// <param name="index"></param>
        public void SetShopItem(ShopItem shopItem, int index)
        {
            // Item infomation
            ItemId = shopItem.ItemId;
            GoldPrice = shopItem.Gold;
            CrystalPrice = shopItem.Crystal;
            IsStackable = shopItem.IsStackable;
            ItemIndex = index;

            // Shop items show prices rather than counts. The ItemId setter re-enables the amount
            // widgets for a new ID, so they are hidden again here.
            NotShowAmount();
        }

        #endregion

        #region Item attribute.
        // Inventory or shop item index.
        public int SlotIndex
        {
            get { return mSlotIndex; }
        }

        /// <summary>
        /// Item ID.
        /// </summary>
        public int ItemId
        {
            get
            {
                return mItemId;
            }
            set
            {
                // Zero means an empty slot. The empty branch runs only when the slot held an item;
                // setting zero on an empty slot changes nothing.
                if (mItemId != 0 && value == 0)
                {
                    mItemId = 0;
                    mItemIcon.enabled = false;
                    mAmountBG.enabled = false;
                    mItemAmount.enabled = false;
                }
                else if (mItemId != value)
                {
                    mItemId = value;
                    mAmountBG.enabled = true;
                    mItemAmount.enabled = true;

                    ReloadIcon();
                }
            }
        }

        /// <summary>
        /// Item inventory index. 
        /// Only inventory item.
        /// </summary>
        public int ItemIndex
        {
            get
            {
                return mItemIndex;
            }
            set
            {
                mItemIndex = value;
            }
        }

        /// <summary>
        /// Item price with gold.
        /// Only shop item.
        /// </summary>
        public int GoldPrice
        {
            get
            {
                return mGold;
            }
            set
            {
                mGold = value;
            }
        }

        /// <summary>
        /// Item price with crystal.
        /// Only shop item.
        /// </summary>
        public int CrystalPrice
        {
            get
            {
                return mCrystal;
            }
            set
            {
                mCrystal = value;
            }
        }

        /// <summary>
        /// Item is stackable or not.
        /// </summary>
        public bool IsStackable
        {
            get
            {
                return mIsStackable;
            }
            set
            {
                mIsStackable = value;
            }
        }

        public int ItemAmount
        {
            get
            {
                // The displayed text is the only store for the amount. Empty text, as on a fresh
                // slot, reads as zero; any other text must hold an integer, or int.Parse throws.
                if (string.IsNullOrEmpty(mItemAmount.text))
                {
                    return 0;
                }
                return int.Parse(mItemAmount.text);
            }
            set
            {
                mItemAmount.text = value.ToString();
            }
        }
        #endregion

        public void NotShowAmount()
        {
            mAmountBG.enabled = false;
            mItemAmount.enabled = false;
        }

        public void ReloadIcon()
        {
            if (mItemId != 0)
            {
                // The old icon is hidden while the new one loads, so the previous item's sprite
                // never shows under the new ID.
                mItemIcon.enabled = false;

                // Load item icon.
                ItemResource.Instance.LoadItemAsync(mItemId, item =>
                {
                    // Slot still shows this item.
                    if (mItemId == item.Id)
                    {
                        mItemIcon.sprite = item.Icon;
                        mItemIcon.enabled = true;
                    }
                });
            }
        }
    }
}
