/*
 * Runs the channel screen's character card: it shows the selected character's name, job, level,
 * HP, MP, gold and crystal, plus a rendered preview, and handles the Play, Change, Create and
 * Logout buttons. Init binds the server events LoadPlayerInfo, PlayerSlotAmount and JoinChannel,
 * and the packet event ActivePlayer. Joining runs as a chain. JoinChannel checks the channel
 * chosen in ChannelPanel and the configured slot, locks the UI and asks the server to join.
 * OnServerJoinChannel then either loads a movie scene or activates the player, and OnActivePlayer
 * resets the canvas sort orders and loads the MapScene. The UI lock taken at the start of that
 * chain is released on each failure path or once the player is active.
 */
using System;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.Network;
using UnityEngine;
using UnityEngine.UI;

using BaseGame;
using Settings;

using Service;
using Game.GameBundle.Scene;

namespace Game.GameBundle.UI.Channel
{
	public class ChannelCharacterInfoPanel : BaseUI.BaseUIPanel
	{
		public GameBundle bGame;
		public SceneController cScene;
		public ServerController cServer;
		public PacketController cPacket;
		public GameController cGame;
		[BaseUI.UIPath("CharacterImage")]
		private Image mCharacterImage;
		[BaseUI.UIPath("NameText")]
		private Text mName;
		[BaseUI.UIPath("JobText")]
		private Text mJob;
		[BaseUI.UIPath("JobText/LevelText")]
		private Text mLevel;
		[BaseUI.UIPath("JobImage")]
		private Image mJobImage;

		// bar hp and mp
		[BaseUI.UIPath("HpImage/Text")]
		private Text mHp;
		[BaseUI.UIPath("HpImage/HP")]
		private Text mHpImp;
		[BaseUI.UIPath("MpImage/Text")]
		private Text mMp;
		[BaseUI.UIPath("MpImage/MP")]
		private Text mMpImp;

		// button
		[BaseUI.UIPath("PlayButton")]
		private Button mPlayButton;
		[BaseUI.UIPath("ChangeButton")]
		private Button mChangeButton;
		[BaseUI.UIPath("LogoutButton")]
		private Button mLogOutButton;
		[BaseUI.UIPath("ViewPoint")]
		private GameObject mViewPoint;
		[BaseUI.UIPath("ViewPoint/Icon")]
		private GameObject mLoading;
		[BaseUI.UIPath("CreateCharaterButton")]
		private Button mCreateCharaterButton;

		//number character
		[BaseUI.UIPath("Number")]
		private Text mNumber;

		//gold and crystal
		[BaseUI.UIPath("Gold")]
		private GameObject mGoldObj;
		[BaseUI.UIPath("Crystal")]
		private GameObject mCrystalObj;
		[BaseUI.UIPath("Gold/Text")]
		private Text mGold;
		[BaseUI.UIPath("Crystal/Text")]
		private Text mCrystal;

		// image
		private PlayerImage mPlayerImage;
		/// <summary>
		/// Character slot read from the "character_slot" config in Init; -1 means none is
		/// configured, and JoinChannel refuses to proceed with it.
		/// </summary>
		private int mSlot;

		// other character
		private int mNumberCharacter;

		/// <summary>
		/// Both binders are kept so Destroy can unhook the handlers; without that, events could
		/// reach a destroyed panel.
		/// </summary>
		private PacketBinder mPacketBinder;
		private PacketBinder mServerBinder;
		
		private DataBindingBinder mDataBinder;

		public int Slot { get { return mSlot; }}

		public PlayerImage ViewPoint { get { return mPlayerImage; }}

		public override void Create()
		{
			mDataBinder = new DataBindingBinder ();
		}

		public override void Init(object[] arguments)
		{
			// Pairs the stored account's crystal count with this panel's Crystal property through
			// the data binder created in Create.
			Account account = mGameManager.GetStoreData<Account>("account");
			mDataBinder.Add(	() => account.Crystal,
				() => Crystal,
				DataBindingFlag.ONE
				);

			//SoundConfig
			SoundResource.Instance.LoadConfigSound();

			//set load
			SetCreateCharecter(false);
			mLoading.SetActive(false);

			// set button event
			mPlayButton.onClick.AddListener(JoinChannel);
			mChangeButton.onClick.AddListener(ChangeCharacter);
			mCreateCharaterButton.onClick.AddListener(ChangeCharacter);
			mLogOutButton.onClick.AddListener(LogOut);

			// set server receive packet
			PacketEvent serverRecvEvent = cServer.GetPacketEvent();
			// Each Add ties a named event on the server's packet event to a handler in this panel;
			// the generic type must match the handler's signature.
			mServerBinder = cServer.CreateBinder();
			mServerBinder.Add<Action<PacketPlayerSlot>>(
				"LoadPlayerInfo",
				serverRecvEvent.LoadPlayerInfo,
				OnLoadPlayerInfo
				);

			mServerBinder.Add<Action<int>>(
				"PlayerSlotAmount",
				serverRecvEvent.PlayerSlotAmount,
				OnPlayerSlotAmount
				);

			mServerBinder.Add<Action<bool, string, bool>>(
				"JoinChannel",
				serverRecvEvent.JoinChannel,
				OnServerJoinChannel
				);

			// set packet recieve
			PacketEvent packetRecvEvent = cPacket.GetPacketEvent();
			// ActivePlayer comes from the packet controller rather than the server controller, so
			// it needs its own binder.
			mPacketBinder = cPacket.CreateBinder();
			mPacketBinder.Add<Action<bool, string>>(
				"ActivePlayer",
				packetRecvEvent.ActivePlayer,
				OnActivePlayer
				);

			// set variables
			mSlot = Service.SystemResource.Instance.HasConfig("character_slot") ?
				Service.SystemResource.Instance.GetConfigInt("character_slot"):
					-1;

			SoundResource.Instance.LoadConfigSound();
		}

