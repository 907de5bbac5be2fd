/*
 * Lets the player pick one item for a stall by dragging it in from the mini inventory, then set a
 * quantity and a unit price before confirming. A drop fills the item fields and sets mIsReady.
 * That flag gates the plus/minus buttons and the OK button, and Show clears it again. The quantity
 * lives in mAmountText and is mirrored on the icon badge; holding plus or minus for over a second
 * jumps it to the maximum or to 1 through a per-frame update. OK dispatches EVENT_ASSIGN_COMPLETE
 * with the item, indexes, amount and price, then returns to StallAssignItemListPanel.
 */
using System;
using UnityEngine;
using BaseGame;
using BaseUI;
using Service;
using Game.GameBundle.UI;
using Game.GameBundle.UI.Inventory;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Item;
using Components;
using UnityEngine.EventSystems;

namespace Game.OtherBundle.UI.Stall
{
    public class StallAssignItemPanel : BaseUIPanel
    {
        /// <summary>
        /// Dispatched by OnAssignItem with arguments { item, item index, amount, price, mini slot
        /// index }, the same order in which StallAssignItemSlot.SetItem takes its parameters.
        /// </summary>
        public const int EVENT_ASSIGN_COMPLETE = 10;

        [UIPath("ItemDetail")]
        private UnityEngine.UI.Toggle mDetailToggle;
        [UIPath("ItemDetail/ItemImage/Icon")]
        private UnityEngine.UI.Image mItemIcon;
        [UIPath("ItemDetail/ItemImage/Amount")]
        private UnityEngine.UI.Image mAmountBG;
        [UIPath("ItemDetail/ItemImage/Amount/Text")]
        private UnityEngine.UI.Text mItemAmountText;
        [UIPath("ItemDetail/ItemNameText")]
        private UnityEngine.UI.Text mItemNameText;
        [UIPath("Amount/Amount/Text")]
        private UnityEngine.UI.Text mAmountText;
        [UIPath("Amount/MinusButton")]
        private UnityEngine.UI.Button mMinusButton;
        [UIPath("Amount/PlusButton")]
        private UnityEngine.UI.Button mPlusButton;
        [UIPath("Price/PriceInputField")]
        private UnityEngine.UI.InputField mPriceInputField;
        [UIPath("CancelButton")]
        private UnityEngine.UI.Button mCancelButton;
        [UIPath("OkButton")]
        private UnityEngine.UI.Button mOkButton;

        /// <summary>
        /// Set only by a successful OnDropItem and cleared by Show; while false, the amount buttons
        /// and OK ignore input.
        /// </summary>
        private bool mIsReady;
        /// <summary>
        /// Hold state shared by both amount buttons: mRun is true while OnUpdate is registered, and
        /// the direction flag records which button started the hold.
        /// </summary>
        private bool mIsPlus, mIsMinus, mRun;
        /// <summary>
        /// Seconds the current button has been held, reset on each pointer-down that starts a hold.
        /// </summary>
        private float mTickCount;
        private ItemInventory mItem;
        private int mItemId;
        /// <summary>
        /// Stack size of the dropped slot and the upper bound for Amount; zero until the first
        /// drop.
        /// </summary>
        private int mMaxAmount;
        /// <summary>
        /// Index returned by MiniInventoryPanel.GetIndex, used for the detail view and sent on
        /// assign; mMiniSlotIndex is the slot's own Index.
        /// </summary>
        private int mItemIndex;
        private int mPrice;
        private int mMiniSlotIndex;

