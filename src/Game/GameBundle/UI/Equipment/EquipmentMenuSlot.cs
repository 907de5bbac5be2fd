/*
 * Builds one tab toggle of the equipment menu for a single equipment set, and picks its normal and
 * pressed sprites from that set in the constructor. When the toggle turns on, the slot marks
 * itself active and dispatches EVENT_SELECT with itself as the argument, so the owning panel can
 * tell which tab was chosen. Turning the toggle off dispatches nothing. SetActive and SetInactive
 * drive the toggle from outside and keep mActive in step with it.
 */
using BaseUI;
using Service;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Equipment
{
    class EquipmentMenuSlot : BaseUI.BaseUI
    {
        [UIPath("")]
        Toggle mToggle = null;
        [UIPath("")]
        Image mImage = null;
        [UIPath("PressImage")]
        Image mPressImage = null;

        DataModel.Player.PlayerEquipmentSet mEquipmentSet;
        bool mActive;

        public const int EVENT_SELECT = 10;

        public EquipmentMenuSlot(DataModel.Player.PlayerEquipmentSet equipSet)
        {
            mEquipmentSet = equipSet;
            // SpriteState is a struct, so this is a copy. It is edited in the switch and written
            // back to the toggle afterwards; without that write-back the pressed sprite would not
            // take effect.
            var spriteState = mToggle.spriteState;

            // Sets other than the three listed keep whatever sprites the object already has.
            switch (mEquipmentSet)
            {
                case DataModel.Player.PlayerEquipmentSet.STATUS:
                    mImage.sprite = UIResource.Instance.GetInterfaceSprite("Head_equipment_status");
                    mPressImage.sprite = UIResource.Instance.GetInterfaceSprite("Head_equipment_status_press");
                    spriteState.pressedSprite = UIResource.Instance.GetInterfaceSprite("Head_equipment_status_press");
                    break;

                case DataModel.Player.PlayerEquipmentSet.MAIN:
                    mImage.sprite = UIResource.Instance.GetInterfaceSprite("Head_equipment_main");
                    mPressImage.sprite = UIResource.Instance.GetInterfaceSprite("Head_equipment_main_press");
                    spriteState.pressedSprite = UIResource.Instance.GetInterfaceSprite("Head_equipment_main_press");
                    break;

                case DataModel.Player.PlayerEquipmentSet.FASHION:
                    mImage.sprite = UIResource.Instance.GetInterfaceSprite("Head_equipment_fashion");
                    mPressImage.sprite = UIResource.Instance.GetInterfaceSprite("Head_equipment_fashion_press");
                    spriteState.pressedSprite = UIResource.Instance.GetInterfaceSprite("Head_equipment_fashion_press");
                    break;
            }
            mToggle.spriteState = spriteState;
            mToggle.onValueChanged.AddListener(OnSelectedMenu);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public DataModel.Player.PlayerEquipmentSet EquipmentSet { get { return mEquipmentSet; } }

        public bool IsActive()
        {
            return mActive;
        }

        public void SetActive()
        {
            mActive = true;
            // Setting isOn fires onValueChanged only when the value changes. When OnSelectedMenu
            // calls this method, the toggle is already on, so it does not re-enter.
            mToggle.isOn = true;
        }

        public void SetInactive()
        {
            mActive = false;
            mToggle.isOn = false;
        }

        void OnSelectedMenu(bool active)
        {
            if (active)
            {
                SetActive();
                Dispatch(EVENT_SELECT, new object[] { this });
            }
        }
    }
}
