using System;
using UnityEngine;
using UnityEngine.UI;
using BaseGame;                                  
using Game.GameBundle.Scene;
using Game.GameBundle.Network;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Item;
using Service;
using Libraries;
namespace Game.GameBundle.UI.CreateCharacter
{
	/// <summary>
	/// Character creation screen. It keeps a preview Player in sync with the appearance and colour
	/// panels and sends the finished character to the server.
	/// </summary>
	public class CreateCharacterPanel : BaseUI.BaseUIPanel
	{

		public Game.GameBundle.Controller.ServerController cServer;
    	public Game.GameBundle.Controller.SceneController cScene;
		private AppearanceCustomizePanel mAppPanel;
		private AppearanceColorPanel mColorPanel;
		
		[BaseUI.UIPath("NameInput")] private InputField mNameInput;
		[BaseUI.UIPath("NameInput/Icon")] private Image mIcon;
		[BaseUI.UIPath("Point")] private Transform mPoint;
		[BaseUI.UIPath("SaveButton")] private Button mSaveButton;
		[BaseUI.UIPath("RandomButton")] private Button mRandomButton;
		[BaseUI.UIPath("CancelButton")] private Button mCancelButton;
		[BaseUI.UIPath("RotateLeft")] private Button mRotateLeftButton;
		[BaseUI.UIPath("RotateRight")] private Button mRotateRightButton;
		[BaseUI.UIPath("Loading")] private GameObject mLoading;

		private Player mPlayer;
		private Action mReady;
        private PacketBinder mPacketBinder;
		private int mSlot;

		private ReadyCounter mRandReady;
		private Timer mTimer;

		private int mDirectionSpine;
		private int start = 0;
		private bool mFirst = true;

		public override void Create()
		{
			// The preview faces are 0, 2, 4 and 6. Each rotation moves by 2 and wraps, so 2
			// rotated right gives 0, and rotated right again gives 6.
			mDirectionSpine = 2;

			mPlayer = new Player(0);
			mPlayer.Object.transform.SetParent(mPoint);
			mPlayer.SortingLayerName = "UI";
			mPlayer.SortingOrder = 1000;
			mPlayer.Object.transform.localPosition = Vector3.zero;
			mPlayer.Object.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
			mPlayer.Info.Hide();

			mRandReady = new ReadyCounter();
			mRandReady.OnReady += OnFinishRandom;
		}

		public override void Init(object[] arguments)
		{
			Canvas canvasUIBalloon = Core.UIBalloon.GetComponent<Canvas>();
			canvasUIBalloon.renderMode = RenderMode.ScreenSpaceCamera;
			canvasUIBalloon.sortingOrder = 0;
			Canvas canvasUI = Core.UI.GetComponent<Canvas>();
			canvasUI.renderMode = RenderMode.ScreenSpaceCamera;
			canvasUI.sortingOrder = 0;
			Canvas canvasUILoading = Core.UILoading.GetComponent<Canvas>();
			canvasUILoading.renderMode = RenderMode.ScreenSpaceCamera;
			canvasUILoading.sortingOrder = 1;

			SoundResource.Instance.LoadConfigSound();

			// arguments[0] must be a boxed int slot number. It is later sent as a byte and saved
			// as the remembered character slot.
			mSlot = (int)arguments[0];

			mSaveButton.onClick.AddListener(CreatePlayer);
			mRandomButton.onClick.AddListener(Random);	
			mCancelButton.onClick.AddListener(BackToList);	
			mRotateRightButton.onClick.AddListener(RotateRight);
			mRotateLeftButton.onClick.AddListener(RotateLeft);
			
			mAppPanel = this.GetPanel<AppearanceCustomizePanel>();
			// Event 10 from the appearance panel is a gender change and 11 is a single part
			// change. The colour panel's 10 is a colour change.
			mAppPanel.AddListener(AppearanceCustomizePanel.EVENT_CHANGE_GENDER, OnChangeGender);
			mAppPanel.AddListener(AppearanceCustomizePanel.EVENT_CHANGE_APPEARANCE, OnChangeAppearance);

			mColorPanel = this.GetPanel<AppearanceColorPanel>();
			mColorPanel.AddListener(AppearanceColorPanel.EVENT_CHANGE_COLOR, OnChangeColor);

			PacketEvent packetEvent = cServer.GetPacketEvent();
			mPacketBinder = cServer.CreateBinder();
			mPacketBinder.Add<Action<int,string>>("CreatePlayer", packetEvent.CreatePlayer,OnCreatePlayer);
		}
		private void OnOpenOptionBar(int evt, object[] arguments)
		{
			Hide();
		}

		private void OnCloseOptionBar(int evt, object[] arguments)
		{
			Show();
		}

		public override void Destroy()
		{
			mPlayer.Destroy();
			mPacketBinder.Clear();
			mRandReady = null;

			base.Destroy();
		}