		// toggles between the character view and the create character button
		private void SetCreateCharecter(bool value)
		{
			// This is the inverse of value: the create-character button shows exactly when the
			// character details are hidden.
			bool otherValue = value ? false : true;
			mCharacterImage.gameObject.SetActive(value);
			mName.gameObject.SetActive(value);
			mJob.gameObject.SetActive(value);
			mLevel.gameObject.SetActive(value);
			mJobImage.gameObject.SetActive(value);
			mHp.gameObject.SetActive(value);
			mMp.gameObject.SetActive(value);
			mHpImp.gameObject.SetActive(value);
			mMpImp.gameObject.SetActive(value);
			mChangeButton.gameObject.SetActive(value);
			mViewPoint.gameObject.SetActive(value);
			mGoldObj.gameObject.SetActive(value);
			mCrystalObj.gameObject.SetActive(value);

			mCreateCharaterButton.gameObject.SetActive(otherValue);
		}

		/// <summary>
		/// Shows the character details, then builds a temporary Player from the slot packet and
		/// uses it only to render a preview image, destroying it once the image exists.
		/// </summary>
		private void OnLoadPlayerInfo(PacketPlayerSlot character)
		{
			SetCreateCharecter(true);

			
			//set player
			Player ply = new Player(character.Slot);
			ply.Gender = (Gender) character.Gender;
			ply.View.Appearance.SetBodySkin("default", character.Appearance.HeadColor);
			ply.View.Appearance.SetView(character.Appearance);
			ply.View.Equipment.SetView(character.Equipment);

			//set image data
			cGame.playerInfo (character.Appearance);
			cGame.playerGender (ply.Gender);

			// get job info to set player view
			JobData job = Service.MMOResource.Instance.GetJob(character.Job);

			// The name arrives as raw bytes and is decoded as UTF-8.
			mName.text = System.Text.Encoding.UTF8.GetString(character.Name);
			mJob.text = job.Name;
			mLevel.text = "Lv. " + character.Level.ToString();
			mJobImage.sprite = Service.UIResource.Instance.GetSmallJobIcon(job.Id);
			mHp.text = string.Format("{0} / {1}", character.Hp, character.MaxHp);
			mMp.text = string.Format("{0} / {1}", character.Mp, character.MaxMp);
			Gold = character.Gold;

			// check player view if have delete
			if(mPlayerImage != null)
			{
				// Any previous preview is destroyed first, so repeated loads leave only one image
				// under the view point.
				mPlayerImage.Destory();
			}

			// The UI stays locked and the loading icon stays visible until the Apply callback
			// below runs.
			Core.LockUI();

			//set Loading
			mLoading.SetActive(true);	

			//apply Player
			ply.View.Apply(()=>{
				//create image
				mPlayerImage = ply.Spine.ToImage(true, true);
				//set parent
				mPlayerImage.SetParent(mViewPoint);
				// The preview is parented to the view point and scaled 2.5x on both axes; after
				// that the temporary Player is no longer needed.
				mPlayerImage.SetScale(2.5f, 2.5f);
				ply.Destroy();
				//set Loading
				mLoading.SetActive(false);	
				Core.UnLockUI();
			});
		}

		// set number character
		private void OnPlayerSlotAmount (int Amount)
		{
			//change and set text number character
			mNumber.text = string.Format (Amount + "" + " / 3");
			// The label is the count over a fixed 3, so 2 shows "2 / 3"; the count is also stored
			// for the character list scene.
			mNumberCharacter = Amount;
		}

		/// <summary>
		/// Clearing both binders detaches all four network handlers registered in Init before the
		/// base panel is torn down.
		/// </summary>
		public override void Destroy ()
		{
			//destroy image
			if(mPlayerImage != null)
			{
				mPlayerImage.Destory();
			}

			mServerBinder.Clear();
			mPacketBinder.Clear();
			base.Destroy ();
		}

