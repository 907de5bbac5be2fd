/*
 * Represents one slot for a livestock item type that can hold an item, show its icon and take part
 * in drag and drop. Dragging a filled slot creates a floating copy of its icon under Core.UI that
 * follows the pointer until the drag ends. While Equip is false the slot carries a DropComponent,
 * and a drop onto it dispatches EVENT_DROP_ITEM with this slot and the dragged object. Each set of
 * ItemId updates the icon as needed and dispatches EVENT_CHANGE_ITEM to listeners.
 */
using Components;
using System;
using Game.CasualBundle.DataModel.LiveStock;
using Game.GameBundle.DataModel.Item;
using Service;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game.CasualBundle.DataModel;

namespace Game.CasualBundle.UI.LiveStock
{
    public class ItemtypeSlot : BaseUI.BaseUI
    {
        public const int EVENT_CHANGE_ITEM = 10;
        public const int EVENT_DROP_ITEM = 11;

        public enum Event
        {
            ON_DROP_ITEM = EVENT_DROP_ITEM,
        }


        Toggle mButton;

        Image mItemIcon;

        ItemType mType;
        LiveStockType mSubType;

        int mID;
        int mItemId;
        int mSubtypeID;
        Image mDragImage;
        bool mEquipt;
        bool mBooking = false;
        int mInventorySlotID;
        /// <summary>
        /// The icon child and the Toggle are looked up on the slot's object; the slot starts empty
        /// with item id 0, and the drag callbacks are registered once here.
        /// </summary>
        public ItemtypeSlot(ItemType Type, LiveStockType subtype)
        {
            mType = Type;
            mSubType = subtype;

            mItemId = 0;
            mItemIcon = mObject.transform.Find("ItemIcon").GetComponent<Image>();
            mButton = mObject.GetComponent<Toggle>();

            TouchEventComponent drag = mObject.AddComponent<TouchEventComponent>();
            drag.OnBeginDragLisenter += new Action<TouchEventComponent, PointerEventData>(this.OnBeginDrag);
            drag.OnEndDragLisenter += new Action<TouchEventComponent, PointerEventData>(this.OnEndDrag);
            drag.OnDragLisenter += new Action<TouchEventComponent, PointerEventData>(this.OnDrag);
        }

        /// <summary>
        /// The drag copy is parented under Core.UI, outside this slot's object, so it is destroyed
        /// here explicitly before the base cleanup.
        /// </summary>
        public override void Destroy()
        {
            if (mDragImage != null)
            {
                MonoBehaviour.DestroyImmediate(mDragImage.gameObject);
                mDragImage = null;
            }
            base.Destroy();
        }

        public int Id
        {
            get
            {
                return mID;
            }
            set
            {
                mID = value;
            }
        }

        public Toggle Button
        {
            get { return mButton; }
        }

        public ItemType Type
        {
            get { return mType; }
        }
        public LiveStockType SubType
        {
            get { return mSubType; }
        }

        public int InventorySlotID
        {
            get
            {
                return mInventorySlotID;
            }
            set
            {
                mInventorySlotID = value;
            }
        }
        #region drag
        private void OnBeginDrag(TouchEventComponent touch, PointerEventData evt)
        {
            // Only a filled slot starts a drag, and at most one copy exists at a time.
            if (mDragImage == null && mItemId != 0)
            {
                this.mDragImage = MonoBehaviour.Instantiate<Image>(this.mItemIcon);
                this.mDragImage.transform.SetParent(Core.UI.transform);
                this.mDragImage.transform.position = touch.GetPositionFromScreen(evt);
                // With raycasts turned off on the copy, the pointer reaches the drop target
                // underneath instead of hitting the copy itself.
                this.mDragImage.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
            }
        }
        /// <summary>
        /// Removes the copy whether or not the drop landed anywhere; the drop itself is handled by
        /// the DropComponent on the target.
        /// </summary>
        private void OnEndDrag(TouchEventComponent touch, PointerEventData evt)
        {
            if (mDragImage != null)
            {
                MonoBehaviour.DestroyImmediate(mDragImage.gameObject);
                mDragImage = null;
            }
        }
        private void OnDrag(TouchEventComponent touch, PointerEventData evt)
        {
            if (this.mDragImage != null)
            {
                this.mDragImage.transform.position = touch.GetPositionFromScreen(evt);
            }
        }
        #endregion
     
        public int ItemId
        {
            get { return mItemId; }
            // Clearing a filled slot hides the icon without loading anything, and any change to a
            // new id reloads the icon. Setting the same id changes nothing visible but still
            // dispatches EVENT_CHANGE_ITEM, as every set does.
            set
            {
                if (mItemId != 0 && value == 0)
                {
                    mItemId = 0;
                    this.mItemIcon.enabled = false;
                }
                else if (mItemId != value)
                {
                    mItemId = value;
                    this.ReloadIcon();
                }

                Dispatch(ItemtypeSlot.EVENT_CHANGE_ITEM);
            }
        }

        public bool Equip
        {
            get { return mEquipt; }
            set
            {
                mEquipt = value;
                // Only unequipped slots accept drops. A DropComponent is added only when none
                // exists, so the drop handler is registered once.
                if (!mEquipt)
                {
                    if (this.mObject.GetComponents<DropComponent>().Length == 0)
                    {
                        this.mObject.AddComponent<DropComponent>().OnDropLisenter += (drop, evt) =>
                        {
                            Dispatch(ItemtypeSlot.EVENT_DROP_ITEM, this, evt.pointerDrag);
                        };
                    }
                }
                else if (this.mObject.GetComponent<DropComponent>() != null)
                {
                    MonoBehaviour.DestroyImmediate(this.mObject.GetComponent<DropComponent>());
                }
            }
        }
        public bool Booking
        {
            get { return mBooking; }
            set { mBooking = value; }
        }

        /// <summary>
        /// Hides the current icon and loads the new one; the callback applies it only if the slot
        /// still holds that item id, so a result for an id the slot no longer holds is dropped.
        /// </summary>
        public void ReloadIcon()
        {
            // An empty slot does nothing here; the ItemId setter already hides the icon when the
            // slot is cleared.
            if (mItemId != 0)
            {
                this.mItemIcon.enabled = false;
                ItemResource.Instance.LoadItemAsync(mItemId, (ItemData item) =>
                {
                    if (mItemId == item.Id)
                    {
                        this.mItemIcon.sprite = item.Icon;
                        this.mItemIcon.enabled = true;
                    }
                });
            }
        }

        /// <summary>
        /// true draws the icon at half opacity (1/2) and false at full opacity (1/1).
        /// </summary>
        public void SetAlpha(bool set)
        {
            int alpha = set ? 2 : 1;
            this.mItemIcon.color = new Vector4(1, 1, 1, 1f / alpha);
        }
    }
}
