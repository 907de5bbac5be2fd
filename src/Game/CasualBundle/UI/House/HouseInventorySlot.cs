/*
 * Shows one inventory cell for the house screen, holding an item id and type whose icon is loaded
 * asynchronously. It can be a drop target and a drag source. Drag begin and end are dispatched
 * only around a drag that actually created a floating icon copy.
 */
using BaseUI;
using Components;
using Game.GameBundle.DataModel.Item;
using Service;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.CasualBundle.UI.House
{
    public class HouseInventorySlot : BaseUI.BaseUI
    {
        public const int EVENT_DROP_ITEM = 10;
        public const int EVENT_DRAG_BEGIN = 11;
        public const int EVENT_DRAG_END = 12;

        private int mId;
        private int mItemId;
        private ItemType mType;

        private Image mDragImage;

        [UIPath("Icon")]
        private Image mItemIcon;

        public HouseInventorySlot(int id)
        {
            mId = id;
            // The icon starts hidden because a new cell holds no item.
            mItemIcon.enabled = false;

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
            if (mDragImage != null)
            {
                GameObject.DestroyImmediate(mDragImage.gameObject);
                mDragImage = null;
            }

            base.Destroy();
        }

        public int Id { get { return mId; } }
        public ItemType Type { get { return mType; } }
        public int ItemId
        {
            get { return mItemId; }
            set
            {
                // Clearing only hides the icon. No other text or state is reset.
                if (mItemId != 0 && value == 0)
                {
                    mItemId = 0;
                    mItemIcon.enabled = false;
                }
                else if (mItemId != value)
                {
                    mItemId = value;
                    ReloadIcon();
                }
            }
        }
        public void ReloadIcon()
        {
            if (ItemId != 0)
            {
                mItemIcon.enabled = false;
                ItemResource.Instance.LoadItemAsync(ItemId, (item) =>
                {
                    // Ignores a load that finishes after the cell's item id has changed.
                    if (ItemId == item.Id)
                    {
                        mItemIcon.sprite = item.Icon;
                        mItemIcon.enabled = true;
                    }
                });
            }
        }

        public void ResetItem()
        {
            // Only the id is cleared, and the stored item type keeps its last value.
            ItemId = 0;
        }
        public void SetItem(ItemInventory item)
        {
            ItemId = item.Id;
            // The id is assigned before the type, so the icon load starts before the type changes.
            mType = item.Type;
        }

        private void OnBeginDrag(TouchEventComponent touch, PointerEventData evt)
        {
            if (mDragImage == null && mItemId != 0)
            {
                mDragImage = GameObject.Instantiate(mItemIcon);
                mDragImage.transform.SetParent(Core.UI.transform);
                mDragImage.transform.position = touch.GetPositionFromScreen(evt);
                mDragImage.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;

                // Dispatched only when a copy was created, so empty cells never report a drag
                // start.
                Dispatch(EVENT_DRAG_BEGIN, this);
            }
        }

        private void OnEndDrag(TouchEventComponent touch, PointerEventData evt)
        {
            if (mDragImage != null)
            {
                GameObject.DestroyImmediate(mDragImage.gameObject);
                mDragImage = null;

                // Ending a drag that never created a copy dispatches nothing, so begin and end
                // events stay paired.
                Dispatch(EVENT_DRAG_END, this);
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
