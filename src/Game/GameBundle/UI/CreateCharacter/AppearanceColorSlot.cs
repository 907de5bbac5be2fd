/*
 * Shows one colour from the server list as a toggle with a tinted background. The constructor
 * tints the background from the packed uint colour and dispatches the slot's index on every click.
 * The colour panel parents each slot under a list, listens for that event and registers the toggle
 * under Index. Destroy clears the binder and removes any drag image.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Components;
using Settings;
using Libraries;
using System;
using BaseUI;
using Game.GameBundle.DataModel.Item;
using Service;
using BaseGame;

namespace Game.GameBundle.UI.CreateCharacter
{
    /// <summary>
    /// One colour swatch; its index is its position in the server colour list.
    /// </summary>
    public class AppearanceColorSlot : BaseUI.BaseUI
    {
        /// <summary>
        /// Has the same value, 10, as AppearanceColorPanel.EVENT_CHANGE_COLOR, the id the panel
        /// uses when it adds its listener to a slot.
        /// </summary>
        public const int EVENT_CHANGE = 10;

        [UIPath] private Toggle mToggle;
        [UIPath("BG")] private Image mBG;
        [UIPath("Hilight")] private Image mHilight;

        private int mIndex;
        private Image mDragImage;
        private DataBindingBinder mDataBindingBinder;
        private ItemInventory mItem;
        private float mTapStartTime;
        private uint mColor;

        /// <summary>
        /// A click dispatches the index even when the toggle is already on, so picking the same
        /// colour again is reported too.
        /// </summary>
        public AppearanceColorSlot(int index, uint color)
        {
            mIndex = index;
            mBG.color = ColorConvert.FromUint(color);
            TouchEventComponent touchComponent = mObject.gameObject.AddComponent<TouchEventComponent>();
            touchComponent.OnPointerClickLisenter += (TouchEventComponent click, PointerEventData evt) =>
            {
                Dispatch(EVENT_CHANGE, mIndex);
            };
            mDataBindingBinder = new DataBindingBinder();
        }

        public override void Destroy()
        {
            mDataBindingBinder.Clear();
            if (mDragImage != null)
            {
                UnityEngine.Object.DestroyImmediate(mDragImage.gameObject);
                mDragImage = null;
            }
            base.Destroy();
        }

        public Toggle GetToggle()
        {
            return mToggle;
        }

        /// <summary>
        /// Destroys the drag image at once and nulls the field, so calling this again, or Destroy
        /// afterwards, does nothing more.
        /// </summary>
        public void StopDrug()
        {
            if (mDragImage != null)
            {
                UnityEngine.Object.DestroyImmediate(mDragImage.gameObject);
                mDragImage = null;
            }
        }

        public ItemInventory Item
        {
            get { return mItem; }
        }

        /// <summary>
        /// The panel's ToggleManager keys this slot's toggle by Index, so Open(colorSelectId) in
        /// Random selects this slot.
        /// </summary>
        public int Index
        {
            get { return mIndex; }
        }
    }
}
