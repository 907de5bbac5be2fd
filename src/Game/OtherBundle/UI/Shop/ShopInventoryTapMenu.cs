/*
 * A tab button for one item type in the shop's inventory view. The constructor stores the type,
 * shows the unpressed sprite and hooks the toggle. When the toggle turns on, OnSelectedMenu swaps
 * in the pressed sprite, enlarges the icon and dispatches EVENT_SELECT with the tab itself, so a
 * container can switch the other tabs off through SetInactive. mActive follows the toggle only
 * through SetActive and SetInactive.
 */
using BaseUI;

using UnityEngine;
using UnityEngine.UI;

using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Item;
using Service;

using Game.OtherBundle.DataModel;

namespace Game.OtherBundle.UI.Shop
{
    /// <summary>
    /// Shop inventory tab menu.
    /// Customer has own item.
    /// </summary>
    class ShopInventoryTapMenu : BaseUI.BaseUI
    {
        /// <summary>
        /// Listeners receive one argument, the tab that was selected.
        /// </summary>
        public const int EVENT_SELECT = 10;

        [UIPath("")]
        private Toggle mToggle;

        [UIPath("Icon")]
        private Image mIcon;

        [UIPath("NameText")]
        private Text mNameText;

        /// <summary>
        /// Fixed at construction; it picks both sprite sets and is exposed as TapType.
        /// </summary>
        private ItemType mCurrentItemType;

        /// <summary>
        /// Starts false and changes only in SetActive and SetInactive, so a toggle that turns off
        /// on its own leaves it true until SetInactive is called.
        /// </summary>
        private bool mActive;

        public ShopInventoryTapMenu(ItemType type)
        {
            mCurrentItemType = type;

            // The constructor does not set the icon size, so the prefab's size stays until
            // SetActive or SetInactive runs.
            SetImageInactive();
            mToggle.onValueChanged.AddListener(OnSelectedMenu);
        }

        public override void Destroy()
        {
            mToggle.onValueChanged.RemoveListener(OnSelectedMenu);

            base.Destroy();
        }

        #region Menu actions

        public Toggle GetToggle()
        {
            return mToggle;
        }

        public ItemType TapType
        {
            get
            {
                return mCurrentItemType;
            }
        }

        public bool IsActive()
        {
            return mActive;
        }

        public void SetActive()
        {
            SetImageActive();
            // Assigning isOn raises onValueChanged only when the value changes. An outside
            // SetActive on an off tab therefore also runs OnSelectedMenu and dispatches
            // EVENT_SELECT, while the call from OnSelectedMenu finds the toggle already on and
            // does not loop.
            mActive = mToggle.isOn = true;
            // Pressed tabs use a 60x60 icon; SetInactive restores 44x49.
            mIcon.rectTransform.sizeDelta = new Vector2(60.0f, 60.0f);
        }

        private void SetImageActive()
        {
            switch (mCurrentItemType)
            {
                case ItemType.USABLE:
                    mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("inventory_icon_potion_press");
                    break;
                case ItemType.MATERIAL:
                    mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("inventory_icon_material_press");
                    break;
                case ItemType.WEAPON:
                    mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("inventory_icon_weapon_press");
                    break;
                case ItemType.ARMOR:
                    mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("inventory_icon_armor_press");
                    break;
                case ItemType.SPECIAL:
                    mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("inventory_icon_special_press");
                    break;
                // Any other type gets the same sprite in both states, so such a tab looks the same
                // pressed or not.
                default:
                    mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("icon_102");
                    break;
            }
        }

        public void SetInactive()
        {
            SetImageInactive();
            // Turning an on toggle off raises onValueChanged, but OnSelectedMenu ignores false, so
            // no event is sent.
            mActive = mToggle.isOn = false;
            mIcon.rectTransform.sizeDelta = new Vector2(44.0f, 49.0f);
        }

        private void SetImageInactive()
        {
            switch (mCurrentItemType)
            {
                case ItemType.USABLE:
                    mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("inventory_icon_potion");
                    break;
                case ItemType.MATERIAL:
                    mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("inventory_icon_material");
                    break;
                case ItemType.WEAPON:
                    mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("inventory_icon_weapon");
                    break;
                case ItemType.ARMOR:
                    mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("inventory_icon_armor");
                    break;
                case ItemType.SPECIAL:
                    mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("inventory_icon_special");
                    break;
                default:
                    mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("icon_102");
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Be called event with toggle event listener.
        /// If be selected the toggle then active toggle.
        /// </summary>
        /// <param name="active"></param>
        private void OnSelectedMenu(bool active)
        {
            // Only turning on is handled; turning the other tabs off is left to whoever calls
            // SetInactive.
            if (active)
            {
                SetActive();

                Dispatch(EVENT_SELECT, new object[] { this });
            }
        }
    }
}
