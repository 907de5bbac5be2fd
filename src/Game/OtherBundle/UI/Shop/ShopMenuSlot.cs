/*
 * One trade-mode entry of the shop menu. The constructor sets sprites only for SELL, so BUY keeps
 * the prefab's sprites. When the toggle turns on, OnSelectedMenu calls SetActive and dispatches
 * EVENT_SELECT with the slot itself. The active state shows the background image and hides the
 * icon; the inactive state does the reverse.
 */
using BaseUI;

using UnityEngine;
using UnityEngine.UI;

using Game.OtherBundle.DataModel;

using Service;

namespace Game.OtherBundle.UI.Shop
{
    class ShopMenuSlot : BaseUI.BaseUI
    {
        public const int EVENT_SELECT = 10;

        [UIPath("")]
        private Toggle mToggle;

        [UIPath("")]
        private Image mImage;

        [UIPath("Icon")]
        private Image mIcon;

        [UIPath("NameText")]
        private Text mNameText;

        private TradeType mTradeType;

        private bool mActive;

        public ShopMenuSlot(TradeType type)
        {
            mTradeType = type;

            switch (type)
            {
                case TradeType.BUY:
                    break;
                case TradeType.SELL:
                    mImage.sprite = Service.UIResource.Instance.GetInterfaceSprite("Head_Shop_Sell_Press");
                    mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("Head_Shop_Sell");
                    break;
            }

            mToggle.onValueChanged.AddListener(OnSelectedMenu);
        }

        public override void Destroy()
        {
            mToggle.onValueChanged.RemoveListener(OnSelectedMenu);
            base.Destroy();
        }

        public TradeType TradeType
        {
            get
            {
                return mTradeType;
            }
        }

        public bool IsActive()
        {
            return mActive;
        }

        public void SetActive()
        {
            // Assigning isOn raises onValueChanged only when the value changes, so an outside
            // SetActive on an off slot also dispatches EVENT_SELECT, while the call from
            // OnSelectedMenu does not loop.
            mActive = mToggle.isOn = true;
            mImage.enabled = true;
            mIcon.gameObject.SetActive(false);
        }

        public void SetInactive()
        {
            mActive = mToggle.isOn = false;
            mImage.enabled = false;
            mIcon.gameObject.SetActive(true);
        }

        /// <summary>
        /// Be called event with toggle event listener.
        /// If be selected the toggle then active toggle.
        /// </summary>
        /// <param name="active"></param>
        private void OnSelectedMenu(bool active)
        {
            // Turning off is ignored; the owning panel switches the other slots off through
            // SetInactive.
            if (active)
            {
                SetActive();

                Dispatch(EVENT_SELECT, new object[] { this });
            }
        }
    }
}
