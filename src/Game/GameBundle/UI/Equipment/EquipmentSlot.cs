/*
 * Shows one equipped-item slot of a given equipment type: a background picked by the type, the
 * item's icon loaded asynchronously, and touch handling for unequipping and dragging. Setting
 * ItemId is the way content changes, and it dispatches events that tell listeners whether the slot
 * was emptied, replaced or filled. A double tap within 0.3 seconds dispatches EVENT_UNEQUIP, and
 * so does releasing the pointer where no slot, board or inventory slot lies under it. Dragging
 * shows a floating copy of the icon that follows the pointer until the drag ends.
 */
using BaseUI;
using Service;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Equipment
{
    public class EquipmentSlot : BaseUI.BaseUI
    {
        [UIPath("")]
        Toggle mToggle = null;
        [UIPath("BG")]
        Image mBG = null;
        [UIPath("Icon")]
        Image mItemIcon = null;
        [UIPath("Text")]
        Text mTypeText = null;

        DataModel.Player.PlayerEquipmentType mType;
        /// <summary>
        /// 0 means the slot is empty.
        /// </summary>
        int mItemId;
        Image mDragImage = null;
        /// <summary>
        /// Time of the last unpaired tap; it is reset to 0 after a double tap.
        /// </summary>
        float mTapStartTime;

        public const int EVENT_CHANGE_ITEM = 10;
        public const int EVENT_DROP_ITEM = 11;
        public const int EVENT_UNEQUIP = 12;
        public const int EVENT_CHANGE_NAME = 13;
        public const int EVENT_EMPTY_NAME = 14;
        
        public EquipmentSlot(DataModel.Player.PlayerEquipmentType type)
        {
            mType = type;
            mItemId = 0;

            mBG.sprite = UIResource.Instance.GetInterfaceSprite("icon_" + type);
           
            var touch = mObject.gameObject.AddComponent<Components.TouchEventComponent>();
            touch.OnPointerClickLisenter += (click, evt) =>
            {
                // Example: taps at 5.0 s and 5.2 s are 0.2 s apart, so the second tap dispatches
                // unequip and resets the time to 0. A third tap at 5.4 s then starts a new pair
                // instead of counting as another double tap.
                if (Time.time - this.mTapStartTime <= 0.3f)
                {
                    Dispatch(EVENT_UNEQUIP, new object[] { this });
                    mTapStartTime = 0f;
                }
                else
                {
                    mTapStartTime = Time.time;
                }
            };

            touch.OnPointerUpLisenter += (up, evt) =>
            {
                // This runs on every pointer release, so lifting the pointer where the raycast
                // finds no slot, board or inventory slot unequips the item.
                if (!CheckOnSlot())
                {
                    Dispatch(EVENT_UNEQUIP, new object[] { this });
                }
            };

            touch.OnBeginDragLisenter += OnBeginDrag;
            touch.OnEndDragLisenter += OnEndDrag;
            touch.OnDragLisenter += OnDrag;
        }

        public override void Destroy()
        {
            // Removes a drag copy that is still alive when the slot is destroyed mid-drag.
            if (mDragImage != null)
            {
                GameObject.DestroyImmediate(mDragImage.gameObject);
                mDragImage = null;
            }
            base.Destroy();
        }

        public Toggle Toggle
        {
            get { return mToggle; }
        }
        public DataModel.Player.PlayerEquipmentType Type { get { return mType; } }
        public int ItemId
        {
            get
            {
                return mItemId;
            }

            set
            {
                // Three cases. Setting an item's id to 0 hides the icon and dispatches
                // EVENT_EMPTY_NAME with the type. A different id first dispatches
                // EVENT_CHANGE_ITEM if the old id is above 0, while listeners can still read the
                // old id, then stores the new id, reloads the icon and dispatches
                // EVENT_CHANGE_NAME. The same id, or 0 on an empty slot, does nothing.
                if (mItemId != 0 && value == 0)
                {
                    mItemId = 0;
                    mItemIcon.enabled = false;
                    Dispatch(EVENT_EMPTY_NAME, new object[] { mType });
                }
                else if (mItemId != value)
                {
                    if (mItemId > 0)
                    {
                        Dispatch(EVENT_CHANGE_ITEM, new object[] { this });
                    }
                    mItemId = value;
                    this.ReloadIcon();
                    Dispatch(EVENT_CHANGE_NAME, new object[] { this});
                }
            }
        }

        public void ReloadIcon()
        {
            // The icon stays hidden until the load returns. The id check drops a late result for
            // an item that is no longer in the slot.
            if (mItemId != 0)
            {
                mItemIcon.enabled = false;
                ItemResource.Instance.LoadItemAsync(mItemId, (item) =>
                {
                    if (mItemId == item.Id)
                    {
                        mItemIcon.sprite = item.Icon;
                        mItemIcon.enabled = true;
                    }
                });
            }
        }

        void OnBeginDrag(Components.TouchEventComponent touch, PointerEventData evt)
        {
            // Only one drag copy exists at a time, and an empty slot cannot be dragged.
            if (mDragImage == null && mItemId != 0)
            {
                mDragImage = GameObject.Instantiate(mItemIcon);
                mDragImage.transform.SetParent(Core.UI.transform);
                mDragImage.rectTransform.sizeDelta = new Vector2(80, 80);
                mDragImage.transform.position = touch.GetPositionFromScreen(evt);
                // Keeps the floating copy from blocking raycasts, so drop targets and CheckOnSlot
                // see what lies beneath it.
                mDragImage.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                // The final size is 128 by 128, because this later assignment overrides the
                // earlier one.
                mDragImage.rectTransform.sizeDelta = new Vector2(128, 128);
            }
        }

        void OnEndDrag(Components.TouchEventComponent touch, PointerEventData evt)
        {
            if (mDragImage != null)
            {
                GameObject.DestroyImmediate(mDragImage.gameObject);
                mDragImage = null;
            }
        }

        void OnDrag(Components.TouchEventComponent touch, PointerEventData evt)
        {
            if (mDragImage != null)
            {
                mDragImage.transform.position = touch.GetPositionFromScreen(evt);
            }
        }

        bool CheckOnSlot()
        {
            // Raycasts against every UI element at the current mouse position and checks the name
            // of each hit's parent object.
            EventSystem sys = UnityEngine.EventSystems.EventSystem.current;
            PointerEventData eventData = new PointerEventData(sys);
            eventData.position = Input.mousePosition;

            List<RaycastResult> result = new List<RaycastResult>();
            sys.RaycastAll(eventData, result);

            foreach (var all in result)
            {
                string name = all.gameObject.transform.parent.gameObject.name;
                if (name.Contains("EquipmentSlot") || name.Contains("EquipmentBoard") || name.Contains("InventorySlot"))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