        public override void Init(object[] arguments)
        {
            // The item area starts empty until something is dropped.
            mItemIcon.enabled = false;
            mAmountBG.gameObject.SetActive(false);
            mItemAmountText.text = string.Empty;

            // add drop
            DropComponent drop = mObject.AddComponent<DropComponent>();
            // The dragged object is resolved to a mini inventory slot in OnDropItem; drops that
            // map to no slot are ignored there.
            drop.OnDropLisenter += (component, evt) =>
            {
                OnDropItem(evt.pointerDrag);
            };

            // detail
            mDetailToggle.onValueChanged.AddListener(OnDetailToggle);

            // plus event
            TouchEventComponent plusTouch = mPlusButton.gameObject.AddComponent<TouchEventComponent>();
            // Pointer-down steps the amount once right away, then starts timing the hold; if a
            // hold is already running it only steps.
            plusTouch.OnPointerDownLisenter += (down, evt) =>
            {
                if (!mIsReady) return;

                OnPlusButton();
                if (!mRun)
                {
                    mRun = true;
                    mIsPlus = true;
                    mTickCount = 0.0f;
                    AddOnUpdate(OnUpdate);
                }
            };
            // Releasing before one second unregisters the timer, so no jump happens.
            plusTouch.OnPointerUpLisenter += (up, evt) =>
            {
                if (!mIsReady) return;
                if (mRun)
                {
                    mRun = false;
                    mIsPlus = false;
                    RemoveOnUpdate(OnUpdate);
                }
            };

            // minus event
            TouchEventComponent minusTouch = mMinusButton.gameObject.AddComponent<TouchEventComponent>();
            minusTouch.OnPointerDownLisenter += (down, evt) =>
            {
                if (!mIsReady) return;

                OnMinusButton();
                if (!mRun)
                {
                    mRun = true;
                    mIsMinus = true;
                    mTickCount = 0.0f;
                    AddOnUpdate(OnUpdate);
                }
            };
            minusTouch.OnPointerUpLisenter += (up, evt) =>
            {
                if (!mIsReady) return;
                if (mRun)
                {
                    mRun = false;
                    mIsMinus = false;
                    RemoveOnUpdate(OnUpdate);
                }
            };

            // menu listener
            GetPanel<StallCreateMenuPanel>().AddListener(StallCreateMenuPanel.EVENT_CANCEL_CREATE_STALL, OnCancelCreateStall);

            // Price is parsed and reformatted only when editing ends, not on every keystroke.
            mPriceInputField.onEndEdit.AddListener(OnPriceInput);
            // complete button
            mOkButton.onClick.AddListener(OnAssignItem);
            // reset button
            mCancelButton.onClick.AddListener(OnCancel);
        }

        public override void Show()
        {
            // ItemId 0 hides the icon and badge while Amount and mPrice go back to 1; mItem and
            // the indexes keep their old values, but mIsReady stops them from being used.
            ItemId = 0;
            Amount = 1;
            mPrice = 1;
            mItemNameText.text = string.Empty;
            mItemAmountText.text = "1";
            mPriceInputField.text = string.Empty;
            mIsReady = false;
            base.Show();
        }

        private void OnPlusButton()
        {
            ChangeAmount(1);
        }

        private void OnMinusButton()
        {
            ChangeAmount(-1);
        }

        /// <summary>
        /// Applies value only if the result stays within 1..mMaxAmount. With maximum, +1 becomes a
        /// jump to mMaxAmount and -1 a jump to 1. For example, with Amount 3 and max 10, +1 gives
        /// 4, and +1 with maximum gives 3 + 7 = 10. At the bound nothing changes, even with
        /// maximum.
        /// </summary>
        private void ChangeAmount(int value, bool maximum = false)
        {
            if (Amount + value > 0 && Amount + value <= mMaxAmount)
            {
                if (value == 1 && maximum)
                {
                    value = mMaxAmount - Amount;
                }
                else if (value == -1 && maximum)
                {
                    value = -(Amount - 1);
                }
                Amount += value;
                mItemAmountText.text = Amount.ToString();
            }
        }

        private void OnDetailToggle(bool flag)
        {
            DescriptionPanel descPanel = GetPanel<DescriptionPanel>();
            if (flag)
            {
                // Asks for main inventory detail at mItemIndex; the first flag is false when no
                // item is set.
                descPanel.ShowInventoryDetail(ItemId > 0 ? true : false, InventoryType.MAIN, mItemIndex);
            }
            else
            {
                descPanel.HideDescription();
            }
        }

        public int ItemIndex
        {
            get { return mItemIndex; }
        }

        private void OnAssignItem()
        {
            if (!mIsReady) return;
            // The receiver reads these by position, so their order must not change.
            object[] arguments = new object[] { mItem, ItemIndex, Amount, mPrice, mMiniSlotIndex };
            Dispatch(EVENT_ASSIGN_COMPLETE, arguments);
            // Both the confirm path and the cancel button end here, so the panel returns to the
            // item list either way.
            OnCancel();
        }

