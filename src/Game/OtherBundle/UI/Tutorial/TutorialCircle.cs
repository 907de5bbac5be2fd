/*
 * A selectable page dot that shows one of two images and, when clicked, dispatches EVENT_SELECT
 * with itself so the owner can switch dots.
 */
using BaseGame;
using BaseUI;
using Components;
using Libraries;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.OtherBundle.UI.Tutorial
{
    public class TutorialCircle : BaseUI.BaseUI
    {

        public const int EVENT_SELECT = 10;


        [UIPath("ImageTrue")]
        GameObject mImageOn;

        [UIPath("ImageFalse")]
        GameObject mImageOff;


        int mIndex;
        public TutorialCircle(int index)
        {
            mIndex = index;
            // A new dot starts switched off; the display turns one on when it is selected.
            mImageOn.SetActive(false);
            mImageOff.SetActive(true);

            TouchEventComponent component = mObject.gameObject.AddComponent<TouchEventComponent>();
            component.OnPointerClickLisenter += (click, evt) =>
            {
                // Passing the dot itself lets the listener read its Index and call SetCircle.
                Dispatch(EVENT_SELECT, new object[] { this });
            };

        }

        /// <summary>
        /// Shows exactly one of the two images.
        /// </summary>
        public void SetCircle(bool value)
        {
            mImageOn.SetActive(value);
            mImageOff.SetActive(!value);
        }
        public int Index
        {
            get
            {
                return mIndex;
            }
        }

        public override void Hide()
        {
            base.Hide();

        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
