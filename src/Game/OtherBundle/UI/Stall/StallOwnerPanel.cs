using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using BaseGame;
using BaseUI;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.Scene;
using Game.OtherBundle.DataModel.Stall;

namespace Game.OtherBundle.UI.Stall
{
	/// <summary>
	/// Stall owner panel.
	/// </summary>
	public class StallOwnerPanel : BaseUIPanel {
		#region Event
		public const int EVENT_GET_REVENUE = 10;
		public const int EVENT_STALL_LIKE = 11;
		#endregion

		#region UI Widget
		//Shop owner panel
		[UIPath("Header/Text")]
		private Text mHeaderText;
		[UIPath("AvatarImage/Point")]
		private GameObject mViewPoint;
		[UIPath("AvatarImage/RateToggle")]
		private Toggle mRateToggle;
		[UIPath("AvatarImage/Loading")]
		private GameObject mLoading;

		//shop detail
		[UIPath("ShopDetail")]
		private GameObject mShopDetail;
		[UIPath("ShopDetail/Text")]
		private Text mDetailText;
		[UIPath("ShopDetail/BackButton")]
		private Button mBackButton;

		//owner detail
		[UIPath("OwnerDetail")]
		private GameObject mOwnerDetail;
		[UIPath("OwnerDetail/NameText")]
		private Text mPlayerNameText;
		[UIPath("OwnerDetail/ClassText")]
		private Text mPlayerClassText;
		[UIPath("OwnerDetail/Item/Text")]
		private Text mItemAmountText;
		[UIPath("OwnerDetail/Viewer/Text")]
		private Text mTotalViewText;
		[UIPath("OwnerDetail/Rating/Text")]
		private Text mTotalRatingText;
		[UIPath("OwnerDetail/GetMoneyButton")]
		private Image mGetMoneyButtonImage;
		[UIPath("OwnerDetail/GetMoneyButton")]
		private Button mGetMoneyButton;
		[UIPath("OwnerDetail/GetMoneyButton/AmountText")]
		private Text mMoneyAmountText;
		[UIPath("OwnerDetail/ShopDetailButton")]
		private Button mShopDetailButton;
		#endregion
		
		private StallMenuPanel mStallMenuPanel;

		private StallItemPanel mStallItemPanel;

		private int mCharId;

		private PlayerImage mPlayerImage;

		public override void Init (object[] arguments)
		{
			// The counters are reset to zero here and again in SetupDetail.
			int value = 0;
			TotalRating = value;
			TotalView = value = 0;
			TotalItem = value = 0;

			mShopDetailButton.onClick.AddListener(ViewDetailToggle);
			mBackButton.onClick.AddListener(ViewDetailToggle);
			mGetMoneyButton.onClick.AddListener(() => { Dispatch(EVENT_GET_REVENUE); });
			mRateToggle.onValueChanged.AddListener((bool flag) => { Dispatch(EVENT_STALL_LIKE, flag); });

			mStallMenuPanel = GetPanel<StallMenuPanel>();
			// Either the menu panel's shop or its chat opens this panel.
			mStallMenuPanel.AddListener(StallMenuPanel.EVENT_OPEN_STALL_SHOP, OnOpenPanel);
			mStallMenuPanel.AddListener(StallMenuPanel.EVENT_OPEN_STALL_CHAT, OnOpenPanel);
			mStallMenuPanel.AddListener(StallMenuPanel.EVENT_HIDE, (int evt, object[] args) => {
				Hide();
			});

			mStallItemPanel = GetPanel<StallItemPanel>();
			mStallItemPanel.AddListener(StallItemPanel.EVENT_STALL_ITEM_COUNT, (int evt, object[] args) => {
				TotalItem = (int) args[0];
			});
		}

		public override void Destroy ()
		{
			mStallMenuPanel.RemoveListener(StallMenuPanel.EVENT_OPEN_STALL_SHOP, OnOpenPanel);
			mStallMenuPanel.RemoveListener(StallMenuPanel.EVENT_OPEN_STALL_CHAT, OnOpenPanel);
			// A new lambda does not match the delegate added in Init.
			mStallMenuPanel.RemoveListener(StallMenuPanel.EVENT_HIDE, (int evt, object[] args) => {
				Hide();
			});
			mStallItemPanel.RemoveListener(StallItemPanel.EVENT_STALL_ITEM_COUNT, (int evt, object[] args) => {
				TotalItem = (int) args[0];
			});
			if (mPlayerImage != null)
				mPlayerImage.Destory();
			base.Destroy ();
		}

		private void OnOpenPanel (int evt, object[] arguments) {
			if (!IsShow()) Show();
		}

		private void ViewDetailToggle () {
			mShopDetail.SetActive(!mShopDetail.activeSelf);
			mOwnerDetail.SetActive(!mOwnerDetail.activeSelf);
		}