        private void OnCancel()
        {
            GetPanel<StallAssignItemListPanel>().Show();
            // Turning the toggle off fires OnDetailToggle(false) if it was on, which hides the
            // description panel.
            mDetailToggle.isOn = false;
            Hide();
        }

        /// <summary>
        /// Backed by the amount label, so a read parses mAmountText with int.Parse, which throws if
        /// the text is not a plain integer.
        /// </summary>
        public int Amount
        {
            get { return int.Parse(mAmountText.text); }
            set
            {
                mAmountText.text = value.ToString();
            }
        }

        public int ItemId
        {
            get { return mItemId; }
            set
            {
                // Going from an item to 0 hides the icon and badge. A change to any other new id
                // shows the badge and starts an icon load. Setting the same id, or 0 when the id
                // is already 0, does nothing.
                if (mItemId != 0 && value == 0)
                {
                    mItemId = 0;
                    mItemIcon.enabled = false;
                    mAmountBG.gameObject.SetActive(false);
                    mItemAmountText.enabled = false;
                }
                else if (mItemId != value)
                {
                    mItemId = value;
                    mAmountBG.gameObject.SetActive(true);
                    mItemAmountText.enabled = true;
                    ReloadIcon();
                }
            }
        }

        private void ReloadIcon()
        {
            if (mItemId != 0)
            {
                mItemIcon.enabled = false;
                ItemResource.Instance.LoadItemAsync(mItemId, (item) =>
                {
                    // Drops the result if ItemId changed during the load, so a late load cannot
                    // overwrite a newer item's icon and name.
                    if (mItemId == item.Id)
                    {
                        mItemIcon.sprite = item.Icon;
                        mItemIcon.enabled = true;
                        mItemNameText.text = item.Name;
                    }
                });
            }
        }

        private void OnPriceInput(string arg0)
        {
            int parsed;
            // Commas are stripped before parsing, and empty, non-numeric, zero or negative input
            // falls back to 1. For example, "1,500" gives 1500 and is shown again with N0 group
            // separators.
            mPrice = arg0 != string.Empty && int.TryParse(arg0.Replace(",", string.Empty), out parsed) && parsed > 0 ? parsed : 1;
            mPriceInputField.text = mPrice.ToString("N0");
        }

        public void OnDropItem(GameObject dropItem)
        {
            MiniInventoryPanel miniInvPanel = GetPanel<MiniInventoryPanel>();
            InventorySlot miniInvSlot = miniInvPanel.GetInventorySlot(dropItem);
            // Only objects that MiniInventoryPanel maps to an inventory slot are accepted.
            if (miniInvSlot == null) return;

            mItem = miniInvSlot.Item;
            ItemId = miniInvSlot.ItemId;
            mMaxAmount = miniInvSlot.ItemAmount;
            // A smaller stack clamps the chosen amount. The badge is updated by hand because the
            // Amount setter writes only mAmountText.
            if (Amount > mMaxAmount)
            {
                Amount = mMaxAmount;
                mItemAmountText.text = Amount.ToString();
            }
            mItemIndex = miniInvPanel.GetIndex(miniInvSlot);
            mMiniSlotIndex = miniInvSlot.Index;
            mIsReady = true;
        }

        private void OnUpdate()
        {
            if (mRun)
            {
                mTickCount += Time.deltaTime;

                // After more than one second held, the amount jumps once to the limit in the held
                // direction and the hold stops. There are no repeats until the next press, and if
                // both flags are set nothing changes.
                if (mTickCount > 1.0f)
                {
                    if (mIsPlus && !mIsMinus)
                    {
                        ChangeAmount(1, true);
                    }
                    else if (mIsMinus && !mIsPlus)
                    {
                        ChangeAmount(-1, true);
                    }
                    mRun = false;
                    mIsPlus = false;
                    mIsMinus = false;
                    RemoveOnUpdate(OnUpdate);
                }
            }
        }

        public override void Destroy()
        {
            // OnUpdate is registered only while a hold is running.
            if (mRun)
            {
                RemoveOnUpdate(OnUpdate);
            }
            base.Destroy();
        }

        /// <summary>
        /// Cancelling stall creation hides this panel without reopening the item list.
        /// </summary>
        private void OnCancelCreateStall(int evt, object[] arguments)
        {
            Hide();
        }
    }
}
