/*
 * Shows one house equipment slot for a fixed equipment type, with its item icon and name loaded
 * asynchronously by item id. The item can be dragged out as a floating copy of the icon, and other
 * objects can be dropped onto it. Drops are reported as EVENT_DROP_ITEM carrying this slot and the
 * dragged object. Every ItemId assignment dispatches EVENT_CHANGE_ITEM.
 */
using BaseUI;
using Game.CasualBundle.DataModel.Building.House;
using Service;
using UnityEngine;
using UnityEngine.UI;
using Components;
using UnityEngine.EventSystems;
using Game.GameBundle.DataModel.Item;
using System;

namespace Game.CasualBundle.UI.House
{
    public class HouseEquipmentSlot : BaseUI.BaseUI
    {
        public const int EVENT_CHANGE_ITEM = 10;
        public const int EVENT_DROP_ITEM = 11;

        private Toggle mButton;
        [UIPath("Icon")]
        private Image mItemIcon;
        [UIPath("TypeText")]
        private Text mTypeText;
        [UIPath("ItemNameText")]
        private Text mItemNameText;
        private HouseEquipmentType mType;
        private int mItemId;


        private Image mDragImage;
        public HouseEquipmentSlot(HouseEquipmentType type)
        {
            mTypeText.text = HouseEquipment.Text[type];
            mType = type;
            mItemId = 0;
            mButton = mObject.GetComponent<Toggle>();

            // pointerDrag is the object being dragged, which is the drag source and not this slot.
            var drop = mObject.AddComponent<DropComponent>();
            drop.OnDropLisenter += (drop1, evt) =>
            {

                Dispatch(EVENT_DROP_ITEM, this, evt.pointerDrag);
            };

            TouchEventComponent touchComponent = mObject.AddComponent<TouchEventComponent>();
            touchComponent.OnBeginDragLisenter += OnBeginDrag;
            touchComponent.OnEndDragLisenter += OnEndDrag;
            touchComponent.OnDragLisenter += OnDrag;
        }

        public override void Destroy()
        {
            // The drag copy sits under the UI root rather than under this slot, so it is destroyed
            // explicitly here.
            if (mItemIcon != null)
            {
                GameObject.DestroyImmediate(mItemIcon.gameObject);
                mItemIcon = null;
            }

            if (mDragImage != null)
            {
                GameObject.DestroyImmediate(mDragImage.gameObject);
                mDragImage = null;
            }

            base.Destroy();
        }

        public Toggle Button { get { return mButton; } }

        public HouseEquipmentType Type { get { return mType; } }
        public int ItemId
        {
            get { return mItemId; }
            set
            {
                // Clearing hides the icon and restores the default name text.
                if (mItemId != 0 && value == 0)
                {
                    mItemId = 0;
                    mItemIcon.enabled = false;
                    ReloadIcon();
                }
                else if (mItemId != value)
                {
                    mItemId = value;
                    ReloadIcon();
                }
                // ยิงเพื่อ set card ใน bag panel งงๆๆ
                Dispatch(EVENT_CHANGE_ITEM, this);
            }
        }
        public void ReloadIcon()
        {
            if (mItemIcon == null) { return; }
            if (mItemId != 0)
            {
                // The old icon stays hidden until the new one loads, so a stale sprite is not
                // shown meanwhile.
                mItemIcon.enabled = false;
                ItemResource.Instance.LoadItemAsync(mItemId, (item) =>
                {
                    // Destroy sets the icon to null, so a load finishing after destruction does
                    // nothing.
                    if (mItemIcon == null) { return; }
                    // Loads that finish out of order are dropped. If the id changes from 7 to 9
                    // before 7 loads, the result for 7 is ignored.
                    if (mItemId == item.Id)
                    {
                        mItemIcon.sprite = item.Icon;
                        mItemNameText.text = item.Name;
                        mItemIcon.enabled = true;
                    }
                });
            } else
            {
                mItemNameText.text = "พื้นฐาน";
            }
        }

        private void OnBeginDrag(TouchEventComponent touch, PointerEventData evt)
        {
            // Empty slots do not start a drag, and a second begin while a copy exists does not
            // create another.
            if (mDragImage == null && mItemId != 0)
            {
                mDragImage = GameObject.Instantiate(mItemIcon);
                mDragImage.transform.SetParent(Core.UI.transform);
                mDragImage.transform.position = touch.GetPositionFromScreen(evt);
                // With raycasts off on the copy, the pointer reaches the object underneath, so the
                // drop target still receives the drop.
                mDragImage.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
            }
        }

        private void OnEndDrag(TouchEventComponent touch, PointerEventData evt)
        {
            if (mDragImage != null)
            {
                GameObject.DestroyImmediate(mDragImage.gameObject);
                mDragImage = null;
            }
        }

        private void OnDrag(TouchEventComponent touch, PointerEventData evt)
        {
            if (mDragImage != null)
            {
                mDragImage.transform.position = touch.GetPositionFromScreen(evt);
            }
        }
    }
}