		private void CreatePlayer()
		{
			SoundResource.Instance.OnSoundActive(1004);

			// Nothing is sent until the player confirms. The UI stays locked from the send until
			// OnCreatePlayer unlocks it.
			AlertPanel.AlertShow((int)AlertType.YESNO, "ยืนยันรายการ", "ยืนยันการสร้างตัวละครใหม่", delegate(int pevt, object[] pargs) {
				AlertPanel.AlertHide();
				if (!(bool)pargs[1]){
					SoundResource.Instance.OnSoundActive(1001);
					return; 
				}
				SoundResource.Instance.OnSoundActive(1004);
				
				Core.LockUI();

				PacketCreatePlayer packet = new PacketCreatePlayer();
				// The cast to byte keeps only the low 8 bits, so slots above 255 wrap around.
				packet.slot = (byte)mSlot;
				packet.Name = mNameInput.text;
				packet.Gender = (byte)mPlayer.Gender;
				packet.Appearance = mPlayer.View.Appearance.GetPacket();
				
				cServer.CreatePlayer(packet);
			}, true, 3, false);
		}

		private void OnCreatePlayer(int errorCode, string message)
		{
			// The UI is unlocked on both success and failure. Any non-zero code shows the server
			// message and stays on this screen.
			Core.UnLockUI();

			if (errorCode != 0)
			{
				AlertPanel.AlertShow((int)AlertType.OK, "ผิดพลาด", message, true, false);
				return;
			}
			
			BackToList();
		}

		private void BackToList() {
			SoundResource.Instance.OnSoundActive(1001);
			SystemResource.Instance.SetConfig("character_slot", mSlot);
			SystemResource.Instance.SaveConfig();
			
			LoadingPanel.LoadingShow(delegate (int evt2, object[] args2) {
				cScene.Create<CharacterListScene>();
			}); 
		}

		public Player GetPlayer()
		{
			return mPlayer;
		}

		public void RandomReady()
		{
			mRandReady.Ready();
		}

		private void Random()
		{
			Core.LockUI();
			
			// Two Ready calls are expected, one from each panel's Random, which come back through
			// OnChangeAppearance and OnChangeColor. Only then does OnFinishRandom run.
			mRandReady.Count = 2;
			mRandReady.Start();
			
			mAppPanel.Random();
			mColorPanel.Random();
		}

		private void OnChangeGender(int evt, object[] arguments)
		{
			// The first call comes from initial setup and plays no sound. Only later gender
			// changes are audible.
			if(start == 1) 
				SoundResource.Instance.OnSoundActive(1005);
			start = 1;
			int[] views = GetPanel<AppearanceCustomizePanel>().GetViews();
			uint headColor = mColorPanel.GetColor(PlayerAppearanceColorType.HEAD);
			uint eyesColor = mColorPanel.GetColor(PlayerAppearanceColorType.EYES);
			uint hairColor = mColorPanel.GetColor(PlayerAppearanceColorType.HAIR);
			
			mPlayer.Gender = mAppPanel.GetGender();

			// Rebuilds every part, because a gender switch can make the current parts invalid.
			// views must hold at least 8 entries.
			mPlayer.View.Appearance.SetBodySkin("default", headColor);

			for (int i = 0, n = 8; i < n; i++)
			{
				switch ((PlayerAppearanceType)i)
				{
					case PlayerAppearanceType.HEAD:
						mPlayer.View.Appearance.SetView(i, views[i], headColor);
						break;
					
					case PlayerAppearanceType.EYES:
						mPlayer.View.Appearance.SetView(i, views[i], eyesColor);
						break;
					
					case PlayerAppearanceType.FRONT_HAIR:
					case PlayerAppearanceType.BACK_HAIR:
					case PlayerAppearanceType.EYEBROW:
					case PlayerAppearanceType.BEARD:
						mPlayer.View.Appearance.SetView(i, views[i], hairColor);
						break;
					
					default:
						mPlayer.View.Appearance.SetView(i, views[i]);
						break;
				}
			}

			// The first build hands its result to mReady. Later builds hide the preview behind the
			// loading marker until OnFinishChangeGender runs.
			if (mFirst)
			{
				mFirst = false;
				mPlayer.View.ApplyCreteCharacter(mPlayer.Gender, mReady);
			}
			else
			{
				mPoint.gameObject.SetActive(false);
				mLoading.SetActive(true);
				Core.LockUI();
				mPlayer.View.ApplyCreteCharacter(mPlayer.Gender, OnFinishChangeGender);
			}
			
		}

		private void OnFinishChangeGender()
		{
			mPoint.gameObject.SetActive(true);
			mLoading.SetActive(false);
			Core.UnLockUI();
		}

