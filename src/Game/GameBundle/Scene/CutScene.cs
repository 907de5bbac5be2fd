/*
 * Plays a scripted cut scene described by a JSON event file. Init decodes the file into a
 * SceneState that holds the list of [command, data] pairs, a cursor Position and an End, and it
 * maps each command name to a handler method. RunScript walks the list and invokes handlers until
 * one sets Wait. The completion events from the fade, image and announce panels, or a timer
 * callback, then clear Wait and resume from the saved Position. Handlers create and drive units,
 * move the camera, and show images, text, sounds and effects. They record units and objects in the
 * state's tables by key so later commands can find them. When the list ends, the skip button is
 * pressed or "end" runs, the scene rejoins the server channel. The join reply activates the player
 * slot, and that reply shows the loading panel, frees resources and switches to MapScene.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Game.GameBundle.Network;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel.Monster;
using Game.GameBundle.Map;
using Game.GameBundle.UI.CutScene;
using Game.GameBundle.UI;
using Game.GameBundle.DataModel;
using Game.GameBundle.UI.Community;
using Game.GameBundle.UI.Quest;
using BaseGame;
using Libraries;
using Facebook.Unity;
using Components;
using BaseUI;
using Game.OtherBundle.UI.Npc;
using Service;
using Spine.Unity;
using Game.GameBundle.DataModel.NPC;

namespace Game.GameBundle.Scene
{
	/// <summary>
	/// Scene that interprets one cut-scene script at a time. All script progress lives in mState,
	/// and most handlers read or write the shared map, unit and panel fields below.
	/// </summary>
	public class CutScene : BaseScene
	{
		private PacketBinder mServerBinder;
		public ServerController cServer;
		private int mSlot;
		private DataBuffer mSend;
		private TextAsset mEventRawData;
		private Player mOriginPlayer;
		/// <summary>
		/// Decoded root object of the event file; Init reads "name" and "scripts" from it.
		/// </summary>
		private Hashtable mEventData;
		/// <summary>
		/// Cursor and tables of the running script. Handlers receive this same object as their
		/// state argument, and timers capture it to resume later.
		/// </summary>
		public SceneState mState;
		/// <summary>
		/// Command name to handler. Keys must match the first element of each script entry exactly.
		/// </summary>
		private Dictionary<string, Action<SceneState, object>> mScriptCommand;
		private PacketController mPacket;
		private PacketBinder mPacketBinder;
		private PacketManager mChannelPacketManager;
		private PacketEvent packet;
		private PacketEvent mPacketEvent;
		private MapLayer mLayerUnit;
		private Dictionary<UnitType, UnitStore> mStores;
		public SceneController cScene;
		public GameController cGame;
		private ScreenImagePanel mScreenImagePanel;
		private ScreenAnnouncePanel mScreenAnnouncePanel;
		private ScreenFadePanel mScreenFadePanel;
		private ScreenCutscenePanel mScreenCutscenePanel;
		private GameObject mSoundEffect;
		private GameObject obj;
		/// <summary>
		/// Event id dispatched by OnSpawnUnit with the spawned unit as the only argument.
		/// </summary>
		public const int EVENT_UNIT_SPAWN = 30;
		private Hashtable mDataCreated;
		public PacketController cPacket;
		private MapController cMap;
		private MapController realMap;
		/// <summary>
		/// World that scriptCreate adds units to and effect placement reads tiles from;
		/// scriptChangemap replaces it.
		/// </summary>
		private MapWorld map;
		/// <summary>
		/// Unit currently being jumped; shared by JumpCutScene, JumpDistance, UpdateJump and
		/// UpdateTile, so a new jump replaces the one in progress.
		/// </summary>
		private BaseUnitMove mPlayer;
		private MapScene mapPly;
		public PacketPlayerAppearance mAppearance;
		public PacketPlayerEquipment mEquipment;
		public int mChannel;
		public GameController mGame;
		private Libraries.Starling.Image mAttachmentImage;
		private GameObject mAttachment;
		public Material AttachmentMaterial;
		public MeshRenderer attachRender;
		private DecorateData mData;
		private Libraries.Starling.Image mImage;
		private BaseUnit mObject;
		private NPCPopupPanel Ctalk;
		private ItemEquip[] mEquipment2;
		private PacketPlayerUpdateView mEquip;
		/// <summary>
		/// Offset added to the base unit ids of NPCs (70) and monsters (50) in scriptCreate; it is
		/// reset to 0 on skip and at the end.
		/// </summary>
		private int idCount;
		/// <summary>
		/// Once true, every later RunScript call returns at once, including calls from pending
		/// timers and panel events.
		/// </summary>
		private bool mSkipped;
		private Components.ControlMoveComponent cMove;
		/// <summary>
		/// Ground-position path of the current jump; its Time grows each frame in UpdateJump.
		/// </summary>
		private SyncControl mDash;
		private SyncControl mJump;
		/// <summary>
		/// Path of the rendered object during a jump, raised by the target tile's height.
		/// </summary>
		private SyncControl mDummy;
		/// <summary>
		/// Tile map of the jumping unit's map, cached by JumpDistance for UpdateTile.
		/// </summary>
		private MapTile mMapTile;
		public const int EVENT_LOAD_MAP_BEGIN = 10;
		public const int EVENT_LOAD_MAP = 11;
		public const int EVENT_CHANGE_MAP_BEGIN = 13;
		public const int EVENT_CHANGE_MAP_END = 14;
		public const int EVENT_PLAYER_UNSPAWN = 16;
		public const int EVENT_LOAD_CONFIG = 33;
		public const int EVENT_WARP = 34;

		/// <summary>
		/// Creates the panels this scene drives and keeps references to them; Init adds listeners
		/// to these fields, so this must have run before Init.
		/// </summary>
		public override void Panel ()
		{
			mScreenImagePanel = AddPanel<ScreenImagePanel>("cutscene", null);
			Ctalk = AddPanel<NPCPopupPanel>(null);
			mScreenFadePanel = AddPanel<ScreenFadePanel>("cutscene", null);
			mScreenAnnouncePanel = AddPanel<ScreenAnnouncePanel>("cutscene", null);
			mScreenCutscenePanel = AddPanel<ScreenCutscenePanel>("cutscene", null);
		}

		public CutScene(BaseGame.IGameManager gm): base(gm){
			
		}

		/// <summary>
		/// Expects arguments[0] to be the event file name as a string; a missing or non-string
		/// first argument throws before anything is set up.
		/// </summary>
		public override void Init (params object [] arguments)
		{
			Debug.Log ("Init cutscene");
			string eventName = (string)arguments [0];


			// Appearance, equipment, channel and slot of the real player are copied here.
			// scriptCreate uses them for the "myself" unit, and the channel join at the end uses
			// them.
			mAppearance = mGame.getAppearance;
			mEquipment = mGame.getEquip;
			mChannel = mGame.getChannel;
			mSlot = mGame.getPlySlot;

			// Each completion event clears Wait and resumes the script, which is what lets a
			// pausing command such as a fade or an image continue the list.
			mScreenImagePanel.AddListener (ScreenImagePanel.EVENT_FADE_COMPLETE, OnScreenImageComplete);
			mScreenFadePanel.AddListener (ScreenFadePanel.EVENT_FADE_COMPLETE, OnScreenFadeComplete);
			mScreenAnnouncePanel.AddListener (ScreenAnnouncePanel.EVENT_SHOW_TEXT_COMPLETE, OnScreenAnnounceComplete);
			mScreenCutscenePanel.AddListener (ScreenCutscenePanel.EVENT_SKIP, OnSkip);
			GetPanel<ScreenCutscenePanel>().Show();
			// A script entry whose command is not a key here throws KeyNotFoundException when
			// RunScript reaches it, unless the name starts with "//".
			mScriptCommand = new Dictionary<string, Action<SceneState, object>> ();
			mDataCreated = new Hashtable ();
			mState = new SceneState ();
			cMove = new Components.ControlMoveComponent ();

			mSoundEffect =  new GameObject ("SoundEffect");
			mSoundEffect.AddComponent<AudioSource> ();

			// Binder for game packets; scriptEndCutscene clears it.
			mPacketBinder = cPacket.CreateBinder ();
			packet = cPacket.GetPacketEvent();

			mScriptCommand ["create"] = scriptCreate;
			mScriptCommand ["wait"] = scriptWait;
			mScriptCommand ["waitplayer"] = scriptWaitPlayer;
			mScriptCommand ["move"] = scriptMove;
			mScriptCommand ["changemap"] = scriptChangemap;
			mScriptCommand ["announce"] = scriptAnnounce;
			mScriptCommand ["message"] = scriptMessage;
			mScriptCommand ["next_message"] = scriptNextMessage;
			mScriptCommand ["close_message"] = scriptCloseMessage;
			mScriptCommand ["camera"] = scriptCamara;
			mScriptCommand ["image"] = scriptImage;
			mScriptCommand ["image_move"] = scriptImageMove;
			mScriptCommand ["create_effect"] = scriptCreateEffect;
			mScriptCommand ["remove_image_move"] = scriptRemoveImageMove;
			mScriptCommand ["remove_image"] = scriptRemoveImage;
			mScriptCommand ["remove_avatar"] = scriptRemoveAvatar;
			mScriptCommand ["set_action_avata"] = scriptSetActionAvatar;
			mScriptCommand ["play_sound_bg"] = scriptPlaySoundBg;
			mScriptCommand ["stop_sound_bg"] = scriptStopSoundBg;
			mScriptCommand ["play_sound_effect"]= scriptPlaySoundEffect;
			mScriptCommand ["first_sibling"] = scriptFirstSibling;
			mScriptCommand ["last_sibling"] = scriptLastSibling;
			mScriptCommand ["show_tutorial"] = scriptShowTutorial;
			mScriptCommand ["end"] = scriptEndCutscene;
			mScriptCommand ["fade_effect"] = scriptFadeEffect;
			mScriptCommand ["object"] = scriptObject;
			mScriptCommand ["objectDestroy"] = scriptoOjectDestroy;
			mScriptCommand ["UnitMessage"] = scriptUnitMessage;
			mScriptCommand ["effectSpine"] = scriptEffectSpine;

			// Replies to JoinChannel go to OnServerJoinChannel, which continues the hand-off back
			// to the map.
			PacketEvent eventPacket = cServer.GetPacketEvent();
			mServerBinder = cServer.CreateBinder();
			mServerBinder.Add<System.Action<Boolean,String,Boolean>>("JoinChannel",eventPacket.JoinChannel,this.OnServerJoinChannel);
			// The channel left before the cut scene (MoviePanel.OnInGameCutScene) is answered while it plays; it is joined again at the end.
			mServerBinder.Add<System.Action>("LeaveChannel",eventPacket.LeaveChannel,delegate() {});
			// The reply to the ActivePlayer request sent from OnServerJoinChannel arrives here and
			// leads to OnActivePlayer.
			mPacketBinder.Add<System.Action<Boolean,String>>("ActivePlayer",packet.ActivePlayer,OnActivePlayer);

			// If no TextAsset exists at this path, Resources.Load returns null and reading .text
			// throws.
			mEventRawData = Resources.Load<TextAsset>("bundles/cutscene_bundle/event/"+eventName);
			// The file must be a JSON object with a string "name" and a "scripts" array whose
			// items are two-element arrays [command, data].
			mEventData = (Hashtable)JSON.JsonDecode (mEventRawData.text);
			mState.Name = (string)mEventData["name"];
			mState.Scripts = (ArrayList)mEventData["scripts"];
			mState.Position = 0;
			mState.UnitCreated = new Hashtable();
			mState.ObjectCreated = new Hashtable ();
			// Position runs from 0 up to End, the number of entries; RunScript treats Position ==
			// End as finished.
			mState.End = mState.Scripts.Count;

		}

		/// <summary>
		/// Shows names and hides HP bars for players and monsters, recolours party members, then
		/// dispatches EVENT_UNIT_SPAWN for every unit, whatever its type.
		/// </summary>
		private void OnSpawnUnit (BaseUnit unit)
		{
			switch (unit.Type) {
				case UnitType.PLAYER:
					Player ply = (Player)unit;
					ply.Info.ShowName (true);
					ply.Info.ShowHP (false);
					ChangeNameColor (ply);
					break;
				case UnitType.MONSTER:
					Monster mon = (Monster)unit;
					mon.Info.ShowName (true);
					mon.Info.ShowHP (false);
					break;
			}

			Dispatch (EVENT_UNIT_SPAWN, new object[]{unit});
		}

		/// <summary>
		/// Only players found in the party list get the party name colour; others keep their
		/// current colour.
		/// </summary>
		private void ChangeNameColor(Player ply)
		{
			CommunityPlayerListPanel partyPanel = GetPanel<CommunityPlayerListPanel>();
			if(partyPanel.FindPlayer(GroupType.PARTY, ply.Id))
			{
				ply.Info.NameColor(GroupType.PARTY);
			}
		}
		//###################----listener----#####################
		private void OnNextMessage (int evt, object[] arguments)
		{
			Debug.Log ("8");
			mState.Wait = false;
			RunScript (mState);
		}

		private void OnCloseMessage (int evt, object[] arguments)
		{
			Debug.Log ("9");
			mState.Wait = false;
			RunScript (mState);
		}

		private void OnScreenAnnounceComplete (int evt, object[] arguments)
		{
			Debug.Log ("10");
			mState.Wait = false;
			RunScript (mState);
		}
		#region skip
		/// <summary>
		/// Stops the script for good through mSkipped and removes the sound-effect object. It then
		/// rejoins the channel, and the reply leads on through OnServerJoinChannel to MapScene.
		/// </summary>
		private void OnSkip (int evt, object[] arguments)
		{
			Debug.Log ("OnSkip");
			mSkipped = true;
			idCount = 0;
			UnityEngine.Object.Destroy (mSoundEffect);
			UnityEngine.Object.Destroy (obj);
			cServer.JoinChannel(mChannel,cGame.getPlySlot);
		}
		#endregion
		private void OnScreenFadeComplete (int evt, object[] arguments)
		{
			Debug.Log ("11");
			mState.Wait = false;
			RunScript (mState);
		}

		private void OnScreenImageComplete (int evt, object[] arguments)
		{
			Debug.Log ("12");
			mState.Wait = false;
			RunScript (mState);
		}

		private void OnTutorialComplete (int evt, object[] arguments)
		{
			Debug.Log ("13");
			mState.Wait = false;
			RunScript (mState);
		}

		/// <summary>
		/// Starts the script from Position 0 as set in Init.
		/// </summary>
		public override void Run ()
		{
			Debug.Log ("14");
			Play ();
		}

		public void Play ()
		{
			Debug.Log ("15");
			RunScript (mState);
		}
		//###################----scriptevent----#####################
		public void scriptCreateEffect (SceneState state, object data)
		{
			Debug.Log ("201");
			Hashtable d = (Hashtable)data;
			string eft_name = (string)d["name"];
			string obj_key = (string)d["obj_key"];
			string key = (string)d["key"];
			float x = 0;
			float y = 0;

			if (d.Contains ("pos")) {
				ArrayList pos = (ArrayList)d ["pos"];
				x = (float)System.Convert.ToDouble (pos [0]);
				y = (float)System.Convert.ToDouble (pos [1]);
				mScreenImagePanel.ShowEffect (eft_name,obj_key, x, y,key);
			} else {
				mScreenImagePanel.ShowEffect (eft_name,obj_key, 0,
					0,key);
			}
		}
		/// <summary>
		/// Destroys the image the panel stored under key. Unity destroys it at the end of the
		/// frame, not immediately.
		/// </summary>
		public void scriptFadeEffect(SceneState state, object data){
			Debug.Log ("202");
			Hashtable d = (Hashtable)data;
			string key = (string)d["key"];
			UnityEngine.Object.Destroy(mScreenImagePanel.mImages[key]);
		}
		/// <summary>
		/// Only pauses the script. It stays paused until something clears Wait and calls RunScript
		/// again, such as run().
		/// </summary>
		public void scriptShowTutorial (SceneState state, object data)
		{
			Debug.Log ("203");
			state.Wait = true;
		}
		/// <summary>
		/// The request size is 2 bytes for the Int16 command plus size bytes that the caller must
		/// write into mSend afterwards.
		/// </summary>
		private void Reqeust (PacketCommand packet, int size = 0)
		{
			mSend = this.cServer.GetBufferSender ();

			cServer.Request (2 + size);
			mSend.WriteInt16 ((Int16)packet);
			Debug.Log ((Int16)packet);
		}
		/// <summary>
		/// Creates a unit from target, skin, id, pos [x, y], direction and equipment. The target is
		/// split on '_' and its second part is read, so it must contain an underscore. The first
		/// part picks the branch, and the whole target string becomes the key in UnitCreated that
		/// FindUnit and other commands use.
		/// </summary>
		public void scriptCreate (SceneState state, object data)
		{
			// The skip button appears only once a create command has run.
			this.GetPanel<ScreenCutscenePanel>().ShowSkip();
			Debug.Log ("204");
			BaseUnit unit = null;
			Hashtable d = (Hashtable)data;
			string target = (string)d ["target"];
			string[] arrTarget = target.Split('_');
			string type = arrTarget [0];
			string key = arrTarget [1];
			string skin = (string)d ["skin"];
			// For "myself" this is the unit id. For NPCs and monsters it is passed as AddUnit's
			// second argument, while the unit id is 70+idCount or 50+idCount. idCount is shared,
			// so a first NPC gets 70, a second 71, and a monster created after them gets 52.
			int id = Convert.ToInt32 (d ["id"]);

			ArrayList arrType1 = (ArrayList)d ["pos"];
			int direction = Convert.ToInt32 (d ["direction"]);
			int equipment = Convert.ToInt32 (d ["equipment"]);
			switch (type) {
				case "myself":
					Player player = map.AddUnit<Player> (id);
					player.Gender = mGame.getGender;
					player.View.Appearance.SetBodySkin ("default", mAppearance.HeadColor);
					player.View.Appearance.SetView (mAppearance);
					// Equipment 0 uses the player's real equipment, and 1 uses a fixed set chosen
					// by gender. Any other value leaves the equipment views unset.
					if (equipment == 0) {
						player.View.Equipment.SetView (mEquipment);
					} else if (equipment == 1) {
						if (player.Gender == DataModel.MMO.Gender.FEMALE) {
							player.View.Equipment.SetView (PlayerEquipmentType.UPPER, 6003, Color.clear);
							player.View.Equipment.SetView (PlayerEquipmentType.LOWER, 6005, Color.clear);
							player.View.Equipment.SetView (PlayerEquipmentType.GLOVE, 6006, Color.clear);
							player.View.Equipment.SetView (PlayerEquipmentType.SHOES, 6007, Color.clear);

						} else {
							player.View.Equipment.SetView (PlayerEquipmentType.UPPER, 6002, Color.clear);
							player.View.Equipment.SetView (PlayerEquipmentType.LOWER, 6004, Color.clear);
							player.View.Equipment.SetView (PlayerEquipmentType.GLOVE, 6006, Color.clear);
							player.View.Equipment.SetView (PlayerEquipmentType.SHOES, 6007, Color.clear);
						}
					}
					// Applies the appearance and equipment views set above; it must follow them.
					player.View.Apply(null);
					player.Info.NoStatusBar();
					player.createRigid ();
					// With constraints set to None, the body can move on both axes; freezeRotation
					// then stops it from rotating.
					player.getRigid.constraints = RigidbodyConstraints2D.None;
					player.getRigid.freezeRotation = true;
					player.WarpTo (Convert.ToInt32 (arrType1 [0]), Convert.ToInt32 (arrType1 [1]));
					mState.UnitCreated [target] = player;
					player.Direction = direction;
					break;
				case "npc":
					NPC npc = map.AddUnit<NPC> (70+idCount,id);
					idCount ++;
					npc.WarpTo (Convert.ToInt32 (arrType1 [0]), Convert.ToInt32 (arrType1 [1]));
					// Direction is set again inside the SetAppearance callback, so it applies once
					// that callback runs, as well as directly below.
					npc.SetAppearance (()=>{npc.Direction = direction;});
					npc.getRigid.constraints = RigidbodyConstraints2D.None;
					npc.getRigid.freezeRotation = true;
					mState.UnitCreated [target] = npc;
					npc.Direction = direction;
					break;
				case "mon":
					Monster mob = map.AddUnit<Monster> (50+idCount,id);
					idCount ++;
					mob.WarpTo (Convert.ToInt32 (arrType1 [0]), Convert.ToInt32 (arrType1 [1]));
					mob.Info.NoStatusBar();
					mob.Status.PhaseName = "default";
					mob.SetAppearance (()=>{mob.Direction = direction;});
					mob.createRigid ();
					mob.getRigid.constraints = RigidbodyConstraints2D.None;
					mob.getRigid.freezeRotation = true;
					mState.UnitCreated [target] = mob;
					mob.Direction = direction;
					break;
				// This creates nothing; placed objects come from the "object" command instead.
				case "object":
					break;
			}
			Debug.Log ("2040");
		}

		/// <summary>
		/// Removes the unit from the map, but its entry stays in UnitCreated, so FindUnit can still
		/// return it by the same key.
		/// </summary>
		private void scriptRemoveAvatar (SceneState state, object data){
			Debug.Log ("205");
			Hashtable d = (Hashtable)data;

			string target = (string)d ["target"];
			map.RemoveUnit((BaseUnit)state.UnitCreated[target]);
		}

		/// <summary>
		/// Every branch destroys the current map scene, builds mapName and re-reads map, so later
		/// create and effect commands act on the new world. It does not pause, so the next command
		/// runs in the same pass.
		/// </summary>
		public void scriptChangemap (SceneState state, object data)
		{
			Debug.Log ("206");
			Hashtable d = (Hashtable)data;
			string mapName = (string)d ["name"];
			string type = (string)d ["type"];

			if (type == "create") {
				if(mState.Map == null){
					cMap.Destroy ();
					cMap.CreateMapScene (mapName);
					map = cMap.GetMapWorld ();
					Debug.Log ("cmp Changemap map null");
				}else{
					cMap.Destroy ();
					map = new MapWorld(mapName);
					cMap.CreateMapScene (mapName);
					map = cMap.GetMapWorld ();
					Debug.Log ("cmp Changemap");
				}
			} else {
				cMap.Destroy ();
				cMap.CreateMapScene (mapName);
				map = cMap.GetMapWorld ();
				Debug.Log ("cmp Changemap");
			}
		}

		/// <summary>
		/// The data "type" picks the camera action. An unknown type does nothing, and the script
		/// continues.
		/// </summary>
		public void scriptCamara (SceneState state, object data)
		{
			Debug.Log ("200");
			Hashtable d = (Hashtable)data;
			string options = (string)d ["type"];
			uint color = 0;
			float time = 0;
			float t_wait = 0;
			ArrayList strP;
			ArrayList dstP;
			Vector3 sPos;
			Vector3 dPos;
			switch (options) {
				case "fade_in":
					// Color is a hexadecimal string parsed in base 16; for example, "FF0000FF"
					// becomes 0xFF0000FF. Without it, fade-in defaults to 0x000000FF and fade-out
					// to 0.
					color = d.Contains ("color") ? Convert.ToUInt32 ((string)d ["color"], 16) : 0x000000FF;
					time = d.Contains ("time") ? (float)System.Convert.ToDouble (d ["time"]) : 0;
					// The fade cases pause the script; OnScreenFadeComplete resumes it when the
					// fade panel reports completion. The first value passed is 1.0 for the two
					// fade-in cases and 0.0 for fade-out.
					state.Wait = true;
					mScreenFadePanel.ShowFade (new object[]{ 1.0f, time, color, options });

					break;
				case "fade_in_refect":
					color = d.Contains ("color") ? Convert.ToUInt32 ((string)d ["color"], 16) : 0x000000FF;
					time = d.Contains ("time") ? (float)System.Convert.ToDouble (d ["time"]) : 0;
					state.Wait = true;
					mScreenFadePanel.ShowFade (new object[]{ 1.0f, time, color, options });
					break;
				case "fade_out":
					color = d.Contains ("color") ? Convert.ToUInt32 ((string)d ["color"], 16) : 0x00000000;
					time = d.Contains ("time") ? (float)System.Convert.ToDouble (d ["time"]) : 0;
					state.Wait = true;
					mScreenFadePanel.ShowFade (new object[]{ 0.0f, time, color, options });
					break;
				case "shake_camera":
					float intensity = d.Contains ("shake_intensity") ? (float)System.Convert.ToDouble (d ["shake_intensity"]) : 1.0f;
					time = d.Contains ("time") ? (float)System.Convert.ToDouble (d ["time"]) : 0f;
					t_wait = d.Contains ("time_wait") ? (float)System.Convert.ToDouble (d ["time_wait"]) : 0;

					// Shake and move do not wait for their tween. Only time_wait pauses the
					// script, through scriptWait, so with time_wait 0 the next command starts
					// while the tween still runs.
					iTween.ShakePosition (Camera.main.gameObject, iTween.Hash ("x", intensity, "time", time));
					scriptWait (state, t_wait);
					break;
				case "move_camera":
					Debug.Log ("moveCamera");
					if (d.Contains ("start")) {

						strP = (ArrayList)d ["start"];
						// Start and dest keep the camera's current z; a missing start or dest uses
						// the current position.
						sPos = new Vector3 ((float)System.Convert.ToDouble (strP [0]), (float)System.Convert.ToDouble (strP [1]), Camera.main.transform.localPosition.z);
					} else {
						sPos = Camera.main.transform.localPosition;
					}

					if (d.Contains ("dest")) {
						dstP = (ArrayList)d ["dest"];
						dPos = new Vector3 ((float)System.Convert.ToDouble (dstP [0]), (float)System.Convert.ToDouble (dstP [1]), Camera.main.transform.localPosition.z);
					} else {
						dPos = Camera.main.transform.localPosition;
					}

					time = d.Contains ("time") ? (float)System.Convert.ToDouble (d ["time"]) : 0;
					t_wait = d.Contains ("time_wait") ? (float)System.Convert.ToDouble (d ["time_wait"]) : 0;
					// The camera is snapped to the start before tweening. For example, time 2 and
					// time_wait 2.5 move it for 2 seconds, and the next command runs at 2.5
					// seconds.
					Camera.main.transform.localPosition = sPos;

					iTween.MoveTo (Camera.main.gameObject, iTween.Hash ("islocal", true, "x", dPos.x,
						"y", dPos.y, "time", time));
					scriptWait (state, t_wait);
					break;
				case "chang_backgroud_color":
					// Ignores the data and always sets the background to black.
					Camera.main.backgroundColor = Color.black;
					break;
			}



		}

		/// <summary>
		/// Shows text with an optional hex color (default 0x000000FF), size (default 24), pos
		/// (default (0, 0)) and time. It pauses until the announce panel reports
		/// EVENT_SHOW_TEXT_COMPLETE.
		/// </summary>
		public void scriptAnnounce (SceneState state, object data)
		{
			Debug.Log ("207");
			Hashtable d = (Hashtable)data;

			string msg = (string)d ["message"];
			uint color = d.Contains ("color") ? Convert.ToUInt32 ((string)d ["color"], 16) : 0x000000FF;
			var type = (string)d ["type"];
			var size = d.Contains ("size") ? Convert.ToInt32 (d ["size"]) : 24;
			// The conditional mixes int and float, so t_wait is a float. A given "time" is rounded
			// to a whole number first: 2.7 becomes 3, while the default stays 3.5.
			var t_wait = d.Contains ("time") ? Convert.ToInt32 (d ["time"]) : (float)3.5;
			var effect = false;
			Vector2 p;
			p = new Vector2 ();
			if (d.Contains ("pos")) {
				ArrayList pos = (ArrayList)d ["pos"];
				p.x = (float)System.Convert.ToDouble (pos [0]);
				p.y = (float)System.Convert.ToDouble (pos [1]);
			}
			mState.Wait = true;
			mScreenAnnouncePanel.ShowAnnounce (new object[]{
				msg,
				size,
				p,
				t_wait,
				color,
				effect
			});
		}
		public void scriptAnnounceMore (SceneState state, object data)
		{
			Debug.Log ("208");
			Hashtable d = (Hashtable)data;

			string msg = (string)d ["message"];
			var size = d.Contains ("size") ? Convert.ToInt32 (d ["size"]) : 24;
			float x = 0;
			float y = 0;

			if (d.Contains ("pos")) {
				ArrayList pos = (ArrayList)d ["pos"];
				x = (float)System.Convert.ToDouble (pos [0]);
				y = (float)System.Convert.ToDouble (pos [1]);
			}
			mState.Wait = true;
		}
		public void scriptMessage (SceneState state, object data)
		{
			Debug.Log ("209");
			Hashtable d = (Hashtable)data;

			string msg = (string)d ["message"];
		}

		/// <summary>
		/// This and scriptCloseMessage only pause the script until Wait is cleared and RunScript
		/// runs again.
		/// </summary>
		public void scriptNextMessage (SceneState state, object data)
		{
			mState.Wait = true;
		}

		public void scriptCloseMessage (SceneState state, object data)
		{
			mState.Wait = true;
		}

		/// <summary>
		/// Plays the background sound named by "name" through the shared sound service.
		/// </summary>
		private void scriptPlaySoundBg (SceneState state, object data)
		{
			Debug.Log ("210");
			Hashtable d = (Hashtable)data;
			string filename = (string)d ["name"];
			Service.SoundResource.Instance.PlaySoundBG (filename);
		}

		private void scriptStopSoundBg (SceneState state, object data)
		{
			Debug.Log ("211");
			Service.SoundResource.Instance.StopSoundBG ();
		}

		/// <summary>
		/// Reorders the panel image named by "id"; in Unity UI the first sibling draws behind the
		/// others.
		/// </summary>
		private void scriptFirstSibling (SceneState state, object data)
		{
			Debug.Log ("212");
			Hashtable d = (Hashtable)data;
			string imageName = (string)d ["id"];

			mScreenImagePanel.FirstSibling(imageName);
		}

		/// <summary>
		/// Moving an image to the last sibling draws it above the other images in the panel.
		/// </summary>
		private void scriptLastSibling (SceneState state, object data)
		{
			Debug.Log ("213");
			Hashtable d = (Hashtable)data;
			string imageName = (string)d ["id"];

			mScreenImagePanel.LastSibling(imageName);
		}

		/// <summary>
		/// Keeps a pool of AudioSources on mSoundEffect. The first idle source is reused, and a new
		/// one is added only when every source is busy. For example, with two sounds playing, a
		/// third request adds a third source, so the pool grows to the largest number playing at
		/// once.
		/// </summary>
		private void scriptPlaySoundEffect (SceneState state, object data)
		{
			Debug.Log ("214");
			Hashtable d = (Hashtable)data;
			string soundname = (string)d ["name"];

			bool bPlaying = false;
			AudioSource[] audioSrc = mSoundEffect.GetComponents<AudioSource> ();
			for (int i = 0; i < audioSrc.Length; i++) {
				if (!audioSrc[i].isPlaying) {
					audioSrc[i].clip = SoundResource.Instance.LoadAudioClipEffect(soundname,null);
					audioSrc[i].Play();
					bPlaying = true;
					break;
				}
			}

			if (!bPlaying) {
				AudioSource newSrc = mSoundEffect.AddComponent<AudioSource> ();
				newSrc.clip = SoundResource.Instance.LoadAudioClipEffect(soundname,null);
				newSrc.Play ();
			}
		}

		/// <summary>
		/// The whole data value is the delay in seconds, as in ["wait", 1.5]. A value of 0 or less
		/// does not pause. Otherwise a timer clears Wait and resumes; if the scene was skipped
		/// meanwhile, RunScript returns at once.
		/// </summary>
		public void scriptWait (SceneState state, object data)
		{
			Debug.Log ("215");
			float time = (float)System.Convert.ToDouble (data);

			if (time <= 0) {
				return;
			}

			state.Wait = true;

			mGameManager.AddTimer (time, delegate(Timer timer, object[] args) {
				state.Wait = false;
				Debug.Log ("cmp scriptWait");
			    RunScript(state);
			});

		}

		/// <summary>
		/// Works like scriptWait, but it uses the AddTimer overload with a loop flag and destroys
		/// the timer in its callback when the timer's Interval is set, before resuming.
		/// </summary>
		public void scriptWaitPlayer (SceneState state, object data)
		{
			Debug.Log ("216");
			float time = (float)System.Convert.ToDouble (data);
			if (time <= 0) {
				return;
			}
			var loop_time = time < 0 ? true : false;
			state.Wait = true;

			mGameManager.AddTimer (time, loop_time, delegate(Timer timer, object[] args) {
				state.Wait = false;
				if(timer.Interval){
					timer.Destory ();
				}
				Debug.Log ("cmp scriptWaitPlayer");
				RunScript(state);
			});
		}

		/// <summary>
		/// Walks the unit stored under target to pos at a fixed SpeedInt of 1000; pos defaults to
		/// (0, 0). An unknown target is ignored. It does not pause, so later commands run while the
		/// unit walks.
		/// </summary>
		public void scriptMove (SceneState state, object data)
		{
			Debug.Log ("217");
			Hashtable d = (Hashtable)data;

			string type = (string)d ["type"];
			string target = (string)d ["target"];
			int x = 0;
			int y = 0;
			if (d.Contains("pos")) {
				ArrayList pos = (ArrayList)d["pos"];
				x = Convert.ToInt32 (pos [0]);
				y = Convert.ToInt32 (pos [1]);
			}
			BaseUnitMove unit = FindUnit (target);
			if (unit != null) {
				unit.TileMoving.SpeedInt = 1000;
				unit.TileMoving.MoveTo (x, y, -1, -1, 0);
			}
		}

		/// <summary>
		/// "type" must be a JSON boolean when present (default true), and pos defaults to (0, 0).
		/// It pauses until the image panel reports EVENT_FADE_COMPLETE.
		/// </summary>
		public void scriptImage (SceneState state, object data)
		{
			Debug.Log ("218");
			Hashtable d = (Hashtable)data;

			string key = (string)d ["name"];
			var option = d.Contains ("type") ? (bool)d ["type"] : true;
			float x = 0;
			float y = 0;
			if(d.Contains("pos")){
				ArrayList pos = (ArrayList)d["pos"];
				y = (float)System.Convert.ToDouble (pos [1]);
				x = (float)System.Convert.ToDouble (pos [0]);
			}
				
			state.Wait = true;
			mScreenImagePanel.ShowImage (key, x, y, option);

		}

		/// <summary>
		/// The data keys "type" and "key" are required, and the target position is read only from
		/// the key spelled "tragetPos". Positions default to (0, 0), time to 0 and set_native to
		/// true. It does not pause.
		/// </summary>
		public void scriptImageMove (SceneState state, object data)
		{
			Debug.Log ("219");
			Hashtable d = (Hashtable)data;

			string key = d.Contains ("name") ? (string)d ["name"] : string.Empty;
			string options = (string)d ["type"];
			string keyMove = (string)d ["key"];
			float time = d.Contains ("time") ? (float)System.Convert.ToDouble (d ["time"]) : 0;
			bool nv = d.Contains ("set_native") ? (bool)d ["set_native"] : true;
			float sx = 0;
			float sy = 0;
			float tx = 0;
			float ty = 0;
			if (d.Contains ("startPos")) {
				ArrayList sV = (ArrayList)d ["startPos"];
				sx = d.Contains ("startPos") ? (float)System.Convert.ToDouble (sV [0]) : 0;
				sy = d.Contains ("startPos") ? (float)System.Convert.ToDouble (sV [1]) : 0;
			}
			if (d.Contains ("tragetPos")) {
				ArrayList tV = (ArrayList)d ["tragetPos"];
				tx = d.Contains ("tragetPos") ? (float)System.Convert.ToDouble (tV [0]) : 0;
				ty = d.Contains ("tragetPos") ? (float)System.Convert.ToDouble (tV [1]) : 0;
			}



			mScreenImagePanel.CreateImageAndMove (key,keyMove, options, time, sx, sy, tx, ty,nv);
		}

		/// <summary>
		/// Removes the moving image created under the same key by scriptImageMove.
		/// </summary>
		public void scriptRemoveImageMove (SceneState state, object data)
		{
			Debug.Log ("210");
			Hashtable d = (Hashtable)data;
			string key = (string)d ["key"];

			mScreenImagePanel.RemoveImageMove (key);
		}

		/// <summary>
		/// Target must name a unit already created; an unknown target falls through to the Monster
		/// branch as null and throws. A missing numeric key reads as 0 through Convert.ToInt32, so
		/// an entry only needs the flag it uses and, for move or port, pos.
		/// </summary>
		private void scriptSetActionAvatar (SceneState state, object data)
		{
			Debug.Log ("211");
			Hashtable d = (Hashtable)data;

			string action = Convert.ToString (d ["action"]);
			int direction = Convert.ToInt32 (d ["direction"]);
			BaseUnitMove unit = FindUnit((string)d ["target"]);
			ArrayList pos = (ArrayList)d ["pos"];
			string frontBack = Convert.ToString (d ["frontBack"]);
			int port = Convert.ToInt32 (d ["Port"]);
			int idle = Convert.ToInt32 (d ["Idle"]);
			int move = Convert.ToInt32 (d ["Move"]);
			int moveSpeed = Convert.ToInt32 (d ["moveSpeed"]);
			int prepare = Convert.ToInt32 (d ["Prepare"]);
			int jump = Convert.ToInt32 (d ["Jump"]);
			int jumpDistance = Convert.ToInt32 (d ["jumpDistance"]);
			int actionId = Convert.ToInt32 (d ["ActionId"]);
			int death = Convert.ToInt32 (d ["Death"]);
			int castAlways = Convert.ToInt32 (d ["CastAlways"]);
			int castId = Convert.ToInt32 (d ["CastId"]);
			int skillId = Convert.ToInt32 (d ["SkillId"]);
			int atk = Convert.ToInt32 (d ["Atk"]);
			int wtype = Convert.ToInt32 (d ["WeaponType"]);
			int atkCom = Convert.ToInt32 (d ["AtkCombo"]);
			int hit = Convert.ToInt32 (d ["Hit"]);
			// A jump distance of 0 or a missing one is treated as 1 tile.
			if(jumpDistance==0)
			{
				jumpDistance = 1;
			}
			// The first matching flag wins, and the order differs by type. Players test Port
			// before Move 2, while NPCs and monsters test Move 2 first, so {"Move":2,"Port":1}
			// warps a player but makes an NPC run. With no flag set, the unit stops moving.
			if (unit is Player) {
				Player ply = (Player)unit;
				Debug.LogWarning ("playerrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrr");
				ply.Direction = direction;
				// Only players play the "action" state, and they play it before any flag is
				// checked.
				ply.Animation.GetAnimator().Play(action);
				if (move == 1) {
					ply.TileMoving.SpeedInt = moveSpeed;
					ply.TileMoving.MoveTo (Convert.ToInt32 (pos [0]), Convert.ToInt32 (pos [1]), -1, -1, 0);
				}else if (port == 1) {
					ply.WarpTo (Convert.ToInt32 (pos [0]), Convert.ToInt32 (pos [1]));
				}else if (move == 2) {
					ply.TileMoving.SpeedInt = moveSpeed;
					ply.TileMoving.RunTo (Convert.ToInt32 (pos [0]), Convert.ToInt32 (pos [1]), -1, -1, 0);
				} else if(idle == 1){
					ply.Animation.Idle ();
				}else if (prepare == 1) {
					// Prepare and CastAlways flip the current animator bool, so two such commands
					// in a row switch them back off.
					ply.Animation.GetAnimator().SetBool("Prepare",!ply.Animation.GetAnimator().GetBool("Prepare"));
				}else if (jump == 1) {
					JumpCutScene (jumpDistance, ply);
				}else if(actionId > 0){
				} else if (death == 1) {
					ply.Animation.GetAnimator().SetTrigger("Death");
				}else if (castAlways == 1) {
					ply.Animation.GetAnimator().SetBool("CastAlways",!ply.Animation.GetAnimator().GetBool("CastAlways"));
					ply.Animation.GetAnimator().SetTrigger("Idle");
				}else if (skillId > 0) {
					ply.Animation.GetAnimator().SetInteger("SkillId",skillId);
					ply.Animation.GetAnimator().SetTrigger("Skill");
				}else if (atk == 1) {
					ply.Animation.GetAnimator().SetInteger("WeaponType",wtype);
					ply.Animation.GetAnimator().SetInteger("AtkCombo",atkCom);
					ply.Animation.GetAnimator().SetTrigger("Atk");
				}else if (hit == 1) {
					ply.Animation.GetAnimator().SetTrigger("Hit");
				}else {
					ply.TileMoving.moveEnd();
					ply.Animation.StopMove();
				}
			} else if (unit is NPC) {
				NPC npc = (NPC)unit;
				npc.Direction = direction;
				if (move == 1) {
					npc.TileMoving.SpeedInt = moveSpeed;
					npc.TileMoving.MoveTo (Convert.ToInt32 (pos [0]), Convert.ToInt32 (pos [1]), -1, -1, 0);
				}else if (move == 2) {
					npc.TileMoving.SpeedInt = moveSpeed;
					npc.TileMoving.RunTo (Convert.ToInt32 (pos [0]), Convert.ToInt32 (pos [1]), -1, -1, 0);
				}else if (port == 1) {
					npc.WarpTo (Convert.ToInt32 (pos [0]), Convert.ToInt32 (pos [1]));
				}else if (idle == 1) {
					npc.Idle ();
				}else if (prepare == 1) {
					npc.getAnimator.SetBool("Prepare",!npc.getAnimator.GetBool("Prepare"));
				}else if (jump == 1) {
					JumpCutScene (jumpDistance, npc);
				}else if(actionId > 0){
				} else if (death == 1) {
					npc.getAnimator.SetTrigger("Death");
				}else if (castAlways == 1) {
					npc.getAnimator.SetBool("CastAlways",!npc.getAnimator.GetBool("CastAlways"));
					npc.getAnimator.SetTrigger("Idle");
				}else if (skillId > 0) {
					npc.getAnimator.SetInteger("SkillId",skillId);
					npc.getAnimator.SetTrigger("Skill");
				}else if (atk == 1) {
					npc.getAnimator.SetInteger("WeaponType",wtype);
					npc.getAnimator.SetInteger("AtkCombo",atkCom);
					npc.getAnimator.SetTrigger("Atk");
				}else if (hit == 1) {
					npc.getAnimator.SetTrigger("Hit");
				}else {
					npc.TileMoving.moveEnd();
					npc.StopMove();
				}
			} else {
				// Each monster action also ends tile movement and stops the move animation.
				Monster mon = (Monster)unit;
				mon.Direction = direction;
				if (move == 1) {
					mon.TileMoving.SpeedInt = moveSpeed;
					mon.TileMoving.MoveTo (Convert.ToInt32 (pos [0]), Convert.ToInt32 (pos [1]), -1, -1, 0);
				}else if (move == 2) {
					mon.TileMoving.SpeedInt = moveSpeed;
					mon.TileMoving.RunTo (Convert.ToInt32 (pos [0]), Convert.ToInt32 (pos [1]), -1, -1, 0);
				}else if (port == 1) {
					mon.WarpTo (Convert.ToInt32 (pos [0]), Convert.ToInt32 (pos [1]));
				}else if (idle == 1) {
					mon.Animation.Idle ();
					mon.TileMoving.moveEnd();
					mon.Animation.stopMove();
				}else if (jump == 1) {
					JumpCutScene (jumpDistance, mon);
				}else if (death == 1) {
					mon.Animation.Death ();
					mon.TileMoving.moveEnd();
					mon.Animation.stopMove();
				}else if (castAlways == 1) {
					mon.Animation.Cast(castId);
					mon.TileMoving.moveEnd();
					mon.Animation.stopMove();
				}else if (skillId > 0) {
					mon.Animation.Skill(skillId);
					mon.TileMoving.moveEnd();
					mon.Animation.stopMove();
				}else if (atk == 1) {
					mon.Animation.Attack();
					mon.TileMoving.moveEnd();
					mon.Animation.stopMove();
				}else if (hit == 1) {
					mon.Animation.Hit();
					mon.TileMoving.moveEnd();
					mon.Animation.stopMove();
				}else {
					mon.TileMoving.moveEnd();
					mon.Animation.stopMove();
				}
			}
		}

		/// <summary>
		/// Jumps the unit along its facing direction by up to jumpDis tiles and returns false
		/// without moving when no target tile is found. The ground position is lerped from its
		/// current point to the tile point over JUMP_TIME, and the rendered object is raised by
		/// tile Height * 16; for example, Height 2 lifts it 32. UpdateJump is then run every frame.
		/// </summary>
		public bool JumpCutScene (int jumpDis, BaseUnitMove unit)
		{
			mPlayer = unit;
			Tile targetTile = JumpDistance (mPlayer.Tile, mPlayer.Direction,jumpDis);
			if (targetTile == null) {
				return false;
			}

			float distance = Vector3.Distance (targetTile.Point, mPlayer.Position);
			int targetTileHeight = targetTile.Height * 16;
			float time = Libraries.IsoTools.GetIsoDistance (mPlayer.Position, targetTile.Point, 
				64f, 32f);

			mJump = new SyncControl();
			mJump.Action = Components.ActionType.JUMP;
			mJump.StartPoint = mPlayer.Position;
			mJump.EndPoint = targetTile.Point;
			mJump.Duration = MapSettings.JUMP_TIME;
			mJump.TargetTile = targetTile;

			mDummy = new SyncControl();
			mDummy.StartPoint = mPlayer.Object.transform.position;
			mDummy.EndPoint = new Vector2 (targetTile.Point.x, targetTile.Point.y + targetTileHeight);

			// Dispatched on the unit itself: END carries the ratio JUMP_ANIMATION_TIME / Duration,
			// then BEGIN follows.
			mPlayer.Dispatch (EVENT_CHANGE_MAP_END, new object[]{MapSettings.JUMP_ANIMATION_TIME / mJump.Duration});
			mPlayer.Dispatch (EVENT_CHANGE_MAP_BEGIN);
			AddOnUpdate (UpdateJump); 

			return true;
		}

		/// <summary>
		/// Steps i from 0 to distance along one axis: directions 0 and 1 add to y, 2 and 3 add to
		/// x, 4 and 5 subtract from y, 6 and 7 subtract from x. Any other direction checks only the
		/// start tile. The step count includes the start tile. For example, distance 2, direction 2
		/// from (5,5) checks (5,5), (6,5) and (7,5); if (7,5) is blocked it returns (6,5).
		/// </summary>
		public Tile JumpDistance (Tile tile, int direction, int distance)
		{
			// mPlayer must be set before this is called, since the tile map comes from its map;
			// JumpCutScene sets it first.
			mMapTile = mPlayer == null ? null : mPlayer.Map == null ? null: mPlayer.Map.MapTile;
			Tile ret = null;

			for  ( int i = 0; i <= distance; i++) {
				int x = tile.x;
				int y = tile.y;

				switch (direction) {
				case 0: case 1 :	
					y = y + i;
					break;
				case 2: case 3:
					x = x + i;
					break;
				case 4: case 5:
					y = y - i;
					break;
				case 6: case 7:
					x = x - i;
					break;
				}
				Tile tempTile = mMapTile.GetTileByCoordinate (x, y);
				// Coordinates with no tile are skipped. A tile more than JUMP_HEIGHT above the
				// start, or one that cannot be passed, ends the search with the last passable
				// tile.
				if (tempTile != null) {
					if (tempTile.Height - tile.Height > MapSettings.JUMP_HEIGHT) {
						return ret;
					}

					if (tempTile.IsThrough) {
						ret = tempTile;
					} else {
						return ret;
					}
				}
			}

			return ret;
		}


		/// <summary>
		/// Lerp clamps its fraction to 1, so once Time reaches Duration both paths sit at their end
		/// points. On that frame the lerped positions are not applied; only the tile snap in
		/// UpdateTile takes effect, and the per-frame update is removed.
		/// </summary>
		public void UpdateJump() {
			mJump.Time += Time.deltaTime;

			Vector3 dummy = Vector3.Lerp(mDummy.StartPoint, mDummy.EndPoint, mJump.Time / mJump.Duration);
			Vector3 p = Vector3.Lerp(mJump.StartPoint, mJump.EndPoint, mJump.Time / mJump.Duration);

			UpdateTile(p);
			if (mJump.Time < mJump.Duration) {
				mPlayer.Position = p;
				mPlayer.Object.transform.position = dummy;
			} else {
				RemoveOnUpdate(UpdateJump);
			}
		}

		/// <summary>
		/// When the point lies in a different, existing tile, the unit adopts that tile and snaps
		/// to its point. During a jump, UpdateJump then overwrites Position with the lerped point
		/// in the same frame.
		/// </summary>
		private void UpdateTile(Vector3 point) {
			Tile tile = mMapTile.GetTileByPoint(point);

			if(tile != mPlayer.Tile && tile != null) {
				mPlayer.Tile = tile;
				mPlayer.Position = tile.Point;
			}
		}

		/// <summary>
		/// Ignores its data: it removes every moving image and hides the image panel.
		/// </summary>
		private void scriptRemoveImage (SceneState state, object data)
		{
			Debug.Log ("212");
			mScreenImagePanel.RemoveAllImageMove ();
			mScreenImagePanel.Hide ();
		}

		/// <summary>
		/// Creates a sprite from the decorate atlas "map/decorates/"+id with AttachmentMaterial, on
		/// sorting layer "unit" at orderLayer + 1, placed at pos. Reusing a key replaces the table
		/// entry and leaves the earlier object in the scene without a key.
		/// </summary>
		private void scriptObject (SceneState state, object data)
		{

			Hashtable d = (Hashtable)data;

			ArrayList pos = (ArrayList)d ["pos"];
			string key = (string)d ["key"];
			int id= Convert.ToInt32 (d ["id"]);
			int orderLayer = Convert.ToInt32 (d ["orderLayer"]);
			Debug.Log ("212");
			mAttachment = new GameObject("attachment "+id);
			mAttachmentImage = new Libraries.Starling.Image(mAttachment, MapResource.Instance.CreateTextureAtlasFromAssetBundle("map/decorates/"+id,AttachmentMaterial));
			attachRender = mAttachment.GetComponent<MeshRenderer> ();
			attachRender.sortingLayerName = "unit";
			attachRender.sortingOrder = orderLayer+1;
			mAttachment.transform.position = new Vector2 ((float)System.Convert.ToDouble (pos [0]),(float)System.Convert.ToDouble (pos [1]));
			mState.ObjectCreated[key] = mAttachment;
		}

		/// <summary>
		/// Destroys the object stored under key; the entry stays in ObjectCreated.
		/// </summary>
		private void scriptoOjectDestroy (SceneState state, object data)
		{

			Hashtable d = (Hashtable)data;
			string key = (string)d ["key"];
			UnityEngine.Object.Destroy((GameObject)mState.ObjectCreated[key]);
		}

		/// <summary>
		/// Pauses first, then fills the NPC popup with a single exit menu, the side, name and
		/// message, and starts the text animation. The script resumes only when Wait is cleared and
		/// RunScript runs again, for example through run().
		/// </summary>
		private void scriptUnitMessage(SceneState state, object data){
			mState.Wait = true;
			Debug.Log("message");
			Hashtable d = (Hashtable)data;
			int side = Convert.ToInt32 (d["side"]);
			int totalMessage = Convert.ToInt32 (d["totalMessage"]);
			String name = (string)d["name"];
			String imageName = (string)d["imageName"];
			String setMessage = (string)d["setMessage"];
			String moveText = (string)d["moveText"];
			string[] menus = { "[icon_exit]" };
			Ctalk.OnNPCMenu(menus);
			Ctalk.SelectSide (side);
			Ctalk.SetName (name);
			Ctalk.SetMessage (setMessage);
			Ctalk.StartTextMove();
		}

		/// <summary>
		/// Skin defaults to "default". "attach" places the effect on the target unit; any other
		/// value places it at pos, whose values are rounded to whole numbers, so 10.5 becomes 10
		/// and 11.5 becomes 12.
		/// </summary>
		private void scriptEffectSpine (SceneState state, object data)
		{

			Hashtable d = (Hashtable)data;

			BaseUnitMove unit = FindUnit((string)d["target"]);
			string attachMove = (string)d ["attachMove"];
			int id= Convert.ToInt32 (d ["id"]);
			string type = (string)d ["type"];
			string skin = (string)d ["skin"];
			string effectName = (string)d ["effectName"];
			int time = Convert.ToInt32 (d ["time"]);
			ArrayList pos = (ArrayList)d["pos"];
			if(skin==null){
				skin = "default";
			}
			if (attachMove == "attach") {
				CreateEffectAttach (unit, id, skin, effectName);
			} else {
				CreateEffect (id, skin, effectName, Convert.ToInt32(pos[0]),Convert.ToInt32(pos[1]),0);
			}
		}
		/// <summary>
		/// The Effect is not kept; the callback places its object at (x, y, 0) and plays it.
		/// </summary>
		private void CreateEffect (int id, string skin, string name, float x, float y, int time=0)
		{
			new Effect (id, skin, name, time, delegate(Effect effect) {
				effect.Object.transform.position = new Vector3(x,y);
				effect.Play ();
			});
		}

		/// <summary>
		/// From scriptEffectSpine, time is 0 and unitsort null, so the slot-less path places the
		/// effect at the unit's point raised by tile Height * 16. The effect is destroyed if the
		/// unit's object is gone or no tile lies under the point.
		/// </summary>
		private void CreateEffectAttach (BaseUnit unit, int id, string skin, string name, BaseUnit unitsort=null, int time=0,EffectType type=EffectType.NONE)
		{
			new Effect (id, skin, name, time, delegate(Effect effect) {
				if (unit != null && unit.Object == null) {
					effect.Destory ();
					return;
				}

				if (effect.Data.Attach) {
					effect.Object.transform.SetParent (unit.Object.transform);
				}

				Vector3 p = Vector3.zero;

				// With a bone slot, a player uses the bone's local X and Y, or, when not attached,
				// its point raised by Height * 16 plus 40; for example, Height 1 gives y + 56. A
				// monster uses the bone's world coordinates plus Height * 16.
				if (effect.Data.Slot != string.Empty) {
					switch (unit.Type) {
						case UnitType.PLAYER:
							Player ply = (Player)unit;
							Spine.Bone bonePly = ply.Spine.Animation.Skeleton.FindBone (effect.Data.Slot);
							p = new Vector3 (bonePly.X, bonePly.Y);

							if (!effect.Data.Attach) {
								Vector3 point = unit.Position;
								Tile tile = map.MapTile.GetTileByPoint (point);

								if (tile == null) {
									effect.Destory ();
									return;
								}

								Vector3 pointOffset = new Vector3 (point.x, point.y + tile.Height * 16);
								p = pointOffset + new Vector3 (0, 40, 0);
							}
							break;
						case UnitType.MONSTER:
							Monster mons = (Monster)unit;
							Spine.Bone boneMon = mons.Spine.Animation.Skeleton.FindBone (effect.Data.Slot);

							Vector3 point2 = unit.Position;
							Tile tile2 = map.MapTile.GetTileByPoint (point2);

							p = new Vector3 (boneMon.WorldX, boneMon.worldY + tile2.Height * 16);
							break;
					}

					effect.Object.transform.localPosition = p;
				} else {
					Vector3 point = unit.Type == UnitType.AOE_EFFECT ? ((AoeEffect)unit).Pos : unit.Position;

					Tile tile = map.MapTile.GetTileByPoint (point);

					if (tile == null) {
						effect.Destory ();
						return;
					}

					// A nonzero time moves the effect from unitsort's position, or from the point
					// itself when type is NONE, to the point over time / 1000 seconds; for
					// example, 500 gives 0.5 seconds.
					if (time == 0) {
						Vector3 pointOffset = new Vector3 (point.x, point.y + tile.Height * 16);
						effect.Object.transform.position = pointOffset;
					} else {
						var movement = effect.Object.AddComponent<MoveEffectComponent>();
						Vector3 sPoint = unitsort.Position;
						if(type ==EffectType.NONE){
							sPoint = point;
						}
						float dt = Libraries.IsoTools.GetIsoDistance ((Vector2)sPoint, (Vector2)point, 64f, 32f);

						movement.Setting (map, sPoint, point, (time / 1000.0f),type,dt);
					}
				}
					
				effect.Play ();
			});
		}


		/// <summary>
		/// Public way to resume a paused script: clears Wait and continues from the saved Position.
		/// </summary>
		public void run ()
		{
			mState.Wait = false;
			RunScript (mState);
		}
		/// <summary>
		/// Resets the unit ids, stops all coroutines on the game instance, clears map units and
		/// resets the resource caches. It removes the panel listeners so later fades no longer
		/// resume the script, clears the packet binder, frees the camera and rejoins the channel.
		/// </summary>
		private void scriptEndCutscene (SceneState state, object data)
		{
			idCount = 0;
			UnityEngine.Object.Destroy (mSoundEffect);
			UnityEngine.Object.Destroy (obj);
			BaseGame.BaseGame.Instance.StopAllCoroutines();
			map.ClearUnit ();
			Debug.Log ("destroy MAPscene");

			AppearanceResource.Instance.Reset ();
			MapResource.Instance.Reset ();
			SpineResource.Instance.Reset ();
			UIResource.Instance.Reset ();
			MMOResource.Instance.Reset ();
			SystemResource.Instance.Reset ();
			Resources.UnloadUnusedAssets ();
			mScreenImagePanel.RemoveListener (ScreenImagePanel.EVENT_FADE_COMPLETE, OnScreenImageComplete);
			mScreenFadePanel.RemoveListener (ScreenFadePanel.EVENT_FADE_COMPLETE, OnScreenFadeComplete);
			mScreenAnnouncePanel.RemoveListener (ScreenAnnouncePanel.EVENT_SHOW_TEXT_COMPLETE, OnScreenAnnounceComplete);
			mPacketBinder.Clear();
			cGame.FreeCamera();
			cServer.JoinChannel(mChannel,cGame.getPlySlot);

		}


		private void SetCreateCharecter (bool value)
		{
			Debug.Log ("load1 SetCreateCharecter");
			var loadingPanel = value == true ? false : true;
		}

		//####################--sript command--####################

		private void RunScript (SceneState state)
		{
			// Position is advanced before each handler runs, so a pausing handler resumes at the
			// next entry. Names starting with "//" are skipped, and a name shorter than 2
			// characters throws in Substring. For example, with
			// [["camera",{fade_in}],["//x",0],["wait",1]], the fade pauses at 1; on resume the
			// comment is skipped and the wait pauses at 3. The timer's call then finds Position ==
			// End and rejoins the channel.
			Debug.Log ("99");
			if (mSkipped) {
				return;
			}
			// This end branch runs only when RunScript is entered with Position already at End.
			// That happens when the last command paused and its completion resumes; a list whose
			// last command does not pause ends the loop without it.
			if (state.Position == state.End) {
				Debug.Log ("End cutscene");
				idCount = 0;
				UnityEngine.Object.Destroy (mSoundEffect);
				UnityEngine.Object.Destroy (obj);
				cServer.JoinChannel(mChannel,cGame.getPlySlot);
				return;
			}

			while (state.Position != state.End) {
				ArrayList item = (ArrayList)state.Scripts [state.Position];

				string command = (string)item [0];
				object data = item [1];

				state.Position++;
				if (command.Substring (0, 2) != "//") {
					mScriptCommand [command].Invoke (state, data);
				}
				if (state.Wait) {
					return;
				}
			}
		}
			
		private void OnServerJoinChannel(Boolean success,String errorMessage, Boolean playmovie){
			Debug.Log ("OnServerJoinChannel");
			// On failure it shows errorMessage in an alert, unlocks the UI and stays in the cut
			// scene.
			if (! success) {
				AlertPanel.AlertShow (3, "ผิดพลาด", errorMessage, true, false);
				Core.UnLockUI ();
				return;
			}
			// On success it selects the saved slot and requests ActivePlayer, whose reply arrives
			// at OnActivePlayer.
			cGame.plySlotInfo(mSlot);
			cPacket.ActivePlayer(mSlot);
		}

		/// <summary>
		/// Ignores the reply's values. It clears the server binder so later JoinChannel replies no
		/// longer reach this scene, then shows the loading panel. Cleanup and the switch to
		/// MapScene run in the loading panel's callback.
		/// </summary>
		private void OnActivePlayer(Boolean success,String message){
			Debug.Log ("OnServerJoinChannel");
			SetCreateCharecter (true);
			cPacket.Wait(true);
			mServerBinder.Clear();
			Core.UnLockUI ();
			LoadingPanel.LoadingShow(delegate(int evt,object[] args) {
				AppearanceResource.Instance.Reset ();
				MapResource.Instance.Reset ();
				SpineResource.Instance.Reset ();
				UIResource.Instance.Reset ();
				MMOResource.Instance.Reset ();
				SystemResource.Instance.Reset ();
				Resources.UnloadUnusedAssets ();
				mScreenImagePanel.RemoveListener (ScreenImagePanel.EVENT_FADE_COMPLETE, OnScreenImageComplete);
				mScreenFadePanel.RemoveListener (ScreenFadePanel.EVENT_FADE_COMPLETE, OnScreenFadeComplete);
				mScreenAnnouncePanel.RemoveListener (ScreenAnnouncePanel.EVENT_SHOW_TEXT_COMPLETE, OnScreenAnnounceComplete);
				cGame.FreeCamera();
				// Snaps the camera to local (0, 0) with a zero-time tween before the map scene is
				// created.
				iTween.MoveTo (Camera.main.gameObject, iTween.Hash ("islocal", true, "x", 0,
					"y", 0, "time", 0));
				// Destroys every object placed by scriptObject that is still keyed in the table.
				foreach( object key in mState.ObjectCreated.Keys ) {
					string item = key.ToString();
					UnityEngine.Object.Destroy((GameObject)mState.ObjectCreated[item]);
				}
				// Both canvases return to screen-space overlay; the loading canvas's higher
				// sorting order draws it above the main UI.
				Canvas l_UI = Core.UI.GetComponent<Canvas>();
				l_UI.renderMode = RenderMode.ScreenSpaceOverlay;
				l_UI.sortingOrder = 0;
				Canvas l_UILoading = Core.UILoading.GetComponent<Canvas>();
				l_UILoading.renderMode = RenderMode.ScreenSpaceOverlay;
				l_UILoading.sortingOrder = 1;
				cScene.Create <MapScene>();
			});

		}

		/// <summary>
		/// Returns the unit stored under the full target key, such as "npc_guard", or null when
		/// none was created under it.
		/// </summary>
		private BaseUnitMove FindUnit (string target)
		{
			Debug.Log ("100");
			BaseUnitMove unit = null;
			if (target == "myself") {
				if (mState.UnitCreated.ContainsKey (target)) {
					unit = (BaseUnitMove)mState.UnitCreated [target];
				}
			} else if (mState.UnitCreated.ContainsKey (target)) {
				unit = (BaseUnitMove)mState.UnitCreated [target];
			}

			return unit;
		}
		~CutScene()
		{

		}
	}
}
