/*
 * Shows a tutorial image with a row of five page dots and a close button. ShowTutorial displays
 * the panel and, on its first call, builds the dots and a touch component for swipes. Tapping a
 * dot turns all five off and then lights the tapped one. A swipe compares its start and end x
 * positions and swaps the image sprite.
 */
using BaseUI;
using UnityEngine;
using UnityEngine.UI;
using BaseGame;
using Game.GameBundle.Network;
using Game.GameBundle.Controller;
using Components;
using UnityEngine.EventSystems;
using Service;
using System;

namespace Game.OtherBundle.UI.Tutorial
{
    public class TutorialDisplay : BaseUIPanel
    {
        [UIPath("Image")]
        Image mImage;
        [UIPath("Container")]
        Transform mCircleList;
        [UIPath("CloseBtn")]
        Button mClose;
        TutorialCircle[] mTutorialCircleList;


        public TutorialDisplay()
        {

        }

        public override void Init(object[] arguments)
        {
            mClose.onClick.AddListener(() =>
            {
                Hide();
            });
        }

        public void ShowTutorial(int id)
        {
            Show();

            // The five dots and the touch component are made on the first call only, so the dots
            // and drag handlers do not add up if this runs again.
            if (mTutorialCircleList == null)
            {
                mTutorialCircleList = new TutorialCircle[5];
                for (int i = 0; i < 5; ++i)
                {
                    AddTutorialCircle(new TutorialCircle(i));
                }

                TouchEventComponent component = mObject.gameObject.AddComponent<TouchEventComponent>();
                component.OnBeginDragLisenter += OnBeginDrag;
                component.OnEndDragLisenter += OnEndDrag;
                component.OnDragLisenter += OnDrag;
            }
        }

        private void OnSetCircleOff()
        {
            for (int i = 0; i < 5; ++i)
            {
                mTutorialCircleList[i].SetCircle(false);
            }
        }
        public void AddTutorialCircle(TutorialCircle slot)
        {
            slot.Object.transform.SetParent(mCircleList);
            slot.AddListener(TutorialCircle.EVENT_SELECT, OnSelectSlot);
            // Index picks the array place, so it must be between 0 and 4.
            mTutorialCircleList[slot.Index] = slot;
        }

        void OnSelectSlot(int evt, object[] arguments)
        {
            var slot = (TutorialCircle)arguments[0];
            if (slot == null)
                return;
            // All dots go off first so that only the tapped one ends up lit.
            OnSetCircleOff();
            slot.SetCircle(true);
        }

        public override void Hide()
        {
            base.Hide();

        }

        public override void Destroy()
        {
            base.Destroy();
        }
        /// <summary>
        /// Position where the current drag began, set in OnBeginDrag and read in OnEndDrag.
        /// </summary>
        Vector3 touchPosStart = new Vector3();

        private void OnBeginDrag(TouchEventComponent touch, PointerEventData evt)
        {
            touchPosStart = touch.GetPositionFromScreen(evt);
        }
        private void OnEndDrag(TouchEventComponent touch, PointerEventData evt)
        {
            // Ending at or to the right of the start shows the crystal sprite, and ending to the
            // left shows the gold sprite; a drag whose x does not change counts as right.
            if (touchPosStart.x <= touch.GetPositionFromScreen(evt).x)
            {
                mImage.sprite = UIResource.Instance.GetInterfaceSprite("currency_crystal");
            }
            else
            {
                mImage.sprite = UIResource.Instance.GetInterfaceSprite("currency_gold");
            }

        }
        private void OnDrag(TouchEventComponent touch, PointerEventData evt)
        {
        }
    }
}
