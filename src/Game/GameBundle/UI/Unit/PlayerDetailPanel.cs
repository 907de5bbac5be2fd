/*
 * Shows another player's profile: name, job, gender, level, marriage status, currency,
 * introduction and a rendered avatar. LoadPlayerStatus sends a StatusDetail request stamped with
 * the current tick count, and the packet binder set up in Init routes the reply to
 * OnStatusDetailComplete. Only a reply carrying the latest stamp is applied. The avatar is built
 * asynchronously from a temporary Player, so the stamp and the panel's visibility are checked
 * again before the image is swapped in. Destroy clears the binder and the avatar image.
 */
using System;
using BaseUI;
using Game.GameBundle.Controller;
using Game.GameBundle.Scene;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Network;
using Game.GameBundle.DataModel.Player;
using Service;
using UnityEngine;
using UnityEngine.UI;
using BaseGame;

namespace Game.GameBundle.UI.Unit
{
	public class PlayerDetailPanel : BaseUIPanel
	{
		[UIPath ("PlayerDetail/PlayerNameText")]
		private Text mPlayerNameText;

		[UIPath ("PlayerDetail/GuildText")]
		private Text mGuildText;

		[UIPath ("PlayerDetail/GuildText/Icon")]
		private Image mGuildIcon;

		[UIPath ("PlayerDetail/AvatarSlot/Point")]
		private GameObject mViewPoint;

		[UIPath ("PlayerDetail/AvatarSlot/Loading")]
		private GameObject mAvatarLoading;

		[UIPath ("PlayerDetail/JobIcon")]
		private Image mJobIcon;
		[UIPath ("PlayerDetail/GenderIcon")]
		private Image mGenderIcon;

		[UIPath ("PlayerDetail/LevelText")]
		private Text mLevelText;

		[UIPath ("PlayerDetail/StatusText")]
		private Text mMarriageStatusText;

		[UIPath ("PlayerDetail/CrystalText")]
		private Text mCrystalText;

		[UIPath ("PlayerDetail/GoldText")]
		private Text mGoldText;

		[UIPath ("AboutMe/TextArea/Text")]
		private Text mIntroductionText;

		[UIPath ("AboutMe/CloseButton")]
		private Button mCloseButton;

		private int mId;
		private JobID mJob;
		private int mLevel;
		private Gender mGender;

		private PacketController cPacket;
		private PacketBinder mPacketBinder;
		private PlayerImage mPlayerImage;

		/// <summary>
		/// Stamp of the most recent request. Replies and avatar callbacks with a different LoadId
		/// are dropped.
		/// </summary>
		private int mCurTickCount;

		public override void Init (params object[] arguments)
		{
			var mPEvt = cPacket.GetPacketEvent ();
			mPacketBinder = cPacket.CreateBinder ();
			mPacketBinder.Add<Action<PacketStatusDetail>> ("StatusDetail", mPEvt.StatusDetail, OnStatusDetailComplete);

			mCloseButton.onClick.AddListener (()=>{
				Hide();
			});
		}

		public override void Destroy ()
		{
			mPacketBinder.Clear ();

			if (mPlayerImage != null) {
				mPlayerImage.Destory ();
			}

			base.Destroy ();
		}

		public override void Hide ()
		{
			base.Hide ();
		}

		public void LoadPlayerStatus (int id)
		{
			// Calling this again before the reply arrives supersedes the earlier request, since
			// only the newest stamp is accepted.
			mCurTickCount = Environment.TickCount;
			cPacket.StatusDetail (mCurTickCount, id);
		}

		private void OnStatusDetailComplete (PacketStatusDetail data)
		{
			if (mCurTickCount != data.LoadId) {
				return;
			}
			// The old avatar is hidden right away, so a stale image is not shown next to the new
			// player's data.
			if (mPlayerImage != null) {
				mPlayerImage.Object.SetActive (false);
			}
			mId = data.Id;
			Name = data.Name;
			Gender = data.Gender;
			Job = data.Job;
			Level = data.Level;
			Gold = data.Gold;
			Crystal = data.Crystal;
			MarriedStatus = data.MarriedStatus;
			AboutMe = data.AboutMe;

			// Guild widgets are hidden here, and nothing in this reply fills them.
			mGuildIcon.gameObject.SetActive (false);
			mGuildText.gameObject.SetActive (false);

			Show ();
			mAvatarLoading.SetActive (true);

			// This temporary Player exists only to render the avatar and is destroyed on both
			// paths of the Apply callback.
			var mPlayer = new Player(data.Id);
			mPlayer.Gender = Gender;
			mPlayer.View.Appearance.SetBodySkin ("default", data.Appearance.HeadColor);
			mPlayer.View.Appearance.SetView (data.Appearance);
			mPlayer.View.Equipment.SetView (data.Equipment);
			mPlayer.View.Apply (() => {
                
				// Apply completes later, so if a newer request was made or the panel was hidden by
				// then, this result is discarded.
				if (mCurTickCount != data.LoadId || !IsShow()) {
					mPlayer.Destroy ();
					return;
				}

				if (mPlayerImage != null) {
					mPlayerImage.Destory ();
				}

				// The previous image was destroyed just above. The new one is parented to the view
				// point and scaled by 1.8.
				mPlayerImage = mPlayer.Spine.ToImage (true, true);
				mPlayerImage.SetParent (mViewPoint);
				mPlayerImage.SetScale (1.8f, 1.8f);
				mPlayer.Destroy ();

				mAvatarLoading.SetActive (false);
				mPlayerImage.Object.SetActive (true);
			});
		}

		public string Name {
			get { 
				return mPlayerNameText.text;
			}
			set {
				mPlayerNameText.text = value;
			}
		}

		public int Level {
			get { 
				return mLevel;
			}
			set {
				mLevel = value;
				// For example, level 12 shows as "LV.12".
				mLevelText.text = "LV." + mLevel.ToString ();
			}
		}

		public JobID Job {
			get {
				return mJob;
			}
			set {
				mJob = value;
				mJobIcon.sprite = UIResource.Instance.GetJobIcon (value);
			}
		}

		public Married MarriedStatus {
			set {
				// Values other than SINGLE and MARRIED leave the previous text in place.
				switch (value) {
				case Married.SINGLE:
					mMarriageStatusText.text = "โสด";
					break;
				case Married.MARRIED:
					mMarriageStatusText.text = "สมรส";
					break;
				}
			}
		}

		public Gender Gender {
			get { 
				return mGender;
			}
			set {
				mGender = value;
				switch (mGender) {
				case Gender.MALE:
					mGenderIcon.sprite = UIResource.Instance.GetInterfaceSprite ("icon_84");
					break;
				case Gender.FEMALE:
					mGenderIcon.sprite = UIResource.Instance.GetInterfaceSprite ("icon_68");
					break;
				}
			}
		}

		public int Gold {
			set {
				// N0 adds group separators without decimals; 1234567 becomes 1,234,567 under a
				// comma-grouping culture.
				mGoldText.text = value.ToString ("N0");
			}
		}

		public int Crystal {
			set {
				mCrystalText.text = value.ToString ("N0");
			}
		}

		public string AboutMe {
			set {
				mIntroductionText.text = value;
			}
		}
	}
}
