/*
 * Runs the world from server packets. Init creates the local player's stores, ties panel events to
 * input handlers and binds each world packet to a handler through one PacketBinder; Run shows the
 * HUD, adds OnUpdate and schedules cPacket.Next; Destroy undoes the bindings and clears the map. A
 * Warp rebuilds the map and drops the local player until SpawnPlayer sets it again, and unit
 * packets find their unit by type and id and pass the data on as unit events. Panels follow the
 * scene through the EVENT_* ids it dispatches and read its state through the Get accessors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BaseGame;
using BaseUI;
using Service;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Map;
using Game.GameBundle.Network;
using Game.GameBundle.Helper;
using Game.GameBundle.UI;
using Game.GameBundle.UI.ChatBox;
using Game.GameBundle.UI.Community;
using Game.GameBundle.UI.Equipment;
using Game.GameBundle.UI.Inventory;
using Game.GameBundle.UI.Map;
using Game.GameBundle.UI.Notification;
using Game.GameBundle.UI.Party;
using Game.GameBundle.UI.Quest;
using Game.GameBundle.UI.Setting;
using Game.GameBundle.UI.Shortcut;
using Game.GameBundle.UI.Skill;
using Game.GameBundle.UI.Statusbar;
using Game.GameBundle.UI.Unit;
using Game.GameBundle.DataModel.Monster;
using Game.GameBundle.DataModel.NPC;
using Game.GameBundle.DataModel.Warp;
using Game.GameBundle.DataModel.Mechanic;
using Game.GameBundle.DataModel.Quest;
using Game.GameBundle.UI.Statusbar.Party;
using Game.CasualBundle.DataModel.Building;
using Game.CasualBundle.DataModel.Building.House;
using Game.CasualBundle.DataModel.Building.Plant;
using Game.CasualBundle.DataModel.Furniture;
using Game.GameBundle.DataModel.Skill;
using Game.GameBundle.UI.Statusbar.Buff;
using Game.OtherBundle.DataModel.Stall;
using Game.OtherBundle.DataModel;
using QuestData = Game.GameBundle.DataModel.Quest.Quest;

namespace Game.GameBundle.Scene
{
	/// <summary>
	/// The world scene: owns the local player, its status, account, inventory, skills, quests and
	/// equipment, binds the world packets, loads maps on warp and hosts the in-game HUD.
	/// </summary>
	public class MapScene : BaseScene
	{
		// scene events (same numbers as CutScene and the panels' literals)
		public const int EVENT_LOAD_MAP_BEGIN = 10;
		/// <summary>
		/// EVENT_LOAD_MAP and EVENT_LOAD_MAP_END carry the new MapWorld; the begin events and
		/// EVENT_CHANGE_MAP_END carry nothing.
		/// </summary>
		public const int EVENT_LOAD_MAP = 11;
		public const int EVENT_LOAD_MAP_END = 12;
		public const int EVENT_CHANGE_MAP_BEGIN = 13;
		public const int EVENT_CHANGE_MAP_END = 14;
		/// <summary>
		/// EVENT_PLAYER_SPAWN carries the player, the spawn packet and the move speed;
		/// EVENT_PLAYER_UNSPAWN carries the old player.
		/// </summary>
		public const int EVENT_PLAYER_SPAWN = 15;
		public const int EVENT_PLAYER_UNSPAWN = 16;
		public const int EVENT_INVENTORY_ADD = 17;
		public const int EVENT_INVENTORY_DELETE = 18;
		public const int EVENT_INVENTORY_SIZE = 19;
		public const int EVENT_QUEST_ADD = 21;
		public const int EVENT_QUEST_DELETE = 22;
		public const int EVENT_QUEST_UPDATE = 23;
		public const int EVENT_QUEST_COMPLETE = 29;
		public const int EVENT_UNIT_SPAWN = 30;
		public const int EVENT_UNIT_UNSPAWN = 31;
		public const int EVENT_PLAYER_UPDATE_VIEW = 32;
		public const int EVENT_LOAD_CONFIG = 33;
		public const int EVENT_WARP = 34;
		public const int EVENT_END_LOAD_SKILL_TREE = 35;
		public const int EVENT_UPDATE_SKILL_LEVEL = 36;
		public const int EVENT_SWITCH_JOB = 37;
		public const int EVENT_INTERACTIVE_UNIT_CASUAL = 38;
		public const int EVENT_FOCUS_PLAYER = 39;
		public const int EVENT_FOCUS_MONSTER = 40;
		public const int EVENT_NO_TARGET = 41;
		public const int EVENT_CHECK_TARGET = 42;
		public const int EVENT_SELECT_SELF = 44;
		public const int EVENT_SELECT_MEMBER = 45;
		public const int EVENT_DATETIME_UPDATE = 46;
		public const int EVENT_TIME_UPDATE = 47;

		// unit events
		public const int EVENT_UNIT_CAST_BEGIN = 20;
		/// <summary>
		/// Unit events go through the unit's own Dispatch, not the scene's, so 30 and 31 here stand
		/// apart from EVENT_UNIT_SPAWN and EVENT_UNIT_UNSPAWN, and 21 from EVENT_QUEST_ADD.
		/// </summary>
		public const int EVENT_UNIT_CAST_END = 21;
		public const int EVENT_UNIT_DAMAGE = 30;
		public const int EVENT_UNIT_ANIMATION = 31;
		public const int EVENT_UNIT_EFFECT = 32;

		/// <summary>
		/// Names for the scene's event ids, each equal to its constant, so a listener may use the
		/// enum or the int.
		/// </summary>
		public enum EventType
		{
			PLAYER_SPAWNED = EVENT_PLAYER_SPAWN,
			UNIT_SPAWNED = EVENT_UNIT_SPAWN,
			UNIT_UNSPAWNED = EVENT_UNIT_UNSPAWN,
			INTERACTIVE_UNIT_CASUAL = EVENT_INTERACTIVE_UNIT_CASUAL,
		}

		public class Events
		{
			public const int EVENT_SPAWN_PLAYER = MapScene.EVENT_PLAYER_SPAWN;
		}

		public enum Event
		{
			CharacterUnSpawn = EVENT_PLAYER_UNSPAWN,
		}

		/// <summary>
		/// CHANGE_MAP and SKILL_UNSELECT both equal 14, so the value alone does not tell which is
		/// meant; it depends on whether the scene or a skill board slot dispatched it.
		/// </summary>
		public enum SystemEvent
		{
			CHANGE_MAP = EVENT_CHANGE_MAP_END,
			STATUS_COMMING = EVENT_LOAD_CONFIG,
			UPDATE_SKILL = EVENT_UPDATE_SKILL_LEVEL,
			SWITCH_JOB_EVENT = EVENT_SWITCH_JOB,
			// a skill board slot's own event (SkillBoardSlot.EVENT_SKILL_UNSELECT)
			SKILL_UNSELECT = 14,
		}

		/// <summary>
		/// Init reads cPacket and the handlers use cMap, cGame and cPacket, so these must be set
		/// before Init; nothing in this class assigns them.
		/// </summary>
		public MapController cMap;
		public PacketController cPacket;
		public ServerController cServer;
		public SceneController cScene;
		public GameController cGame;

		/// <summary>
		/// Made in Init from cPacket and filled with the packet bindings; Destroy clears it, so
		/// Destroy needs Init to have run.
		/// </summary>
		private PacketBinder mPacketBinder;
		/// <summary>
		/// The local player: null from a warp until SpawnPlayer, and OnUpdate, OnDistanceUnit,
		/// OnSwitchTarget and OnAttack do nothing while it is null.
		/// </summary>
		private Player mPlayer;
		/// <summary>
		/// The local status kept across warps: SpawnPlayer copies its level and HP into the new
		/// player, and OnPlayerStatus writes each value here and to the player.
		/// </summary>
		private Status mStatus;
		private Account mAccount;
		private InventoryManager mInventoryManager;
		private SkillManager mSkillManager;
		/// <summary>
		/// Accepted quests by quest id; offered quests only go out as EVENT_QUEST_ADD and are not
		/// stored.
		/// </summary>
		private Dictionary<string, QuestData> mQuests;
		private ItemEquip[] mEquipment;
		/// <summary>
		/// The current target; SetTarget writes it together with FocusTarget.
		/// </summary>
		private BaseUnit mTarget;
		/// <summary>
		/// Allowed controls as flags, ALL at first; OnControlState sets or clears them and
		/// ControlAvaliable tests them.
		/// </summary>
		private ControlState mControlState = ControlState.ALL;
		private byte[][] mClimateData;
		/// <summary>
		/// Game date and time; OnDatetimeUpdate replaces it whole, OnTimeUpdate only its hour and
		/// minute.
		/// </summary>
		private DateTime mDatetime;
		/// <summary>
		/// Last MOVE_SPEED received: pushed to the player and JoyPanel, and sent as the third
		/// argument of EVENT_PLAYER_SPAWN.
		/// </summary>
		private int mMoveSpeed;
		private WeaponCombo[] mWeaponCombos;

		public BaseUnit FocusTarget;
		/// <summary>
		/// True while a basic attack may be sent; OnSkillCombo sets it false and a timer sets it
		/// back.
		/// </summary>
		public bool NoAttackDelay = true;
		/// <summary>
		/// False during the global cooldown; OnGlobalCooldown clears it and a timer restores it.
		/// </summary>
		public bool skillDelay = true;
		/// <summary>
		/// CAST between the local player's cast begin and cast end packets, IDLE after.
		/// </summary>
		public ActionState State = ActionState.IDLE;
		public bool EditMode;
		/// <summary>
		/// One timer object, handed to ShortcutPanel in Init and started by the DashCooldown
		/// packet.
		/// </summary>
		public CooldownTimer DashCooldown = new CooldownTimer();

		public MapScene(IGameManager gm) : base(gm)
		{
		}

		/// <summary>
		/// Every in-game panel; the HUD part is shown in Run, the others open from the menus.
		/// </summary>
		public override void Panel()
		{
			// Init and Run fetch panels with GetPanel<T>, and each type they use is registered in
			// this list.
			AddPanel<MenuBackgroundPanel>();
			AddPanel<PlayerStatusBarPanel>();
			AddPanel<BuffInfo>();
			AddPanel<MainStatusPanel>();
			AddPanel<FocusTargetStatusBarPanel>();
			AddPanel<FocusTargetBuffInfo>();
			AddPanel<PartyStatusBarPanel>();
			AddPanel<CrystalStatusPanel>();
			AddPanel<JoyPanel>();
			AddPanel<FixedTarget>();
			AddPanel<SwitchTarget>();
			AddPanel<ShortcutPanel>();
			AddPanel<QuickSlotPanel>();
			AddPanel<MinimapPanel>();
			AddPanel<MiniQuestPanel>();
			AddPanel<MiniChatBoxPanel>();
			AddPanel<MiniMenuPanel>();
			AddPanel<MainMenuPanel>();
			AddPanel<InventoryPanel>();
			AddPanel<InventoryBoard>();
			AddPanel<MiniInventoryPanel>();
			AddPanel<EquipmentPanel>();
			AddPanel<EquipmentBoard>();
			AddPanel<StatusBoard>();
			AddPanel<SkillPanel>();
			AddPanel<SkillBoard>();
			AddPanel<AssignSkillPanel>();
			AddPanel<QuestPanel>();
			AddPanel<QuestMissionPanel>();
			AddPanel<QuestDetailPanel>();
			AddPanel<QuestCompletePanel>();
			AddPanel<CommunityMenuPanel>();
			AddPanel<CommunityChatPanel>();
			AddPanel<CommunityPlayerListPanel>();
			AddPanel<PartyPanel>();
			AddPanel<MapPanel>();
			AddPanel<WorldmapPanel>();
			AddPanel<DescriptionMapPanel>();
			AddPanel<CalendarPanel>();
			AddPanel<SettingPanel>();
			AddPanel<SettingBoard>();
			AddPanel<UnitMenuPanel>();
			AddPanel<PlayerDetailPanel>();
			AddPanel<DescriptionPanel>();
			AddPanel<DescriptionSkillPanel>();
			AddPanel<AnnouncementPanel>();
			AddPanel<NotificationPanel>();
			AddPanel<PartyLootPanel>();
			AddPanel<PlayerDeathPanel>();
			AddPanel<InterActivePanel>();
			AddPanel<PickItemPanel>();
		}

		public override void Init(params object[] arguments)
		{
			mStatus = new Status();
			mAccount = new Account();
			mInventoryManager = new InventoryManager();
			mSkillManager = new SkillManager();
			mQuests = new Dictionary<string, QuestData>();
			// Sized SHOES + 1 so each PlayerEquipmentType up to SHOES indexes it; each slot starts
			// as an empty ItemEquip so OnEquipment can set its Id at once.
			mEquipment = new ItemEquip[(int)PlayerEquipmentType.SHOES + 1];
			for (int i = 0; i < mEquipment.Length; i++) mEquipment[i] = new ItemEquip();

			// Panel events arrive as (event id, arguments); the three UnitMenuPanel events below
			// share OnSelectUnit, which tells a player tap apart by the id.
			GetPanel<PlayerStatusBarPanel>().AddListener(PlayerStatusBarPanel.EVENT_PLAYER_STATUS_BAR, OnSelectSelf);
			GetPanel<PartyStatusBarPanel>().AddListener(PartyStatusBarPanel.EVENT_PARTY_STATUS_BAR, OnSelectMember);
			GetPanel<SwitchTarget>().AddListener(SwitchTarget.EVENT_SWITCH_TARGET, OnSwitchTarget);
			GetPanel<FixedTarget>().AddListener(FixedTarget.EVENT_FIXED_TARGET, OnFixedTarget);
			GetPanel<UnitMenuPanel>().AddListener(UnitMenuPanel.EVENT_TARGET_MONSTER, OnSelectUnit);
			GetPanel<UnitMenuPanel>().AddListener(UnitMenuPanel.EVENT_TARGET_PLAYER, OnSelectUnit);
			GetPanel<UnitMenuPanel>().AddListener(UnitMenuPanel.EVENT_TARGET_NPC, OnSelectUnit);
			GetPanel<ShortcutPanel>().AddListener(ShortcutPanel.EVENT_INTERACTIVE, OnInterActive);
			GetPanel<ShortcutPanel>().AddListener(ShortcutPanel.EVENT_CASUAL_INTERACTIVE, OnInterActiveCasual);
			GetPanel<ShortcutPanel>().AddListener(ShortcutPanel.EVENT_AUTO_ATTACK, OnAttack);
			GetPanel<ShortcutPanel>().AddListener(ShortcutPanel.EVENT_USE_SKILL, OnUseSkill);
			GetPanel<ShortcutPanel>().AddListener(ShortcutPanel.EVENT_DASH, OnDash);
			GetPanel<ShortcutPanel>().AddListener(ShortcutPanel.EVENT_JUMP, OnJump);
			// Refusals from both the shortcut panel and the quick slot panel end in the same
			// notification alert.
			GetPanel<ShortcutPanel>().AddListener(ShortcutPanel.EVENT_SHORTCUT_ALERT, OnAlert);
			GetPanel<QuickSlotPanel>().AddListener(QuickSlotPanel.EVENT_QUICKSLOT_ALERT, OnAlert);
			// The panel holds the same CooldownTimer object, so when OnDashCooldown starts it the
			// panel sees the running cooldown.
			GetPanel<ShortcutPanel>().DashCooldownTimer = DashCooldown;
			GetPanel<CommunityChatPanel>().AddListener(CommunityChatPanel.EVENT_CHAT_BALLOON, OnChatBalloon);

			// Each binding gives a name, the PacketEvent member and the handler, with the
			// handler's signature as the type argument.
			PacketEvent e = cPacket.GetPacketEvent();
			mPacketBinder = cPacket.CreateBinder();
			mPacketBinder.Add<Action<string>>("Warp", e.Warp, OnWarp);
			mPacketBinder.Add<Action<PacketSpawnPlayer>>("SpawnPlayer", e.SpawnPlayer, OnSpawnPlayer);
			mPacketBinder.Add<Action<StatusID, object>>("PlayerStatus", e.PlayerStatus, OnPlayerStatus);
			mPacketBinder.Add<Action<PacketPlayerUpdateView>>("PlayerUpdateView", e.PlayerUpdateView, OnPlayerUpdateView);
			mPacketBinder.Add<Action<int>>("PlayerUpdateViewApply", e.PlayerUpdateViewApply, OnPlayerUpdateViewApply);
			mPacketBinder.Add<Action<PlayerEquipmentType, int>>("Equipment", e.Equipment, OnEquipment);
			mPacketBinder.Add<Action<InventoryType, int, ItemInventory>>("InventoryAddItem", e.InventoryAddItem, OnInventoryAddItem);
			mPacketBinder.Add<Action<InventoryType, int>>("InventoryDeleteItem", e.InventoryDeleteItem, OnInventoryDeleteItem);
			mPacketBinder.Add<Action<InventoryType, int, int>>("InventoryUpdateItem", e.InventoryUpdateItem, OnInventoryUpdateItem);
			mPacketBinder.Add<Action<InventoryType, int>>("InventoryUpdateSize", e.InventoryUpdateSize, OnInventoryUpdateSize);
			mPacketBinder.Add<Action<int, int>>("ItemCooldown", e.ItemCooldown, OnItemCooldown);
			mPacketBinder.Add<Action<PacketSpawnUnit>>("SpawnUnit", e.SpawnUnit, OnSpawnUnit);
			mPacketBinder.Add<Action<BaseUnit>>("UnSpawnUnit", e.UnSpawnUnit, OnUnSpawnUnit);
			// LeaveUnit uses the same handler as UnSpawnUnit, so a unit that leaves is removed
			// just like an unspawned one.
			mPacketBinder.Add<Action<BaseUnit>>("LeaveUnit", e.LeaveUnit, OnUnSpawnUnit);
			mPacketBinder.Add<Action<BaseUnit>>("SpawnShadowUnit", e.SpawnShadowUnit, OnSpawnShadowUnit);
			mPacketBinder.Add<Action>("DistanceUnit", e.DistanceUnit, OnDistanceUnit);
			mPacketBinder.Add<Action<int, QuestState>>("NPCQuest", e.NPCQuest, OnNPCQuest);
			// The skill tree's loading packets go straight to SkillManager; only the end of
			// loading and level updates pass through the scene, which dispatches an event for
			// each.
			mPacketBinder.Add<Action<PacketPreLoadSkillTree>>("PreLoadSkillTree", e.PreLoadSkillTree, mSkillManager.OnPreLoadSkillTree);
			mPacketBinder.Add<Action<PacketStanceSkillTree>>("StanceSkillTree", e.StanceSkillTree, mSkillManager.OnStanceSkillTree);
			mPacketBinder.Add<Action<PacketSlotSkillTree>>("SlotSkillTree", e.SlotSkillTree, mSkillManager.OnSlotSkillTree);
			mPacketBinder.Add<Action<PacketEndLoadSkillTree>>("EndLoadSkillTree", e.EndLoadSkillTree, OnEndLoadSkillTree);
			mPacketBinder.Add<Action<PacketUpdateSkillLevel>>("UpdateSkillLevel", e.UpdateSkillLevel, OnUpdateSkillLevel);
			mPacketBinder.Add<Action<PacketSkillCooldown>>("SkillCooldown", e.SkillCooldown, OnSkillCooldown);
			mPacketBinder.Add<Action<QuestData, bool>>("QuestAdd", e.QuestAdd, OnQuestAdd);
			mPacketBinder.Add<Action<QuestData>>("QuestDelete", e.QuestDelete, OnQuestDelete);
			mPacketBinder.Add<Action<QuestData, int>>("QuestUpdate", e.QuestUpdate, OnQuestUpdate);
			// The three behaviour updates share OnQuestUpdate, which sends the quest with its
			// recomputed percent.
			mPacketBinder.Add<Action<QuestData, int>>("QuestBehaviorUpdateFlag", e.QuestBehaviorUpdateFlag, OnQuestUpdate);
			mPacketBinder.Add<Action<QuestData, int>>("QuestBehaviorUpdateDescription", e.QuestBehaviorUpdateDescription, OnQuestUpdate);
			mPacketBinder.Add<Action<QuestData, int>>("QuestBehaviorUpdateValue", e.QuestBehaviorUpdateValue, OnQuestUpdate);
			mPacketBinder.Add<Action<QuestData, int, int>>("QuestBehaviorUpdateArrayValue", e.QuestBehaviorUpdateArrayValue, OnQuestUpdateArray);
			mPacketBinder.Add<Action<QuestData>>("QuestComplete", e.QuestComplete, OnQuestComplete);
			mPacketBinder.Add<Action<PacketUnitAnimation>>("UnitAnimation", e.UnitAnimation, OnUnitAnimation);
			mPacketBinder.Add<Action<UnitType, int, StatusID, object>>("UnitStatus", e.UnitStatus, OnUnitStatus);
			mPacketBinder.Add<Action<DamageData>>("UnitDamage", e.UnitDamage, OnUnitDamage);
			mPacketBinder.Add<Action<int, bool>>("UnitInterActive", e.UnitInterActive, OnUnitInterActive);
			mPacketBinder.Add<Action<PacketUnitCastBegin>>("UnitCastBegin", e.UnitCastBegin, OnUnitCastBegin);
			mPacketBinder.Add<Action<UnitType, int>>("UnitCastEnd", e.UnitCastEnd, OnUnitCastEnd);
			mPacketBinder.Add<Action<UnitType, int, int>>("UnitDirection", e.UnitDirection, OnUnitDirection);
			mPacketBinder.Add<Action<PacketPlayEffect>>("Effect", e.Effect, OnEffect);
			mPacketBinder.Add<Action<PacketPlayEffectAttach>>("EffectAttach", e.EffectAttach, OnEffectAttach);
			mPacketBinder.Add<Action<PacketEffectAttachMove>>("EffectAttachMove", e.EffectAttachMove, OnEffectAttachMove);
			mPacketBinder.Add<Action<UnitType, int, WeaponType, RangeType>>("WeaponType", e.WeaponType, OnWeaponType);
			mPacketBinder.Add<Action<WeaponCombo[]>>("WeaponInfo", e.WeaponInfo, OnWeaponInfo);
			mPacketBinder.Add<Action<UnitType, int, BuffID, int>>("BuffAdd", e.BuffAdd, OnBuffAdd);
			mPacketBinder.Add<Action<UnitType, int, int>>("BuffRemove", e.BuffRemove, OnBuffRemove);
			mPacketBinder.Add<Action<UnitType, int, BuffID, int>>("BuffTarget", e.BuffTarget, OnBuffTarget);
			mPacketBinder.Add<Action<bool, int[]>>("ControlState", e.ControlState, OnControlState);
			mPacketBinder.Add<Action<int, string>>("SetSkin", e.SetSkin, OnSetSkin);
			mPacketBinder.Add<Action<int>>("DashCooldown", e.DashCooldown, OnDashCooldown);
			mPacketBinder.Add<Action<string, string, int>>("Announment", e.Announment, OnAnnounment);
			mPacketBinder.Add<Action<JobID>>("AnnounmentSwitchJob", e.AnnounmentSwitchJob, OnAnnounmentSwitchJob);
			mPacketBinder.Add<Action<PacketLootItem>>("LootItem", e.LootItem, OnLootItem);
			mPacketBinder.Add<Action<int, int, int, int>>("PickItem", e.PickItem, OnPickItem);
			mPacketBinder.Add<Action<int, int, int[]>>("SkillCombo", e.SkillCombo, OnSkillCombo);
			mPacketBinder.Add<Action<int>>("GlobalCooldown", e.GlobalCooldown, OnGlobalCooldown);
			mPacketBinder.Add<Action<int, int>>("RunEmotion", e.RunEmotion, OnRunEmotion);
			mPacketBinder.Add<Action<UnitType, int>>("FocusTargetHit", e.FocusTargetHit, OnFocusTargetHit);
			mPacketBinder.Add<Action<byte>>("SlideForward", e.SlideForward, OnSlideForward);
			mPacketBinder.Add<Action<int, int, string>>("SkillEffectActive", e.SkillEffectActive, OnSkillEffectActive);
			mPacketBinder.Add<Action<int>>("SoundAttach", e.SoundAttach, OnSoundActive);
			mPacketBinder.Add<Action<UnitType, int, string, bool>>("ControlAnimation", e.ControlAnimation, OnControlAnimation);
			mPacketBinder.Add<Action<byte[][]>>("ClimateData", e.ClimateData, OnClimateData);
			mPacketBinder.Add<Action<DateTime>>("DatetimeUpdate", e.DatetimeUpdate, OnDatetimeUpdate);
			mPacketBinder.Add<Action<int, int>>("TimeUpdate", e.TimeUpdate, OnTimeUpdate);
		}

		/// <summary>
		/// Shows the HUD. The world packets, held since ACTIVE_PLAYER (cPacket.Wait), are parsed
		/// again on the next tick, once the panels and extensions have run too.
		/// </summary>
		public override void Run()
		{
			GetPanel<PlayerStatusBarPanel>().Show();
			GetPanel<BuffInfo>().Show();
			GetPanel<MainStatusPanel>().Show();
			GetPanel<PartyStatusBarPanel>().Show();
			GetPanel<CrystalStatusPanel>().Show();
			GetPanel<JoyPanel>().Show();
			GetPanel<FixedTarget>().Show();
			GetPanel<SwitchTarget>().Show();
			GetPanel<ShortcutPanel>().Show();
			GetPanel<QuickSlotPanel>().Show();
			GetPanel<MiniQuestPanel>().Show();
			GetPanel<MiniChatBoxPanel>().Show();
			GetPanel<MiniMenuPanel>().Show();
			GetPanel<MainMenuPanel>().Show();
			GetPanel<NotificationPanel>().Show();
			// Added here and removed in Destroy, so OnUpdate runs only between Run and Destroy.
			AddOnUpdate(OnUpdate);
			AddTimer(0f, (timer, args) => cPacket.Next());
		}

		public override void Ready()
		{
			// OnWarp also hides the loading panel after each map change.
			LoadingPanel.LoadingHide();
		}

		public override void Destroy()
		{
			// The update handler and the packet bindings go first so no handler reaches the map
			// while it is torn down; units are cleared before cMap.Destroy and the base teardown
			// runs last.
			RemoveOnUpdate(OnUpdate);
			mPacketBinder.Clear();
			// Before the first warp there is no world, so the units are cleared only when one
			// exists.
			if (cMap.GetMapWorld() != null) cMap.GetMapWorld().ClearUnit();
			cMap.Destroy();
			mInventoryManager.Destroy();
			base.Destroy();
		}

		private void OnUpdate()
		{
			// Nothing runs while there is no local player or it is not on a map, as between a warp
			// and the next spawn.
			if (mPlayer == null || mPlayer.Map == null) return;
			mPlayer.OnUpdate();
			mPlayer.HideFrontObject(mPlayer.Map);
		}

		//###################----map----#####################
		/// <summary>
		/// Loads the named map: the old world and its units go, the new world is built by the map
		/// controller, and the server is told the warp is done so it spawns the player.
		/// </summary>
		private void OnWarp(string name)
		{
			// Listeners see 34, 10, 13, then 16 with the old player if there was one, then 11 and
			// 12 with the new world, and 14; cPacket.Warp comes last, once the new world exists.
			Dispatch(EVENT_WARP);
			Dispatch(EVENT_LOAD_MAP_BEGIN);
			Dispatch(EVENT_CHANGE_MAP_BEGIN);
			if (mPlayer != null)
			{
				Dispatch(EVENT_PLAYER_UNSPAWN, mPlayer);
				// From here until OnSpawnPlayer there is no local player, so handlers in between
				// treat it as absent.
				mPlayer = null;
			}
			// Dispatches EVENT_NO_TARGET before the old world is replaced.
			SetTarget(null);
			cGame.FreeCamera();
			cMap.Create(name);
			MapWorld world = cMap.GetMapWorld();
			Dispatch(EVENT_LOAD_MAP, world);
			Dispatch(EVENT_LOAD_MAP_END, world);
			Dispatch(EVENT_CHANGE_MAP_END);
			LoadingPanel.LoadingHide();
			cPacket.Warp();
		}

		//###################----player----#####################
		private void OnSpawnPlayer(PacketSpawnPlayer packet)
		{
			MapWorld world = cMap.GetMapWorld();
			Player player = world.AddUnit<Player>(packet.Id);
			player.Gender = (Gender)packet.Gender;
			player.Weapon = (WeaponType)packet.WeaponType;
			player.Range = (RangeType)packet.RangeType;
			// Name and job flow from the packet into both statuses; level and HP flow the other
			// way, from the mStatus that earlier status packets filled.
			player.Status.Name = mStatus.Name = ReadName(packet.Name);
			player.Status.Job = mStatus.Job = (JobID)packet.Job;
			player.Status.Level = mStatus.Level;
			player.Status.MaxHP = mStatus.MaxHP;
			player.Status.HP = mStatus.HP;
			player.View.Appearance.SetView(packet.Appearance);
			player.View.Equipment.SetView(packet.Equipment);
			// Apply gets no callback here; OnPlayerUpdateViewApply passes one that dispatches
			// EVENT_PLAYER_UPDATE_VIEW.
			player.View.Apply(null);
			player.Info.ShowName(true);
			player.WarpTo(packet.x, packet.y);
			player.Direction = packet.Direction;
			mPlayer = player;
			cGame.CameraToGameObject(player.Object);
			// The listeners get the player, the raw packet and mMoveSpeed; EVENT_LOAD_CONFIG
			// follows, and SpawnPlayerEnd goes to the packet controller last.
			Dispatch(EVENT_PLAYER_SPAWN, player, packet, mMoveSpeed);
			Dispatch(EVENT_LOAD_CONFIG);
			cPacket.SpawnPlayerEnd();
		}

		private static string ReadName(byte[] name)
		{
			// Trailing zero bytes are dropped after decoding, e.g. bytes 42 6F 00 00 give "Bo"; a
			// zero byte in the middle stays in the string.
			return System.Text.Encoding.UTF8.GetString(name).TrimEnd('\0');
		}

		/// <summary>
		/// A status value goes to the property of the same name (MAX_HP → MaxHP) of the local
		/// status and of the player's overhead status; CRYSTAL is the account's.
		/// </summary>
		private void OnPlayerStatus(StatusID id, object value)
		{
			// CRYSTAL goes to the account only and returns before SetStatus; MOVE_SPEED updates
			// the player and JoyPanel and then also reaches SetStatus like any other id.
			switch (id)
			{
				case StatusID.CRYSTAL:
					mAccount.Crystal = Convert.ToInt32(value);
					return;
				case StatusID.MOVE_SPEED:
					mMoveSpeed = Convert.ToInt32(value);
					if (mPlayer != null) mPlayer.MoveSpeed = mMoveSpeed;
					GetPanel<JoyPanel>().MoveSpeed = mMoveSpeed;
					break;
			}
			// The job is read before the write, so EVENT_SWITCH_JOB fires only when a JOB value
			// differs from the stored one.
			JobID job = mStatus.Job;
			SetStatus(mStatus, id, value);
			if (mPlayer != null) SetStatus(mPlayer.Status, id, value);
			if (id == StatusID.JOB && job != mStatus.Job) Dispatch(EVENT_SWITCH_JOB, mStatus.Job);
		}

		private static void SetStatus(object status, StatusID id, object value)
		{
			// Underscores are removed and names compared ignoring case: MOVE_SPEED gives
			// MOVESPEED, which matches MoveSpeed. Strings get ToString, enums go through an int,
			// other types through Convert.ChangeType, which throws on a value it cannot convert.
			// Only the first matching writable property is set; an id with none changes nothing.
			string name = id.ToString().Replace("_", string.Empty);
			foreach (System.Reflection.PropertyInfo property in status.GetType().GetProperties())
			{
				if (!property.CanWrite || string.Compare(property.Name, name, true) != 0) continue;
				property.SetValue(status, property.PropertyType == typeof(string) ? value.ToString()
					: property.PropertyType.IsEnum ? Enum.ToObject(property.PropertyType, Convert.ToInt32(value))
					: Convert.ChangeType(value, property.PropertyType));
				return;
			}
		}

		private void OnPlayerUpdateView(PacketPlayerUpdateView packet)
		{
			Player player = FindPlayer(packet.Id);
			if (player == null) return;
			// Type 0 changes the appearance, 1 the equipment, 2 both.
			if (packet.Type != 1) player.View.Appearance.SetView(packet.Index, packet.ViewId, packet.ViewColor);
			if (packet.Type != 0) player.View.Equipment.SetView(packet.Index, packet.ViewId, packet.ViewColor);
		}

		private void OnPlayerUpdateViewApply(int id)
		{
			Player player = FindPlayer(id);
			if (player == null) return;
			// The callback dispatches EVENT_PLAYER_UPDATE_VIEW with the player once Apply calls
			// it.
			player.View.Apply(() => Dispatch(EVENT_PLAYER_UPDATE_VIEW, player));
		}

		private void OnEquipment(PlayerEquipmentType type, int itemId)
		{
			// The type indexes mEquipment directly; a value above SHOES throws
			// IndexOutOfRangeException.
			mEquipment[(int)type].Id = itemId;
		}

		private Player FindPlayer(int id)
		{
			// The local player is matched first, then the world's PLAYER store; with no world the
			// result is null.
			if (mPlayer != null && mPlayer.Id == id) return mPlayer;
			MapWorld world = cMap.GetMapWorld();
			return world == null ? null : world.GetUnit<Player>(UnitType.PLAYER, id);
		}

		private BaseUnit FindUnit(UnitType type, int id)
		{
			// PLAYER goes through FindPlayer so the local player is found by the same rule; other
			// types are looked up in the world's store of that type.
			if (type == UnitType.PLAYER) return FindPlayer(id);
			MapWorld world = cMap.GetMapWorld();
			return world == null ? null : world.GetUnit<BaseUnit>(type, id);
		}

		//###################----inventory----#####################
		private void OnInventoryAddItem(InventoryType type, int index, ItemInventory item)
		{
			mInventoryManager.AddItem(type, index, item);
			Dispatch(EVENT_INVENTORY_ADD, type, index, item);
		}

		private void OnInventoryDeleteItem(InventoryType type, int index)
		{
			// The item is read before removal so EVENT_INVENTORY_DELETE listeners still get what
			// the slot held.
			ItemInventory item = mInventoryManager.GetItem(type, index);
			mInventoryManager.RemoveItem(type, index);
			Dispatch(EVENT_INVENTORY_DELETE, type, index, item);
		}

		private void OnInventoryUpdateItem(InventoryType type, int index, int amount)
		{
			ItemInventory item = mInventoryManager.GetItem(type, index);
			// An update for an empty slot is ignored.
			if (item == null) return;
			// Through the manager, so the usable total (the quick slots' amount) follows.
			mInventoryManager.RemoveItem(type, index);
			item.Amount = amount;
			mInventoryManager.AddItem(type, index, item);
			// The views refresh as for an added item; the fourth argument tells InventoryPanel it adds none.
			Dispatch(EVENT_INVENTORY_ADD, type, index, item, true);
		}

		private void OnInventoryUpdateSize(InventoryType type, int size)
		{
			mInventoryManager.SetSize(type, size);
			Dispatch(EVENT_INVENTORY_SIZE, type, size);
		}

		private void OnItemCooldown(int itemId, int msec)
		{
			// A cooldown for an item id with no usable entry creates an empty one, so the cooldown
			// is kept under that id.
			ItemUsable usable = mInventoryManager.GetItemUseable(itemId) ?? mInventoryManager.AddEmptyUseable(itemId);
			usable.CooldownTimer.Start(msec);
		}

		public Player GetPlayer()
		{
			return mPlayer;
		}

		public Status GetPlayerStatus()
		{
			return mStatus;
		}

		public Account GetAccount()
		{
			return mAccount;
		}

		public InventoryManager GetInventoryManager()
		{
			return mInventoryManager;
		}

		public SkillManager GetSkillManager()
		{
			return mSkillManager;
		}

		public QuestData GetQuest(string id)
		{
			QuestData quest;
			// A null id gives null instead of the ArgumentNullException TryGetValue would throw.
			return id != null && mQuests.TryGetValue(id, out quest) ? quest : null;
		}

		public Dictionary<string, QuestData> GetQuests()
		{
			// Callers get the live dictionary, so their changes reach the scene's quest list.
			return mQuests;
		}

		public ItemEquip[] GetEquipment()
		{
			return mEquipment;
		}

		public BaseUnit GetTarget()
		{
			return mTarget;
		}

		public bool ControlAvaliable(ControlState state)
		{
			// True only when every flag asked for is set: with only MOVE allowed, asking for MOVE
			// | ATTACK gives false.
			return (mControlState & state) == state;
		}

		public byte[][] getClimateData()
		{
			return mClimateData;
		}

		public DateTime getDatetimeInGame()
		{
			return mDatetime;
		}

		public void OnSoundActive(int id)
		{
			// Also the handler of the SoundAttach packet; the id goes to SoundResource unchanged.
			SoundResource.Instance.OnSoundActive(id);
		}
		//###################----units----#####################
		/// <summary>
		/// Builds the unit the server names (a buffered monster of the same kind is reused), puts
		/// it on its tile and tells the listeners.
		/// </summary>
		private void OnSpawnUnit(PacketSpawnUnit packet)
		{
			MapWorld world = cMap.GetMapWorld();
			// A spawn before any map, or for a type and id already in the world, is dropped; an
			// unknown type returns below without adding anything.
			if (world == null || world.HasUnit(packet.type, packet.id)) return;
			BaseUnit unit = null;
			switch (packet.type)
			{
				case UnitType.PLAYER:
					Player player = new Player(packet.id);
					player.Gender = packet.ply.gender;
					player.Weapon = packet.ply.Weapon;
					player.Range = packet.ply.Range;
					player.Status.Name = packet.ply.Name;
					player.Status.Job = packet.ply.Job;
					player.Status.Level = packet.ply.Level;
					player.Status.MaxHP = packet.ply.MaxHP;
					player.Status.HP = packet.ply.HP;
					player.MoveSpeed = packet.ply.moveSpeed;
					player.View.Appearance.SetView(packet.ply.appearance);
					player.View.Equipment.SetView(packet.ply.equipment);
					player.View.Apply(null);
					player.Info.ShowName(true);
					unit = player;
					break;
				case UnitType.MONSTER:
					// A buffered monster with the same mobId is taken over and only given the new
					// id; its name, level, HP and skin are rewritten below.
					Monster monster = world.GetBufferUnit(packet.mon.mobId) as Monster;
					if (monster != null) monster.Id = packet.id;
					else monster = new Monster(packet.id, packet.mon.mobId);
					monster.Status.Name = packet.mon.Name;
					monster.Status.Level = packet.mon.Level;
					monster.Status.MaxHP = packet.mon.MaxHP;
					monster.Status.HP = packet.mon.HP;
					monster.Status.PhaseName = packet.mon.skin;
					monster.SetAppearance();
					monster.Info.ShowName(true);
					unit = monster;
					break;
				case UnitType.NPC:
					NPC npc = new NPC(packet.id, packet.npc.npcId);
					npc.NPCName = packet.npc.NPCName;
					npc.SetAppearance();
					npc.Status.State = packet.npc.State;
					unit = npc;
					break;
				case UnitType.WARP:
					Warp warp = new Warp(packet.id);
					warp.SetName(packet.warp.NextMapName);
					unit = warp;
					break;
				case UnitType.ITEM:
					unit = new ItemDrop(packet.id, packet.item.itemDropId);
					break;
				case UnitType.CHECKPOINT:
					unit = new Checkpoint(packet.id, packet.checkpoi.checkpointId);
					break;
				case UnitType.MECHANIC:
					Mechanic mechanic = new Mechanic(packet.id, packet.mech.mechId);
					mechanic.IsInterActive = packet.mech.IsInterActive;
					unit = mechanic;
					break;
				case UnitType.STALL:
					Stall stall = new Stall(packet.id, packet.stall.viewId, packet.stall.title);
					stall.SetAppearance();
					unit = stall;
					break;
				case UnitType.BUILDING:
					Hashtable building = packet.buil.objectData;
					// Building fields come from a Hashtable; a missing key gives null, which
					// Convert.ToInt32 turns into 0.
					BuildingState state = (BuildingState)Convert.ToInt32(building["buildingState"]);
					int itemId = Convert.ToInt32(building["itemId"]);
					if ((BuildingType)Convert.ToInt32(building["buildingType"]) == BuildingType.PLANT)
					{
						Plant plant = new Plant(state, packet.id, itemId);
						plant.SetAppearance(state);
						unit = plant;
					}
					else
					{
						House house = new House(state, packet.id, itemId);
						// isLock and showState are optional; each part in HouseEquipment.EquipMask
						// is read under its enum name as key when present.
						if (building.Contains("isLock")) house.IsLock = Convert.ToBoolean(building["isLock"]);
						if (building.Contains("showState")) house.FirstShowState = (ShowState)Convert.ToInt32(building["showState"]);
						foreach (HouseEquipmentType part in HouseEquipment.EquipMask) if (building.Contains(part.ToString())) house.SetPartId(part, Convert.ToInt32(building[part.ToString()]));
						house.SetAppearance(state);
						unit = house;
					}
					break;
				case UnitType.FURNITURE:
					Furniture furniture = new Furniture(Convert.ToInt32(packet.furni.objectData["itemId"]), packet.id);
					furniture.SetAppearance();
					unit = furniture;
					break;
				default:
					return;
			}
			// Every kind ends the same way: added to the world, placed on its tile, turned, then
			// announced with EVENT_UNIT_SPAWN.
			world.AddUnit(unit);
			unit.WarpTo(packet.x, packet.y);
			unit.Direction = packet.direction;
			Dispatch(EVENT_UNIT_SPAWN, unit);
		}

		private void OnUnSpawnUnit(BaseUnit unit)
		{
			// The target is cleared first, so EVENT_NO_TARGET goes out before EVENT_UNIT_UNSPAWN
			// and before the unit leaves its map.
			if (unit == mTarget) SetTarget(null);
			Dispatch(EVENT_UNIT_UNSPAWN, unit);
			// A unit with no map is only announced.
			if (unit.Map != null) unit.Map.RemoveUnit(unit);
		}

		/// <summary>
		/// A shadow unit stays in the world but is hidden; it shows again on the next spawn.
		/// </summary>
		private void OnSpawnShadowUnit(BaseUnit unit)
		{
			if (unit == mTarget) SetTarget(null);
			unit.Hide();
		}

		/// <summary>
		/// The server asks which units are near: the answer is the player's tile.
		/// </summary>
		private void OnDistanceUnit()
		{
			// With no local player or no tile, no answer is sent.
			if (mPlayer != null && mPlayer.Tile != null) cPacket.UpdateTile(mPlayer.Tile);
		}

		private void OnNPCQuest(int id, QuestState state)
		{
			NPC npc = FindUnit(UnitType.NPC, id) as NPC;
			if (npc != null) npc.Status.State = state;
		}

		private void OnUnitStatus(UnitType type, int id, StatusID status, object value)
		{
			BaseUnit unit = FindUnit(type, id);
			// A status for the local player goes through OnPlayerStatus so mStatus, the account
			// and JoyPanel follow too. The mPlayer != null test keeps a unit not found (null) from
			// matching a null mPlayer. Other players and monsters only update their own status;
			// other types are ignored.
			if (unit == mPlayer && mPlayer != null) { OnPlayerStatus(status, value); return; }
			if (unit is Player) SetStatus(((Player)unit).Status, status, value);
			else if (unit is Monster) SetStatus(((Monster)unit).Status, status, value);
		}

		private void OnUnitDamage(DamageData data)
		{
			BaseUnit unit = FindUnit(data.Type, data.Id);
			if (unit == null) return;
			// Player.Animation.Hit takes a bool, passed false; a monster's Hit takes none. The
			// damage number comes last, with a flag true only for the local player.
			if (unit is Player) ((Player)unit).Animation.Hit(false);
			else if (unit is Monster) ((Monster)unit).Animation.Hit();
			unit.Dispatch(EVENT_UNIT_DAMAGE, data);
			new DamagePoint(data.DamageType, data.Damage, unit.Position, unit == mPlayer, unit);
		}

		private void OnUnitInterActive(int id, bool value)
		{
			Mechanic mechanic = FindUnit(UnitType.MECHANIC, id) as Mechanic;
			if (mechanic != null) mechanic.IsInterActive = value;
		}

		private void OnUnitAnimation(PacketUnitAnimation packet)
		{
			BaseUnit unit = FindUnit(packet.Type, packet.Id);
			if (unit != null) unit.Dispatch(EVENT_UNIT_ANIMATION, packet);
		}

		/// <summary>
		/// The cast bar of the unit (events 20 and 21 of its status bar) follows the cast.
		/// </summary>
		private void OnUnitCastBegin(PacketUnitCastBegin packet)
		{
			BaseUnit unit = FindUnit(packet.Type, packet.Id);
			if (unit == null) return;
			// State follows only the local player's cast.
			if (unit == mPlayer) State = ActionState.CAST;
			unit.Dispatch(EVENT_UNIT_CAST_BEGIN, packet.CastTime, packet.StarTime, packet.SkillName);
			// The focus panel shows the cast only when the caster is the current target.
			if (unit == mTarget) GetPanel<FocusTargetStatusBarPanel>().CastBegin(packet.CastTime, packet.StarTime);
		}

		private void OnUnitCastEnd(UnitType type, int id)
		{
			BaseUnit unit = FindUnit(type, id);
			if (unit == null) return;
			if (unit == mPlayer) State = ActionState.IDLE;
			unit.Dispatch(EVENT_UNIT_CAST_END);
			if (unit == mTarget) GetPanel<FocusTargetStatusBarPanel>().CastEnd();
		}

		private void OnUnitDirection(UnitType type, int id, int direction)
		{
			BaseUnit unit = FindUnit(type, id);
			if (unit != null) unit.Direction = direction;
		}

		private void OnEffect(PacketPlayEffect packet)
		{
			new Effect(packet.Id, packet.skin, packet.Name, 0, delegate(Effect effect) {
				// Placed at the packet's x and y with z 0 and played inside the callback handed to
				// Effect.
				effect.Object.transform.position = new Vector3(packet.x, packet.y);
				effect.Play();
			});
		}

		/// <summary>
		/// The effect plays on the unit; an attached effect moves with it.
		/// </summary>
		private void OnEffectAttach(PacketPlayEffectAttach packet)
		{
			BaseUnit unit = FindUnit(packet.Type, packet.Id);
			if (unit == null) return;
			new Effect(packet.EffectId, packet.EffectSkin, packet.EffectName, 0, delegate(Effect effect) {
				// The unit may have been destroyed before the callback runs; then the effect is
				// destroyed instead of played.
				if (unit.Object == null) { effect.Destory(); return; }
				// Only effects whose data has Attach are parented to the unit; others stay at the
				// position set next.
				if (effect.Data.Attach) effect.Object.transform.SetParent(unit.Object.transform);
				effect.Object.transform.position = unit.Position;
				effect.Play();
			});
		}

		/// <summary>
		/// The effect flies from the source unit to the target unit in time milliseconds.
		/// </summary>
		private void OnEffectAttachMove(PacketEffectAttachMove packet)
		{
			BaseUnit source = FindUnit(packet.TypeUnitSort, packet.IdSort);
			BaseUnit target = FindUnit(packet.TypeUnitDes, packet.IdDes);
			if (source == null || target == null) return;
			MapWorld world = cMap.GetMapWorld();
			new Effect(packet.EffectId, packet.EffectSkin, packet.EffectName, packet.time, delegate(Effect effect) {
				// The positions are read when the callback runs, not when the packet came; the
				// distance comes from IsoTools.GetIsoDistance with 64 and 32, and the time in
				// milliseconds becomes seconds, e.g. 500 gives 0.5.
				float distance = Libraries.IsoTools.GetIsoDistance((Vector2)source.Position, (Vector2)target.Position, 64f, 32f);
				effect.Object.AddComponent<MoveEffectComponent>().Setting(world, source.Position, target.Position, packet.time / 1000.0f, packet.EffectType, distance);
				effect.Play();
			});
		}

		private void OnWeaponType(UnitType type, int id, WeaponType weapon, RangeType range)
		{
			// A WeaponType packet for a unit that is not a player is ignored.
			Player player = FindUnit(type, id) as Player;
			if (player == null) return;
			player.Weapon = weapon;
			player.Range = range;
		}

		private void OnWeaponInfo(WeaponCombo[] combos)
		{
			mWeaponCombos = combos;
		}

		private void OnSetSkin(int id, string skin)
		{
			NPC npc = FindUnit(UnitType.NPC, id) as NPC;
			if (npc != null) npc.Status.SetSkin(skin);
		}

		private void OnRunEmotion(int id, int emotion)
		{
			Player player = FindPlayer(id);
			// Only players are looked up; the emotion id goes to the player's Spine helper
			// unchanged.
			if (player != null) player.Spine.runEmotion(emotion);
		}

		private void OnControlAnimation(UnitType type, int id, string animation, bool loop)
		{
			BaseUnit unit = FindUnit(type, id);
			// Uses the same unit event id as OnUnitAnimation but carries (name, loop) instead of
			// the packet, and OnSkillEffectActive carries (effect set, name), so listeners must
			// tell the shapes apart.
			if (unit != null) unit.Dispatch(EVENT_UNIT_ANIMATION, animation, loop);
		}

		/// <summary>
		/// The player's hit lands on its target: it becomes the focus target.
		/// </summary>
		private void OnFocusTargetHit(UnitType type, int id)
		{
			BaseUnit unit = FindUnit(type, id);
			// Already the target: SetTarget is skipped, so no repeat focus event or BuffTarget
			// request goes out.
			if (unit != null && unit != mTarget) SetTarget(unit);
		}

		private void OnSlideForward(byte direction)
		{
			// Only the local player's facing changes; the byte is used as the direction unchanged.
			if (mPlayer != null) mPlayer.Direction = direction;
		}

		private void OnSkillEffectActive(int id, int effectSet, string animation)
		{
			BaseUnit unit = FindUnit(UnitType.SKILL_EFFECT, id);
			if (unit != null) unit.Dispatch(EVENT_UNIT_ANIMATION, effectSet, animation);
		}

		//###################----buffs, cooldowns, control----#####################
		private void OnBuffAdd(UnitType type, int id, BuffID buff, int tick)
		{
			BaseUnit unit = FindUnit(type, id);
			// The two panel checks are separate: the local player's buffs also go to BuffInfo, the
			// target's to the focus panel, and a unit that is both updates both.
			if (unit is Player) ((Player)unit).AddBuff((int)buff);
			else if (unit is Monster) ((Monster)unit).AddBuff((int)buff);
			if (unit != null && unit == mPlayer) GetPanel<BuffInfo>().Add(buff, tick);
			if (unit != null && unit == mTarget) GetPanel<FocusTargetStatusBarPanel>().AddBuff(buff, tick);
		}

		private void OnBuffRemove(UnitType type, int id, int index)
		{
			BaseUnit unit = FindUnit(type, id);
			if (unit is Player) ((Player)unit).RemoveBuff(index);
			else if (unit is Monster) ((Monster)unit).RemoveBuff(index);
			if (unit != null && unit == mPlayer) GetPanel<BuffInfo>().Remove(index);
			if (unit != null && unit == mTarget) GetPanel<FocusTargetStatusBarPanel>().RemoveBuff(index);
		}

		private void OnBuffTarget(UnitType type, int id, BuffID buff, int tick)
		{
			// Matched by type and id, so a buff sent for an earlier target after the target
			// changed is ignored.
			if (mTarget != null && mTarget.Type == type && mTarget.Id == id)
				GetPanel<FocusTargetStatusBarPanel>().AddBuff(buff, tick);
		}

		private void OnSkillCooldown(PacketSkillCooldown packet)
		{
			// A slot not found for that job, stance and slot is ignored.
			SkillSlot slot = mSkillManager.GetSkillSlot(packet.JobType, packet.Job, packet.Stance, packet.Slot);
			if (slot != null) slot.CooldownTimer.Start(packet.Cooldown);
		}

		private void OnGlobalCooldown(int msec)
		{
			// E.g. 1500 ms gives a 1.5 s timer. A second packet before the first timer fires adds
			// another timer, and the first one to fire sets skillDelay back.
			skillDelay = false;
			AddTimer(msec / 1000f, (timer, args) => { skillDelay = true; });
		}

		private void OnDashCooldown(int msec)
		{
			DashCooldown.Start(msec);
		}

		private void OnSkillCombo(int skillId, int tick, int[] combo)
		{
			// tick is in milliseconds: 800 keeps OnAttack blocked for 0.8 s.
			NoAttackDelay = false;
			AddTimer(tick / 1000f, (timer, args) => { NoAttackDelay = true; });
		}

		/// <summary>
		/// state true grants the listed ControlState flags, false takes them away.
		/// </summary>
		private void OnControlState(bool state, int[] flags)
		{
			// Each int is cast to ControlState as given: with flags {1, 4} and state false, bits 1
			// and 4 are cleared and the rest stay.
			foreach (int flag in flags)
			{
				if (state) mControlState |= (ControlState)flag;
				else mControlState &= ~(ControlState)flag;
			}
		}

		//###################----skill----#####################
		private void OnEndLoadSkillTree(PacketEndLoadSkillTree packet)
		{
			Dispatch(EVENT_END_LOAD_SKILL_TREE);
		}

		private void OnUpdateSkillLevel(PacketUpdateSkillLevel packet)
		{
			mSkillManager.OnUpdateSkillLevel(packet);
			// SkillManager is updated before the event, so listeners read the new levels.
			Dispatch(EVENT_UPDATE_SKILL_LEVEL);
		}

		//###################----quest----#####################
		/// <summary>
		/// A quest offered by an NPC (offer true) waits for the player's answer in the quest
		/// detail; an accepted one joins the quest list.
		/// </summary>
		private void OnQuestAdd(QuestData quest, bool offer)
		{
			if (offer)
			{
				Dispatch(EVENT_QUEST_ADD, quest);
				return;
			}
			// Keyed by Id, so an accepted quest with an id already stored replaces the old entry.
			mQuests[quest.Id] = quest;
			Dispatch(EVENT_QUEST_UPDATE, quest, QuestPercent(quest));
		}

		private void OnQuestDelete(QuestData quest)
		{
			// Removing an id not stored does nothing; EVENT_QUEST_DELETE goes out either way.
			mQuests.Remove(quest.Id);
			Dispatch(EVENT_QUEST_DELETE, quest);
		}

		private void OnQuestUpdate(QuestData quest, int value)
		{
			Dispatch(EVENT_QUEST_UPDATE, quest, QuestPercent(quest));
		}

		private void OnQuestUpdateArray(QuestData quest, int goal, int index)
		{
			Dispatch(EVENT_QUEST_UPDATE, quest, QuestPercent(quest));
		}

		private void OnQuestComplete(QuestData quest)
		{
			// The quest stays in mQuests until a QuestDelete removes it.
			Dispatch(EVENT_QUEST_COMPLETE, quest);
		}

		/// <summary>
		/// The share of behaviours already done, 0 to 100.
		/// </summary>
		private static int QuestPercent(QuestData quest)
		{
			// With no behaviours the result is all or nothing by Success. Otherwise it rounds
			// down: 2 of 3 done gives 200 / 3 = 66. A null behaviour counts as not done.
			if (quest.Behaviors == null || quest.Behaviors.Length == 0) return quest.Success ? 100 : 0;
			int done = 0;
			foreach (QuestBehavior behavior in quest.Behaviors) if (behavior != null && behavior.Success) done++;
			return done * 100 / quest.Behaviors.Length;
		}

		//###################----announcement, loot----#####################
		private void OnAnnounment(string title, string message, int tick)
		{
			GetPanel<AnnouncementPanel>().SetAnnouncement(title, message, tick);
		}

		private void OnAnnounmentSwitchJob(JobID job)
		{
			Dispatch(EVENT_SWITCH_JOB, job);
		}

		private void OnLootItem(PacketLootItem packet)
		{
			GetPanel<PartyLootPanel>().OnLootItem(packet.ItemSet, packet.IsRequired, packet.Tick);
		}

		/// <summary>
		/// Someone picked an item drop: it leaves the world.
		/// </summary>
		private void OnPickItem(int charId, int dropId, int itemId, int amount)
		{
			BaseUnit unit = FindUnit(UnitType.ITEM, dropId);
			// Goes through OnUnSpawnUnit, so the drop is untargeted, announced and removed as for
			// any unspawn; a drop not in the world is ignored.
			if (unit != null) OnUnSpawnUnit(unit);
		}

		//###################----calendar----#####################
		private void OnClimateData(byte[][] data)
		{
			mClimateData = data;
		}

		private void OnDatetimeUpdate(DateTime date)
		{
			mDatetime = date;
			// Listeners get month, day, hour and minute as ints, not the DateTime.
			Dispatch(EVENT_DATETIME_UPDATE, date.Month, date.Day, date.Hour, date.Minute);
		}

		private void OnTimeUpdate(int hour, int minute)
		{
			// Year, month and day are kept; before any DatetimeUpdate they are those of the
			// default DateTime. An hour above 23 or a minute above 59 throws
			// ArgumentOutOfRangeException.
			mDatetime = new DateTime(mDatetime.Year, mDatetime.Month, mDatetime.Day, hour, minute, 0);
			Dispatch(EVENT_TIME_UPDATE, hour, minute);
		}

		/// <summary>
		/// The climate tables hold 15 bytes each, one byte for two days (day 1-2 is byte 0). The
		/// result is the day's value of each table: [0..4] the weights of the climates NONE to
		/// FIREFLY, [5] the climate of the day.
		/// </summary>
		public float[] read(int day, byte[] a, byte[] b, byte[] c, byte[] d, byte[] e, byte[] f)
		{
			// Day 1 and 2 give index 0, day 29 gives 28 / 2 = 14, day 31 gives 15, clamped to 14;
			// day 0 gives 0. The bytes are returned as floats unchanged.
			int i = Mathf.Clamp((day - 1) / 2, 0, 14);
			return new float[] { a[i], b[i], c[i], d[i], e[i], f[i] };
		}

		//###################----target and HUD input----#####################
		private void SetTarget(BaseUnit unit)
		{
			// Players and monsters are announced by events, NPCs and checkpoints go straight to
			// the focus panel, and any other unit becomes the target with no focus call. Null
			// sends EVENT_NO_TARGET; a player or monster target also sends cPacket.BuffTarget.
			mTarget = FocusTarget = unit;
			if (unit is Player) Dispatch(EVENT_FOCUS_PLAYER, unit);
			else if (unit is Monster) Dispatch(EVENT_FOCUS_MONSTER, unit);
			else if (unit is NPC) GetPanel<FocusTargetStatusBarPanel>().OnFocusNpc((NPC)unit);
			else if (unit is Checkpoint) GetPanel<FocusTargetStatusBarPanel>().OnFocusCheckpoint((Checkpoint)unit);
			if (unit == null) Dispatch(EVENT_NO_TARGET);
			else if (unit.Type == UnitType.PLAYER || unit.Type == UnitType.MONSTER) cPacket.BuffTarget(unit.Type, unit.Id);
		}

		private void OnSelectUnit(int evt, object[] arguments)
		{
			// A missing argument, or one that is not a unit, clears the target.
			SetTarget(arguments.Length > 0 ? arguments[0] as BaseUnit : null);
			// A tapped player (UnitMenuPanel 11) gets the unit menu; DisplayMenu skips the local player.
			if (evt == UnitMenuPanel.EVENT_TARGET_PLAYER && mTarget is Player) GetPanel<UnitMenuPanel>().DisplayMenu(mTarget.Id, mTarget.Position);
		}

		private void OnSelectSelf(int evt, object[] arguments)
		{
			Dispatch(EVENT_SELECT_SELF);
		}

		private void OnSelectMember(int evt, object[] arguments)
		{
			Dispatch(EVENT_SELECT_MEMBER, arguments);
		}

		/// <summary>
		/// Switches the target to the nearest monster other than the current one.
		/// </summary>
		private void OnSwitchTarget(int evt, object[] arguments)
		{
			// Distances are straight-line in world space; on a tie the first found stays, and if
			// the current target is the only monster nothing changes.
			MapWorld world = cMap.GetMapWorld();
			if (world == null || mPlayer == null) return;
			BaseUnit nearest = null;
			float best = float.MaxValue;
			foreach (BaseUnit unit in world.GetUnitStore(UnitType.MONSTER).Values)
			{
				if (unit == mTarget) continue;
				float distance = Vector3.Distance(unit.Position, mPlayer.Position);
				if (distance < best) { best = distance; nearest = unit; }
			}
			if (nearest != null) SetTarget(nearest);
		}

		/// <summary>
		/// The lock button: argument 0 is whether the lock is on; without a target it stays off.
		/// </summary>
		private void OnFixedTarget(int evt, object[] arguments)
		{
			// The dispatched bool is false only with a target and the lock reported off; with no
			// target it is true. A first argument that is not a bool throws.
			bool current = arguments.Length > 0 && (bool)arguments[0];
			Dispatch(EVENT_CHECK_TARGET, mTarget == null || current);
		}

		private void OnInterActive(int evt, object[] arguments)
		{
			// No argument falls back to the current target; an argument that is not a unit gives
			// null and nothing is sent.
			BaseUnit unit = arguments.Length > 0 ? arguments[0] as BaseUnit : mTarget;
			if (unit != null) cPacket.UnitInterActive(unit);
		}

		private void OnInterActiveCasual(int evt, object[] arguments)
		{
			BaseUnit unit = arguments.Length > 0 ? arguments[0] as BaseUnit : mTarget;
			// Chosen as in OnInterActive, but dispatched to the scene's listeners instead of sent
			// to the server.
			if (unit != null) Dispatch(EVENT_INTERACTIVE_UNIT_CASUAL, unit);
		}

		/// <summary>
		/// The dash button: the player dashes along its facing; the server answers with the dash cooldown.
		/// </summary>
		private void OnDash(int evt, object[] arguments)
		{
			Components.ControlMoveComponent control = GetPanel<JoyPanel>().GetControl;
			// && stops at the first false: without MOVE, Dash is not tried, and DashCooldown is
			// sent only when Dash returns true.
			if (control != null && ControlAvaliable(ControlState.MOVE) && control.Dash()) cPacket.DashCooldown();
		}

		private void OnJump(int evt, object[] arguments)
		{
			Components.ControlMoveComponent control = GetPanel<JoyPanel>().GetControl;
			if (control != null && ControlAvaliable(ControlState.MOVE)) control.Jump();
		}

		/// <summary>
		/// A chat line to all, party or guild (tab id, message, colour): the speaker's balloon shows it.
		/// </summary>
		private void OnChatBalloon(int evt, object[] arguments)
		{
			// The first argument is taken as the speaker's player id; a speaker not found shows
			// nothing.
			Player player = FindPlayer((int)arguments[0]);
			if (player != null) player.SetBalloonText((string)arguments[1], (Color)arguments[2]);
		}

		/// <summary>A refusal of the quick slots or the shortcut panel (its text first).</summary>
		private void OnAlert(int evt, object[] arguments)
		{
			GetPanel<NotificationPanel>().NotificationAlert((string)arguments[0]);
		}

		/// <summary>
		/// The main action held: the player attacks the target (the server answers with the damage).
		/// </summary>
		private void OnAttack(int evt, object[] arguments)
		{
			// All four checks must pass; the angle sent is from the player to the target.
			if (mPlayer == null || mTarget == null || !NoAttackDelay || !ControlAvaliable(ControlState.ATTACK)) return;
			cPacket.AttackCombo(mTarget.Id, 0, AngleTo(mTarget));
		}

		/// <summary>
		/// A skill slot of the wheel that passed the panel's checks: the skill is used on the target.
		/// </summary>
		private void OnUseSkill(int evt, object[] arguments)
		{
			SkillSlot slot = (SkillSlot)arguments[0];
			// Without a target the skill names the local player (type PLAYER, its own id) with
			// angle 0.
			cPacket.UseSkill((JobType)slot.Type, (JobID)slot.Job, slot.Stance, slot.Slot, AngleTo(mTarget),
				mTarget == null ? UnitType.PLAYER : mTarget.Type, mTarget == null ? mPlayer.Id : mTarget.Id);
		}

		private float AngleTo(BaseUnit unit)
		{
			if (unit == null || mPlayer == null) return 0f;
			// Degrees from +x, counterclockwise, -180 to 180: a unit straight above the player
			// gives 90, one straight left gives 180.
			return Mathf.Atan2(unit.Position.y - mPlayer.Position.y, unit.Position.x - mPlayer.Position.x) * Mathf.Rad2Deg;
		}
	}
}
