/*
 * One toggle in the stall creation menu, with its icon and label chosen by its StallCreateMenu
 * value. Turning the toggle on marks the slot active, colours it and dispatches EVENT_SELECT with
 * itself. Turning it off does nothing here, so StallCreateMenuPanel deselects slots through
 * SetInactive.
 */
using UnityEngine.UI;
using BaseUI;
using Service;

namespace Game.OtherBundle.UI.Stall
{
    public class StallCreateMenuSlot : BaseUI.BaseUI
    {
        public const int EVENT_SELECT = 10;

        [UIPath("")]
        private Toggle mToggle;
        [UIPath("Icon")]
        private Image mIcon;
        [UIPath("NameText")]
        private Text mNameText;

        private StallCreateMenuPanel.StallCreateMenu mCurrentMenu;
        /// <summary>
        /// Mirrors mToggle.isOn as last set through SetActive or SetInactive.
        /// </summary>
        private bool mActive;

        public StallCreateMenuSlot(StallCreateMenuPanel.StallCreateMenu menu)
        {
            mCurrentMenu = menu;

            switch (mCurrentMenu)
            {
                case StallCreateMenuPanel.StallCreateMenu.TICKET:
                    mIcon.sprite = UIResource.Instance.GetInterfaceSprite("icon_96");
                    mNameText.text = "ตั้งร้าน";
                    break;
                case StallCreateMenuPanel.StallCreateMenu.ITEM:
                    mIcon.sprite = UIResource.Instance.GetInterfaceSprite("icon_134");
                    mNameText.text = "รายการสินค้า";
                    break;
                case StallCreateMenuPanel.StallCreateMenu.DETAIL:
                    mIcon.sprite = UIResource.Instance.GetInterfaceSprite("icon_114");
                    mNameText.text = "รายละเอียดร้าน";
                    break;
            }

            mToggle.onValueChanged.AddListener(OnSelectedMenu);
        }

        public override void Destroy()
        {
            mToggle.onValueChanged.RemoveListener(OnSelectedMenu);
            base.Destroy();
        }

        public StallCreateMenuPanel.StallCreateMenu Menu
        {
            get { return mCurrentMenu; }
        }

        public bool IsActive()
        {
            return mActive;
        }

        public void SetActive()
        {
            // If the toggle was off, setting isOn fires OnSelectedMenu, which calls this method
            // again and dispatches EVENT_SELECT.
            mActive = mToggle.isOn = true;
            mNameText.color = mIcon.color = Settings.ColorSettings.MENU_ACTIVE_COLOR;
        }

        public void SetInactive()
        {
            mActive = mToggle.isOn = false;
            mNameText.color = mIcon.color = Settings.ColorSettings.MENU_INACTIVE_COLOR;
        }

        private void OnSelectedMenu(bool active)
        {
            // Only turning on is reported; deselection comes from the panel.
            if (active)
            {
                SetActive();
                object[] arguments = new object[] { this };
                Dispatch(EVENT_SELECT, arguments);
            }
        }
    }
}
