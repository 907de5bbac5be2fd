/*
 * Shows a modal purchase confirmation with a header, message, item icon and amount, currency icon
 * and price. AlertShow removes earlier listeners and registers the caller's callback, so each OK
 * or Cancel click reaches only that callback. The panel is passed along with true for OK and false
 * for Cancel. The item icon is filled in whenever the item finishes loading, which may be after
 * the panel is already showing.
 */
using UnityEngine;
using UnityEngine.UI;

using BaseUI;
using BaseGame;
using Service;
using Game.OtherBundle.DataModel;


namespace Game.OtherBundle.UI.Shop
{
    internal class ShopAlertPanel : BaseUIPanel
    {
        public const int EVENT_BUTTON = 10;

        [UIPath("Board/Header/Text")]
        private Text        mHeaderText;
        [UIPath("Board/DetailText")]
        private Text        mDetailText;
        [UIPath("Board/Item/Icon")]
        private Image       mIcon;
        [UIPath("Board/Item/Amount/Text")]
        private Text        mAmountText;
        [UIPath("Board/Money/Icon")]
        private Image       mCurrencyIcon;
        [UIPath("Board/Money/Amount")]
        private Text        mPrice;
           
        [UIPath("Board/CancelButton")]
        private Button      mCancelButton;
        [UIPath("Board/OKButton")]
        private Button      mOKButton;
       
        public ShopAlertPanel() : base() { }

        /// <summary>
        /// Both buttons dispatch the same event and differ only in the boolean, so a callback tells
        /// confirm from cancel by that argument.
        /// </summary>
        public override void Init(params object[] arguments)
        {
         
            mCancelButton.onClick.AddListener(() =>
            {
                Dispatch(EVENT_BUTTON, this, false);
            });

            mOKButton.onClick.AddListener(() =>
            {
                Dispatch(EVENT_BUTTON, this, true);
            });

            
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void AlertShow(string title,string message,int itemId,int amount,MoneyType type,int price,ListenerCallback callback)
        {
            // Clearing listeners first stops a callback from an earlier alert from firing for this
            // one.
            RemoveListeners();
            AddListener(EVENT_BUTTON, callback);

            Title = title;
            Message = message;

            // The icon is set only when the loaded item's id equals the requested id.
            ItemResource.Instance.LoadItemAsync(itemId, (Service.ItemData item) => {
                if (itemId == item.Id)
                {
                    mIcon.sprite = item.Icon;
                }
            });

            mAmountText.text = amount.ToString();

            // Only CRYSTAL gets the crystal icon; every other money type shows the gold icon.
            if (type == MoneyType.CRYSTAL)
            {
                mCurrencyIcon.sprite = UIResource.Instance.GetInterfaceSprite("GUI1_Icon_Crystal");
            }
            else
            {
                mCurrencyIcon.sprite = UIResource.Instance.GetInterfaceSprite("GUI1_Icon_Gold");
            }

            mPrice.text = price.ToString("N0");
           
            // The panel is made modal before it is shown on top, so it opens already blocking
            // input to what lies beneath.
            Modal = true;
            ShowTop();
        }

        

        public string Title
        {
            get
            {
                return mHeaderText.text;
            }

            set
            {
                mHeaderText.text = value;
            }
        }

        public string Message
        {
            get
            {
                return mDetailText.text;
            }

            set
            {
                mDetailText.text = value;
            }
        }
    }
}