		private void OnChangeAppearance(int evt, object[] arguments)
		{
			SoundResource.Instance.OnSoundActive(1003);
			PlayerAppearanceType type = (PlayerAppearanceType)arguments[0];
			int id = (int)arguments[1];
			
			switch (type)
			{
				case PlayerAppearanceType.HEAD:
					mPlayer.View.Appearance.SetView(type, id, mColorPanel.GetColor(PlayerAppearanceColorType.HEAD));
					break;
				
				case PlayerAppearanceType.EYES:
					mPlayer.View.Appearance.SetView(type, id, mColorPanel.GetColor(PlayerAppearanceColorType.EYES));
					break;

				case PlayerAppearanceType.FRONT_HAIR:
				case PlayerAppearanceType.BACK_HAIR:
				case PlayerAppearanceType.EYEBROW:
				case PlayerAppearanceType.BEARD:
					mPlayer.View.Appearance.SetView(type, id, mColorPanel.GetColor(PlayerAppearanceColorType.HAIR));
					break;
				
				default:
					mPlayer.View.Appearance.SetView(type, id);
					break;
			}

			// While a randomise is in progress, each change only counts toward mRandReady, so the
			// preview is rebuilt once instead of once per panel.
			if (mRandReady.IsRunning)
				mRandReady.Ready();
			else
				UpdatePlayer();
		}

		private void OnChangeColor(int evt, object[] arguments)
		{
			SoundResource.Instance.OnSoundActive(1003);
			PlayerAppearanceColorType type = (PlayerAppearanceColorType)arguments[0];
			uint color = (uint)arguments[1];
			
			switch (type)
			{
				case PlayerAppearanceColorType.HEAD:
					mPlayer.View.Appearance.SetBodySkin("default", color);
					mPlayer.View.Appearance.SetColor(PlayerAppearanceType.HEAD, color);
					break;
				
				case PlayerAppearanceColorType.EYES:
					mPlayer.View.Appearance.SetColor(PlayerAppearanceType.EYES, color);
					break;
				
				case PlayerAppearanceColorType.HAIR:
					mPlayer.View.Appearance.SetColor(PlayerAppearanceType.FRONT_HAIR, color);
					mPlayer.View.Appearance.SetColor(PlayerAppearanceType.BACK_HAIR, color);
					mPlayer.View.Appearance.SetColor(PlayerAppearanceType.BEARD, color);
					mPlayer.View.Appearance.SetColor(PlayerAppearanceType.EYEBROW, color);
					break;
			}

			if (mRandReady.IsRunning)
				mRandReady.Ready();
			else
				UpdatePlayer();
		}

		public void UpdatePlayer()
		{
			Core.LockUI();
			mPlayer.View.Apply(Core.UnLockUI);
		}

		private void UpdatePlayerAfterRandom()
		{
				Core.LockUI();
				mPlayer.View.Apply(() => {
					Core.UnLockUI();
					mPoint.gameObject.SetActive(true);
					mLoading.SetActive(false);
				}); 
		}

		private void RefreshPlayerRandomColor()
		{
			int[] views = GetPanel<AppearanceCustomizePanel>().GetViews();
			uint headColor = mColorPanel.GetColor(PlayerAppearanceColorType.HEAD);
			uint eyesColor = mColorPanel.GetColor(PlayerAppearanceColorType.EYES);
			uint hairColor = mColorPanel.GetColor(PlayerAppearanceColorType.HAIR);

			for (int i = 0, n = 8; i < n; i++)
			{
				switch ((PlayerAppearanceType)i)
				{
					case PlayerAppearanceType.HEAD:
						mPlayer.View.Appearance.SetView(i, views[i], headColor);
						break;
					
					case PlayerAppearanceType.EYES:
						mPlayer.View.Appearance.SetView(i, views[i], eyesColor);
						break;
					
					case PlayerAppearanceType.FRONT_HAIR:
					case PlayerAppearanceType.BACK_HAIR:
					case PlayerAppearanceType.EYEBROW:
					case PlayerAppearanceType.BEARD:
						mPlayer.View.Appearance.SetView(i, views[i], hairColor);
						break;
					
					default:
						mPlayer.View.Appearance.SetView(i, views[i]);
						break;
				}
			}

			UpdatePlayerAfterRandom();
		}

		/// <summary>
		/// Applies the random parts, then waits 0.1 s and sets every part again with the current
		/// colours before applying a second time. The preview stays hidden until that second apply
		/// completes.
		/// </summary>
		private void OnFinishRandom()
		{
			mPoint.gameObject.SetActive(false);
			mLoading.SetActive(true);
			Core.LockUI();
			mPlayer.View.Apply(delegate () {
				Core.UnLockUI();	
				mTimer = AddTimer(0.1f, delegate (Timer timer, object[] arguments) {
					// The timer cancels itself here, so the refresh runs only once.
					mTimer.Destory();
					mTimer = null;
					RefreshPlayerRandomColor();
			  });	
			}); 
		}

		private void RotateRight()
		{
			SoundResource.Instance.OnSoundActive(1005);
			mDirectionSpine -= 2;
			if (mDirectionSpine < 0)
			{
				mDirectionSpine = 6;
			}
			mPlayer.Spine.SetDirection(mDirectionSpine);
		}

		private void RotateLeft()
		{
			SoundResource.Instance.OnSoundActive(1005);
			mDirectionSpine += 2;
			if (mDirectionSpine > 6)
			{
				mDirectionSpine = 0;
			}
			mPlayer.Spine.SetDirection(mDirectionSpine);
		}


	}
}