		/// <summary>
		/// Setups the detail.
		/// </summary>
		/// <param name="data">Data.</param>
		public void SetupDetail (StallData data) {
			// The owner sees stats, the revenue button and the close-stall button. Other players
			// see the shop text.
			if (GetScene<MapScene>().GetPlayer().Id == data.PlayerId)
			{
				mShopDetail.SetActive(false);
				mOwnerDetail.SetActive(true);
				mBackButton.gameObject.SetActive(true);
				mGetMoneyButton.gameObject.SetActive(true);
				GetPanel<StallMenuPanel>().SetCloseStallButton = true;
			}
			else
			{
				mShopDetail.SetActive(true);
				mOwnerDetail.SetActive(false);
				mBackButton.gameObject.SetActive(false);
				mGetMoneyButton.gameObject.SetActive(false);
				GetPanel<StallMenuPanel>().SetCloseStallButton = false;
			}

			int value = 0;
			TotalRating = value;
			TotalView = value = 0;
			TotalItem = value = 0;
			SetView(data);
		}

		private void SetView (StallData data) {
			mViewPoint.SetActive(false);
			mLoading.SetActive(true);
			// The old avatar image is removed before the new one is built.
			if (mPlayerImage != null)
				mPlayerImage.Destory();
			
			CharId = data.PlayerId;
			CharName = data.PlayerName;
			Job = data.Job.ToString();
			StallName = data.StallName;
			StallDetail = data.StallDetail;
			Player player = new Player(CharId);
			player.Gender = data.Gender;
			player.View.Appearance.SetBodySkin("default", data.Appearance.HeadColor);
			player.View.Appearance.SetView(data.Appearance);
			player.View.Equipment.SetView(data.Equipment);
			// Runs when the view is ready. The avatar is turned into an image at 2x scale and the
			// temporary player is destroyed, then the loading marker is swapped for the avatar.
			player.View.Apply(() => {
				mPlayerImage = player.Spine.ToImage(true, true);
				mPlayerImage.SetParent(mViewPoint);
				mPlayerImage.SetScale(2.0f, 2.0f);
				player.Destroy();
				mViewPoint.SetActive(true);
				mLoading.SetActive(false);
			});
		}

		/// <summary>
		/// Gets or sets the char ID.
		/// </summary>
		/// <value>The char ID.</value>
		public int CharId {
			set {
				mCharId = value;
			}
			get {
				return mCharId;
			}
		}

		/// <summary>
		/// Gets or sets the name of the char.
		/// </summary>
		/// <value>The name of the char.</value>
		public string CharName {
			set {
				mPlayerNameText.text = value;
			}
			get {
				return mPlayerNameText.text;
			}
		}

		/// <summary>
		/// Gets or sets the job.
		/// </summary>
		/// <value>The job.</value>
		public string Job {
			set {
				string tmp = value.ToString().ToLower();
				// Title-cases the job text, for example "WARRIOR" becomes "Warrior". First()
				// throws on an empty string.
				char initialChar = tmp.First();
				tmp = initialChar.ToString().ToUpper() + tmp.Substring(1);
				mPlayerClassText.text = tmp;
			}
			get {
				return mPlayerClassText.text;
			}
		}

		/// <summary>
		/// Gets or sets the name of the shop.
		/// </summary>
		/// <value>The name of the shop.</value>
		public string StallName {
			set {
				mHeaderText.text = value;
			}
			get {
				return mHeaderText.text;
			}
		}

		/// <summary>
		/// Gets or sets the shop detail.
		/// </summary>
		/// <value>The shop detail.</value>
		public string StallDetail {
			set {
				mDetailText.text = value;
			}
			get {
				return mDetailText.text;
			}
		}

		/// <summary>
		/// Gets or sets the total item.
		/// </summary>
		/// <value>The total item.</value>
		public int TotalItem {
			set {
				mItemAmountText.text = value.ToString("N0");
			}
			get {
				// Setters use N0, so a value of 1000 or more gets a group separator, such as
				// "1,000", which the number styles accept.
				return int.Parse (mItemAmountText.text, System.Globalization.NumberStyles.Number);
			}
		}

		/// <summary>
		/// Gets or sets the total view.
		/// </summary>
		/// <value>The total view.</value>
		public int TotalView {
			set {
				mTotalViewText.text = value.ToString("N0");
			}
			get {
				return int.Parse (mTotalViewText.text, System.Globalization.NumberStyles.Number);
			}
		}

		/// <summary>
		/// Gets or sets the total rating.
		/// </summary>
		/// <value>The total rating.</value>
		public int TotalRating {
			set {
				mTotalRatingText.text = value.ToString("N0");
			}
			get {
				return int.Parse (mTotalRatingText.text, System.Globalization.NumberStyles.Number);
			}
		}

		/// <summary>
		/// Gets or sets the revenue.
		/// </summary>
		/// <value>The revenue.</value>
		public int Revenue {
			set {
				mMoneyAmountText.text = value.ToString("N0");
				// No revenue shows a gray button that cannot be clicked. Any positive amount makes
				// it orange and clickable.
				if (value <= 0) {
					mGetMoneyButtonImage.sprite = Service.UIResource.Instance.GetInterfaceSprite ("button_gray_L");
					mGetMoneyButton.interactable = false;
				} else {
					mGetMoneyButtonImage.sprite = Service.UIResource.Instance.GetInterfaceSprite ("button_orange_L");
					mGetMoneyButton.interactable = true;
				}
			}
			get {
				return int.Parse (mMoneyAmountText.text, System.Globalization.NumberStyles.Number);
			}
		}
	}
}
