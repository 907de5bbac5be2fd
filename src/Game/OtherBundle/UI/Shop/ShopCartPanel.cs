/*
 * Drives the shop's cart: it shows the slot picked on the inventory board, lets the player set a
 * quantity, and sends a buy or sell request after a confirmation dialog. Init subscribes to the
 * menu panel, which supplies the trade type and hide events, and to the inventory board, which
 * supplies slot select and deselect events. A selection loads the icon and price, then marks the
 * cart ready. For sells, readiness waits until OnShopSellOpen delivers the price. Plus and minus
 * step the amount on press, and holding either button longer than one second jumps the amount to
 * its limit through OnUpdate.
 */
using Components;
using Game.GameBundle.Scene;
using Game.GameBundle.UI;
using Game.OtherBundle.DataModel;
using Service;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.OtherBundle.UI.Shop
{
    internal class ShopCartPanel : BaseUI.BaseUIPanel
    {
        /// <summary>
        /// Each field is bound to the child object at the given path under the panel by the base
        /// panel.
        /// </summary>
        [BaseUI.UIPath("Cart/Item/Icon")]
        private Image mIcon;
        [BaseUI.UIPath("Cart/PlusButton")]
        private Button mPlusButton;
        [BaseUI.UIPath("Cart/MinusButton")]
        private Button mMinusButton;
        [BaseUI.UIPath("Cart/Price/Value")]
        private Text mPriceValue;
        [BaseUI.UIPath("Cart/Price/Icon")]
        private Image mPriceIcon;
        [BaseUI.UIPath("Cart/Amount/Value")]
        private Text mAmountValue;
        [BaseUI.UIPath("Cart/SumValue")]
        private Text mSummaryValue;
        [BaseUI.UIPath("Cart/SumBG/Icon")]
        private Image mSummaryIcon;
        [BaseUI.UIPath("Checkout/CheckoutButton")]
        private Button mCheckoutButton;
        /// <summary>
        /// Uses the same object as the checkout button, so the button's normal sprite can be
        /// swapped per trade type in DefaultCart.
        /// </summary>
        [BaseUI.UIPath("Checkout/CheckoutButton")]
        private Image mCheckoutImage;
        [BaseUI.UIPath("Checkout/CloseButton")]
        private Button mCloseButton;
        [BaseUI.UIPath("Checkout/CheckoutButton/Text")]
        private Text mCheckoutText;

        private Game.GameBundle.Controller.PacketController cPacket;

        private ShopAlertPanel mAlert;
        private ShopMenuPanel mShopMenu;
        private ShopInventoryBoard mShopInv;

        #region Current Params
        /// <summary>
        /// The slot the cart currently describes, or null after DefaultCart; plus, minus and
        /// checkout do nothing while it is null.
        /// </summary>
        private ShopInventorySlot mCurrentSlot;
        private TradeType mCurrentTradeType;
        #endregion

        #region params
        private bool mIsStackable;
        /// <summary>
        /// Gates the plus, minus and checkout handlers; set only once a price is known, and cleared
        /// by ClearValue.
        /// </summary>
        private bool mIsReady;
        /// <summary>
        /// mIsPlus and mIsMinus record which button started the hold, so OnUpdate knows which limit
        /// to jump to.
        /// </summary>
        private bool mIsPlus;
        private bool mIsMinus;
        /// <summary>
        /// True while a press is held and OnUpdate is registered; it stops a second press from
        /// registering OnUpdate twice.
        /// </summary>
        private bool mRun;
        /// <summary>
        /// Seconds accumulated by OnUpdate since the press began.
        /// </summary>
        private float mTickCount;
        
        private string mName;
        private int mAmount;
        private int mPrice;
        private MoneyType mMoneyType;
        #endregion

        private MapScene mMap;

        #region Init
        public ShopCartPanel() { }

        public override void Init(params object[] arguments)
        {
            mMap = this.GetScene<MapScene>();

            mAlert = this.GetPanel<ShopAlertPanel>();

            mShopMenu = this.GetPanel<ShopMenuPanel>();
            mShopMenu.AddListener(ShopMenuPanel.EVENT_TRADE, OnSelectTrade);
            mShopMenu.AddListener(BaseUI.BaseUIPanel.EVENT_HIDE, OnHide);

            mShopInv = this.GetPanel<ShopInventoryBoard>();
            mShopInv.AddListener(ShopInventoryBoard.EVENT_SELECT, OnSelect);
            mShopInv.AddListener(ShopInventoryBoard.EVENT_DESELECT, OnDeselect);

            var plusTouch = mPlusButton.gameObject.AddComponent<TouchEventComponent>();
            // A press applies one step at once and then starts timing the hold; releasing before
            // one second only stops the timer.
            plusTouch.OnPointerDownLisenter += (TouchEventComponent down, PointerEventData evt) =>
            {
                if (!mIsReady) return;
                OnPlusButton();
                if (!mRun)
                {
                    mRun = true;
                    mIsPlus = true;
                    mTickCount = 0;
                    AddOnUpdate(OnUpdate);
                }
            };
            plusTouch.OnPointerUpLisenter += (TouchEventComponent up, PointerEventData evt) =>
            {
                if (!mIsReady) return;
                if (mRun)
                {
                    mRun = false;
                    mIsPlus = false;
                    RemoveOnUpdate(OnUpdate);
                }
            };

            var minusTouch = mMinusButton.gameObject.AddComponent<TouchEventComponent>();
            minusTouch.OnPointerDownLisenter += (TouchEventComponent down, PointerEventData evt) =>
            {
                if (!mIsReady) return;
                OnMinusButton();
                if (!mRun)
                {
                    mRun = true;
                    mIsMinus = true;
                    mTickCount = 0;
                    AddOnUpdate(OnUpdate);
                }
            };
            minusTouch.OnPointerUpLisenter += (TouchEventComponent up, PointerEventData evt) =>
            {
                if (!mIsReady) return;
                if (mRun)
                {
                    mRun = false;
                    mIsMinus = false;
                    RemoveOnUpdate(OnUpdate);
                }
            };

            // Checkout and close use plain clicks, with no hold behaviour.
            mCheckoutButton.onClick.AddListener(OnCheckout);

            mCloseButton.onClick.AddListener(OnClose);
        }

        public override void Destroy()
        {
            // Unregisters OnUpdate first, so the per-frame callback cannot run on a destroyed
            // panel.
            RemoveUpdate();

            mShopMenu.RemoveListener(ShopMenuPanel.EVENT_TRADE, OnSelectTrade);
            mShopMenu.RemoveListener(BaseUI.BaseUIPanel.EVENT_HIDE, OnHide);
            mShopInv.RemoveListener(ShopInventoryBoard.EVENT_SELECT, OnSelect);
            mShopInv.RemoveListener(ShopInventoryBoard.EVENT_DESELECT, OnDeselect);

            base.Destroy();
        }
        #endregion

        /// <summary>
        /// Completes a sell selection once the sell price arrives, which OnSelect requests through
        /// ShopSellPrice. It is ignored while the cart is hidden or when flag is false, so the cart
        /// stays not ready and checkout is blocked. With amount 1, the summary equals the unit
        /// price.
        /// </summary>
        public void OnShopSellOpen(bool flag, int price, bool stackable)
        {
            if (IsShow() == false)
                return;

            if (flag == false)
                return;

            mIsStackable = stackable;

            mPrice = price;

            mSummaryValue.text =
                mPriceValue.text = price.ToString("N0");
            mIsReady = true;
        }

        #region Events
        /// <summary>
        /// arguments[0] carries the TradeType. The cart is reset before showing so that it picks up
        /// the matching buy or sell checkout sprites.
        /// </summary>
        private void OnSelectTrade(int evt, params object[] arguments)
        {
            mCurrentTradeType = (TradeType)arguments[0];
            DefaultCart();

            if (IsShow() == false)
                Show();
        }

        private void OnHide(int evt, params object[] arguments)
        {
            RemoveUpdate();
            Hide();
        }

        /// <summary>
        /// arguments[0] is the chosen slot. Values and any running hold are cleared first, so a
        /// half-finished hold cannot change the new item's amount.
        /// </summary>
        private void OnSelect(int evt, params object[] arguments)
        {
            mCurrentSlot = (ShopInventorySlot)arguments[0];

            RemoveUpdate();
            ClearValue();

            if (mCurrentSlot == null)
                return;

            if (mCurrentSlot.ItemId <= 0)
            {
                DefaultCart();
                return;
            }

            //Icon
            ItemResource.Instance.LoadItemAsync(mCurrentSlot.ItemId, (ItemData item) =>
            {
                if (mCurrentSlot != null && mCurrentSlot.ItemId == item.Id)
                {
                    mIcon.sprite = item.Icon;
                    mName = item.Name;
                }
            });

            if (mCurrentTradeType == TradeType.BUY)
            {
                // An item with any crystal price is sold for crystals; otherwise gold is used. For
                // example, CrystalPrice 0 and GoldPrice 500 gives gold and a unit price of 500.
                mMoneyType = mCurrentSlot.CrystalPrice > 0 ? MoneyType.CRYSTAL : MoneyType.GOLD;

                Sprite icon;
                string summaryText;

                if (mMoneyType == MoneyType.CRYSTAL)
                {
                    icon = mPriceIcon.sprite = mSummaryIcon.sprite = UIResource.Instance.GetInterfaceSprite("GUI1_Icon_Crystal");

                    summaryText =
                        mPriceValue.text = mSummaryValue.text = mCurrentSlot.CrystalPrice.ToString("N0");

                    mPrice = mCurrentSlot.CrystalPrice;
                }
                else
                {
                    icon = mPriceIcon.sprite = mSummaryIcon.sprite = UIResource.Instance.GetInterfaceSprite("GUI1_Icon_Gold");

                    summaryText =
                        mPriceValue.text = mSummaryValue.text = mCurrentSlot.GoldPrice.ToString("N0");

                    mPrice = mCurrentSlot.GoldPrice;
                }

                mAmount = 1;
                mAmountValue.text = mAmount.ToString();

                // Only stackable items can have their amount raised above 1 when buying; see
                // ChangeAmount.
                mIsStackable = mCurrentSlot.IsStackable;

                mIsReady = true;
            }
            else if (mCurrentTradeType == TradeType.SELL)
            {
                //Price
                mPriceIcon.sprite = mSummaryIcon.sprite = UIResource.Instance.GetInterfaceSprite("GUI1_Icon_Gold");

                mMoneyType = MoneyType.GOLD;

                mAmount = 1;
                mAmountValue.text = mAmount.ToString();

                // The price is not known here; the response is expected through OnShopSellOpen,
                // and mIsReady stays false until then.
                cPacket.ShopSellPrice(mCurrentSlot.ItemId);
            }

            mPriceIcon.enabled = mSummaryIcon.enabled = true;
        }

        private void OnDeselect(int evt, params object[] arguments)
        {
            RemoveUpdate();
            ClearValue();
            DefaultCart();
        }

        /// <summary>
        /// Puts the cart into its empty state and picks the checkout button sprites for the current
        /// trade type.
        /// </summary>
        public void DefaultCart()
        {
            mIcon.sprite = UIResource.Instance.GetInterfaceSprite("icon_shop_press");
            mAmountValue.text = "--";

            mPriceValue.text = "--";
            mSummaryValue.text = string.Empty;

            // SpriteState is a struct, so it is copied, edited and assigned back; editing the
            // property in place would have no effect.
            var checkoutSpriteState = mCheckoutButton.spriteState;
            if (mCurrentTradeType == TradeType.BUY)
            {
                mCheckoutImage.sprite = UIResource.Instance.GetInterfaceSprite("Button_Shop_Buy");
                checkoutSpriteState.pressedSprite = UIResource.Instance.GetInterfaceSprite("Button_Shop_Buy_Press");
            }
            else if (mCurrentTradeType == TradeType.SELL)
            {
                mCheckoutImage.sprite = UIResource.Instance.GetInterfaceSprite("Button_Shop_Sell");
                checkoutSpriteState.pressedSprite = UIResource.Instance.GetInterfaceSprite("Button_Shop_Sell_Press");
            }

            mCheckoutButton.spriteState = checkoutSpriteState;

            mPriceIcon.enabled = mSummaryIcon.enabled = false;

            // Clearing the slot makes plus, minus and checkout return early until a new slot is
            // selected.
            mCurrentSlot = null;
        }

        private void RemoveUpdate()
        {
            if (mRun)
                RemoveOnUpdate(OnUpdate);
        }

        private void ClearValue()
        {
            mIsReady = false;

            mIsStackable = false;

            mName = string.Empty;
            mAmount = 0;
            mPrice = 0;
        }

        /// <summary>
        /// Applies a step only if the new amount stays within range. For buys, the item must be
        /// stackable and the total must fall between 1 and 99; for sells, it must fall between 1
        /// and the owned ItemAmount. With maximum set, a valid step jumps to the bound instead. For
        /// example, buying with 5 units, +1 becomes +94 and the amount reaches 99, while -1 becomes
        /// -4 and the amount reaches 1. An out-of-range step does nothing. The summary is amount
        /// times unit price, so 3 × 250 shows 750.
        /// </summary>
        private void ChangeAmount(int value, bool maximum = false)
        {
            if ((mCurrentTradeType == TradeType.BUY && mIsStackable && ((mAmount + value) > 0 && (mAmount + value) <= 99)) ||
                (mCurrentTradeType == TradeType.SELL && ((mAmount + value) > 0 && (mAmount + value) <= mCurrentSlot.ItemAmount)) )
            {
                if (value == 1 && maximum)
                {
                    if (mCurrentTradeType == TradeType.BUY)
                        value = (99 - mAmount);
                    else if (mCurrentTradeType == TradeType.SELL)
                        value = (mCurrentSlot.ItemAmount - mAmount);
                }
                else if (value == -1 && maximum)
                    value = -(mAmount - 1);

                mAmount += value;

                mAmountValue.text = mAmount.ToString();
                mSummaryValue.text = (mAmount * mPrice).ToString("N0");
            }
        }

        //กดมากขึ้น
        private void OnPlusButton()
        {
            // The click sound plays even when no slot is selected.
            mMap.OnSoundActive(1003);
            if (mCurrentSlot == null)
                return;

            ChangeAmount(1);
        }

        //กดน้อยลง
        private void OnMinusButton()
        {
            mMap.OnSoundActive(1003);

            if (mCurrentSlot == null)
                return;

            ChangeAmount(-1);
        }

        /// <summary>
        /// Rejects checkout without a ready, real item. For buys, it also compares the total with
        /// the balance: crystals come from the account and gold comes from the shop menu. Otherwise
        /// it opens the confirmation dialog, which carries the item, amount, currency and total.
        /// </summary>
        private void OnCheckout()
        {
            if (mCurrentSlot == null || !mIsReady)
                return;

            if (mCurrentSlot.ItemId <= 0)
                return;

            // amount × unit price, the same total shown in mSummaryValue.
            int summaryValue = (mAmount * mPrice);
            if (mCurrentTradeType == TradeType.BUY)
            {
                if (mMoneyType == MoneyType.CRYSTAL)
                {
                    if (summaryValue > this.GetScene<MapScene>().GetAccount().Crystal)
                    {
                        AlertPanel.AlertShow(2, "คำเตือน", "คุณมีคริสตัลไม่พอ", true, false);
                        return;
                    }
                }
                else
                {
                    if (summaryValue > mShopMenu.Gold)
                    {
                        AlertPanel.AlertShow(2, "คำเตือน", "คุณมีเงินไม่พอ", true, false);
                        return;
                    }
                }
            }

            string alertTitle = string.Empty;
            string alertText = string.Empty;

            if (mCurrentTradeType == TradeType.BUY)
            {
                mMap.OnSoundActive(1009);

                alertTitle = "ยืนยันการซื้อ";
                alertText = "คุณต้องการซื้อ \"" + mName + "\" ใช่หรือไม่";
            }
            else if (mCurrentTradeType == TradeType.SELL)
            {
                mMap.OnSoundActive(1009);
                alertTitle = "ยืนยันการขาย";
                alertText = "คุณต้องการขาย \"" + mName + "\" ใช่หรือไม่";
            }

            mAlert.AlertShow(alertTitle, alertText,
                mCurrentSlot.ItemId, mAmount, mMoneyType, summaryValue,
                (int pevt, object[] pargs) =>
                {
                    mAlert.Hide();
                    if (((bool)pargs[1]) == false)
                    {
                        mMap.OnSoundActive(1001);
                        return;
                    }

                    if (mCurrentTradeType == TradeType.BUY)
                    {
                        mMap.OnSoundActive(1008);
                        
                        // The buy request takes the item's position in the menu's shop list,
                        // looked up by item id, rather than the slot index on the board.
                        int shopIndex = mShopMenu.ShopItemList.FindIndex(shop => shop.ItemId == mCurrentSlot.ItemId);
                        
                        cPacket.ShopBuy(mMoneyType, shopIndex, mAmount);
                    }
                    else if (mCurrentTradeType == TradeType.SELL)
                    {
                        mMap.OnSoundActive(1007);
                        // Sells send the inventory position stored in the slot.
                        cPacket.ShopSell(mCurrentSlot.ItemIndex, mAmount);
                    }
                });
        }

        private void OnClose()
        {
            this.GetPanel<Game.OtherBundle.UI.Shop.ShopMenuPanel>().HidePanel();
        }

        #region Update
        /// <summary>
        /// Runs each frame while a button is held. Once more than one second has passed, it applies
        /// a single jump to the limit and then stops itself, so holding longer has no further
        /// effect.
        /// </summary>
        public void OnUpdate()
        {
            if (mRun)
            {
                mTickCount += Time.deltaTime;
                if (mTickCount > 1f)
                {
                    if (((mIsPlus == true) && (mIsMinus == false)))
                    {
                        ChangeAmount(1, true);
                    }
                    else if (((mIsPlus == false) && (mIsMinus == true)))
                    {
                        ChangeAmount(-1, true);
                    }

                    mRun = false;
                    mIsPlus = false;
                    mIsMinus = false;

                    RemoveOnUpdate(OnUpdate);
                }
            }
        }
        #endregion
        #endregion

    }
}
