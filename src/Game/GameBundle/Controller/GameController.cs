/*
 * Top-level game controller that loads resource singletons in two stages, points the main camera's
 * follower, keeps the map's screen frame current and holds the chosen player's session data.
 * OnInit creates the system, UI and config resources. Run starts the PatcherScene, and the
 * LoadControllerLoadResource event then creates the remaining resources. OnListener registers
 * OnUpdate through AddOnUpdate. Appearance, equipment, gender, channel and slot are stored by
 * plain setters and read back through the get properties.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BaseGame;
using Libraries;
using Service;
using Game.GameBundle.Scene;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Monster;
using Game.GameBundle.DataModel.NPC;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.Map;
using Game.GameBundle.Network;
using Game.GameBundle.UI.Inventory;

namespace Game.GameBundle.Controller
{
	public class GameController : BaseController
	{
		int combo;

		public SceneController cScene;
		public PacketController cPacket;
		public MapController cMap;
		public PacketPlayerAppearance mAppearance;
		public PacketPlayerEquipment mEquip;
		public MapWorld cMapWorld;
		public int mChannel;
		public int mPlySlot;
		public Player p;
		public Monster m;
		public static NPC ply;
		public static Monster mon;
		public DataModel.Effect e;
		int dir;
		IEnumerator mPatcherRoutine;

		public Gender mPlyGender;
		public GameController(IBundle bd) : base(bd)
		{
		}

		public override void OnListener()
		{
			AddOnUpdate(OnUpdate);
			// SystemEvent.LoadControllerLoadResource triggers the game-data resources, which are
			// loaded only after patching completes.
			mBundle.AddListener((int)SystemEvent.LoadControllerLoadResource, OnPatcherComplete);
		}
		public override void OnInit()
		{
            new SystemResource();
            new UIResource();
            new ConfigResource();
        }
		/// <summary>
		/// Removing the listener at the end keeps a second event from creating the singletons
		/// again.
		/// </summary>
		void OnPatcherComplete(int evt, params object[] arguments){
				new MapResource();
                new SpineResource();
				new AppearanceResource();
				new EquipmentResource();
				new ItemResource();
				new MMOResource();
                new SoundResource();
                new FurnitureResource();
                new BuildingResource();
                new MaterialResource();
                new EmotionResource();
				mBundle.RemoveListener((int)SystemEvent.LoadControllerLoadResource, OnPatcherComplete);
		}


		/// <summary>
		/// Reuses the CameraFollower on the main camera or adds one, then passes parent, maxSpeed
		/// and maxFar to its Setting.
		/// </summary>
		public void CameraToGameObject(GameObject parent, float maxSpeed, float maxFar)
		{
			var follower = Camera.main.gameObject.GetComponent<CameraFollower>();
			if (follower == null)
				follower = Camera.main.gameObject.AddComponent<CameraFollower>();
			follower.Setting(parent, maxSpeed, maxFar, 64f);
		}
		/// <summary>
		/// Same as the overload above, with 5 for both maxSpeed and maxFar.
		/// </summary>
		public void CameraToGameObject(GameObject parent)
		{
			var follower = Camera.main.gameObject.GetComponent<CameraFollower>();
			if (follower == null)
				follower = Camera.main.gameObject.AddComponent<CameraFollower>();
			follower.Setting(parent, 5f, 5f, 64f);
		}
		/// <summary>
		/// Gives the follower a null target, adding the component first when the main camera lacks
		/// one.
		/// </summary>
		public void FreeCamera()
		{
			var follower = Camera.main.gameObject.GetComponent<CameraFollower>();
			if (follower == null)
				Camera.main.gameObject.AddComponent<CameraFollower>().Setting(null, 5f, 5f, 64f);
			else
				follower.Setting(null, 5f, 5f, 64f);
		}

		public void Run()
		{
			cScene.Create<PatcherScene>();
		}
		void OnUpdate()
		{
			if (SoundResource.Instance != null){
				SoundResource.Instance.checkFadeBGM();
 			}
			// The frame origin is the world point of viewport (0,0) moved back 200 units on each
			// axis, and its size is the viewport's world span plus 200. Example: corners at
			// (-480,-270) and (480,270) give x = -680, y = -470, width = 1160, height = 740.
			Vector2 tL = Camera.main.ViewportToWorldPoint(Vector2.zero);
            Vector2 bR = Camera.main.ViewportToWorldPoint(Vector2.one);

            MapSettings.SCREEN_FRAME.x      = tL.x-200;
            MapSettings.SCREEN_FRAME.y      = tL.y-200;
            MapSettings.SCREEN_FRAME.width  = (bR.x-tL.x)+200;
            MapSettings.SCREEN_FRAME.height = (bR.y-tL.y)+200;
        }


		public void Show()
		{
			cMap.Show();
		}

		public MapWorld getMapWorld
		{
			get { return cMapWorld; }
		}
		public MapController getMapController
		{
			get { return cMap; }
		}
		public void playerInfo(PacketPlayerAppearance Appearance ){
			mAppearance = Appearance;
		}
		public void Equip(PacketPlayerEquipment Equipment ){
			mEquip = Equipment;
		}
		public void playerGender(Gender Gender){
			mPlyGender = Gender;
		}

		public void channelInfo(int channel ){
			mChannel = channel;
		}

		public void plySlotInfo(int plySlot){
			mPlySlot = plySlot;
		}



		public PacketPlayerAppearance getAppearance
		{
			get { return mAppearance; }
		}
		public PacketPlayerEquipment getEquip
		{
			get { return mEquip; }
		}

		public int getChannel
		{
			get { return mChannel; }
		}

		public int getPlySlot
		{
			get { return mPlySlot; }
		}

		public Gender getGender
		{
			get { return mPlyGender; }
		}
		

		/// <summary>
		/// Resets each listed resource singleton, then asks Unity to unload assets nothing
		/// references; SoundResource and ConfigResource are not reset here.
		/// </summary>
		public void ClearResourceAsset(){
			AppearanceResource.Instance.Reset();
			EquipmentResource.Instance.Reset();
			ItemResource.Instance.Reset();
			MapResource.Instance.Reset();
			SpineResource.Instance.Reset();
			UIResource.Instance.Reset();
			MMOResource.Instance.Reset();
			SystemResource.Instance.Reset();
            FurnitureResource.Instance.Reset();
            BuildingResource.Instance.Reset();
            MaterialResource.Instance.Reset();
            EmotionResource.Instance.Reset();

            Resources.UnloadUnusedAssets();			
		}
	}

}
