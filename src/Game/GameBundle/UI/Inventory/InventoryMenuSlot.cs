/*
 * Header toggle for one inventory bag. The constructor picks normal and pressed sprites for MAIN
 * or CASUAL and leaves STORAGE unchanged. On selection the toggle marks itself active and
 * dispatches EVENT_SELECT with itself, while Amount and NumberCount store counts clamped at zero.
 */
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.UI;
using Libraries;
using Service;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Inventory {
    class InventoryMenuSlot : BaseUI.BaseUI {

        public const int EVENT_SELECT = 10;

        [BaseUI.UIPath("")]
        private Toggle mToggle;
        [BaseUI.UIPath("")]
        private Image mImage;
        [BaseUI.UIPath("PressImage")]
        private Image mPressImage;

        private InventoryBagType mBagType;
        /// <summary>
        /// Mirrors the toggle; SetActive and SetInactive set it together with isOn.
        /// </summary>
        private bool mActive;

        private int mAmount;
        private int mNumber;

        public InventoryMenuSlot(InventoryBagType type) {
            mBagType = type;
            // SpriteState is a struct copy, so the changed pressed sprite only takes effect when
            // it is written back below.
            var state = mToggle.spriteState;
            switch (mBagType) {
                case InventoryBagType.MAIN:
                    mImage.sprite = UIResource.Instance.GetInterfaceSprite("Head_inventory_main");
                    mPressImage.sprite = UIResource.Instance.GetInterfaceSprite("Head_inventory_main_press");
                    state.pressedSprite = UIResource.Instance.GetInterfaceSprite("Head_inventory_main_press");
                    break;
                case InventoryBagType.CASUAL:
                    mImage.sprite = UIResource.Instance.GetInterfaceSprite("Head_inventory_casual");
                    mPressImage.sprite = UIResource.Instance.GetInterfaceSprite("Head_inventory_casual_press");
                    state.pressedSprite = UIResource.Instance.GetInterfaceSprite("Head_inventory_casual_press");
                    break;
                case InventoryBagType.STORAGE:
                    break;
            }

            mToggle.spriteState = state;

            mToggle.onValueChanged.AddListener(OnSelectedMenu);
        }

        public override void Destroy() {
            base.Destroy();
        }

        public InventoryBagType BagType {
            get { return mBagType; }
        }

        public bool IsActive() {
            return mActive;
        }

        public void SetActive() {
            // Inside OnSelectedMenu the toggle is already on, so this assignment raises no second
            // change event.
            mActive = mToggle.isOn = true;
        }

        public void SetInactive() {
            mActive = mToggle.isOn = false;
        }

        /// <summary>
        /// Only turning the toggle on dispatches; turning it off is silent.
        /// </summary>
        private void OnSelectedMenu(bool active) {
            if (active) {
                SetActive();
                Dispatch(EVENT_SELECT, new object[] { this });
            }
        }

        public int Amount {
            get { return mAmount; }
            // Negative values are stored as 0.
            set { mAmount = value >= 0 ? value : 0; }
        }

        public int NumberCount {
            get { return mNumber; }
            // Stores the value clamped at 0 and passes true to SetOnoffNotification only when the
            // value is positive.
            set {
                mNumber = value >= 0 ? value : 0;
                if (value <= 0) {
                    SetOnoffNotification(false);
                }
                else {
                    SetOnoffNotification(true);
                }
            }
        }

        public void SetOnoffNotification(bool value) {
        }
    }
}