		/// <summary>
		/// Shared by the Change and Create buttons; both open the character list scene behind the
		/// loading screen.
		/// </summary>
		private void ChangeCharacter()
		{
			// Play Sound

			SoundResource.Instance.OnSoundActive(SoundConfigType.ButtonClickChannelMenu);
		
			LoadingPanel.LoadingShow(
				delegate(int evt2, object[] args2)
				{
					// Passes the latest slot count received in OnPlayerSlotAmount.
					cScene.Create<CharacterListScene>(mNumberCharacter); 
				}
				);
		}

		private void LogOut()
		{

			// Play Sound

			SoundResource.Instance.OnSoundActive(SoundConfigType.ButtonClickLogout);

			// The UI is locked before logging out; nothing in this panel unlocks it afterward.
			Core.LockUI();
			LoadingPanel.LoadingShow(
				delegate(int evt2, object[] args2)
				{
					cServer.Logout ();
				}
				);
		}

		private void JoinChannel()
		{
			// Play Sound

			SoundResource.Instance.OnSoundActive(SoundConfigType.ButtonClickChannelMenu);

			// Uses the selection held by ChannelPanel, which is null until a channel toggle is
			// picked and again after a refresh.
			ChannelChoice ch = GetPanel<ChannelPanel>().Channel;
			if(ch == null)
			{
				AlertPanel.AlertShow(AlertType.OK, "ผิดพลาด", "กรุณาเลือกชาแนล", true, false);
				return;
			}

			// An OK alert stops the join when no slot is configured, before any lock is taken.
			if(mSlot == -1)
			{
				AlertPanel.AlertShow(AlertType.OK, "ผิดพลาด", "กรุณาเลือกตัวละคร", true, false);
				return;
			}

			// Locked here and released only by OnServerJoinChannel or OnActivePlayer, on failure
			// or on activation.
			Core.LockUI();

			cGame.channelInfo (ch.Id);
			cServer.JoinChannel(ch.Id, mSlot);
		}

		/// <summary>
		/// On failure it shows the server's message and unlocks the UI. On success, a false
		/// playmovie loads the movie scene with the slot, and a true one records the slot and asks
		/// the packet controller to activate it.
		/// </summary>
		private void OnServerJoinChannel(bool success, string errorMessage, bool playmovie)
		{
			if(!success) 
			{
				AlertPanel.AlertShow(AlertType.OK, "ผิดพลาด", errorMessage, true, false);
				Core.UnLockUI();
				return;
			}

			//Play movie
			if(!playmovie)
			{
				LoadingPanel.LoadingShow(
					delegate(int evt2, object[] args2)
					{
						cScene.Create<MovieScene>("Cut02_7", mSlot); 
					}
					);
			}
			else
			{
				cGame.plySlotInfo(mSlot);
				cPacket.ActivePlayer(mSlot);
			}

		}

		/// <summary>
		/// Final step of joining: on success it unlocks the UI and, behind the loading screen,
		/// reorders the canvases and loads the MapScene.
		/// </summary>
		private void OnActivePlayer(bool success, string message)
		{
			if(!success)
			{
				AlertPanel.AlertShow(AlertType.OK, "ผิดพลาด", message, true, false);
				Core.UnLockUI();
				return;
			}

			SetCreateCharecter(true);
			cPacket.Wait (true);
			Core.UnLockUI();

			LoadingPanel.LoadingShow(
				delegate(int evt, object[] args)
				{
					// set sort balloon and ui 
					Canvas c1 = Core.UIBalloon.GetComponent<Canvas>();
					// All three canvases become screen-space overlays ordered balloon 0, UI 1,
					// loading 2, so loading draws on top and balloons draw beneath the UI.
					c1.renderMode = RenderMode.ScreenSpaceOverlay;
					c1.sortingOrder = 0;
					Canvas c2 = Core.UI.GetComponent<Canvas>();
					c2.renderMode = RenderMode.ScreenSpaceOverlay;
					c2.sortingOrder = 1;
					Canvas c3 = Core.UILoading.GetComponent<Canvas>();
					c3.renderMode = RenderMode.ScreenSpaceOverlay;
					c3.sortingOrder = 2;

					// End channel scene
					cScene.Create<MapScene>();
				});
		}

		/// <summary>
		/// The value lives only in the label text: the setter formats with thousands separators, so
		/// 1234567 becomes "1,234,567", and the getter strips the commas and parses the text back.
		/// </summary>
		public int Gold { 
			get 
			{
				return int.Parse(mGold.text.Replace(",", string.Empty));  
			}
			set 
			{
				mGold.text = value.ToString("#,0");
			}
		}

		/// <summary>
		/// Same text round-trip as Gold; this is the property the account's crystal value is paired
		/// with in Init.
		/// </summary>
		public int Crystal { 
			get 
			{
				return int.Parse(mCrystal.text.Replace(",", string.Empty)); 
			}
			set 
			{
				mCrystal.text = value.ToString("#,0");
			}
		}
	}
}
