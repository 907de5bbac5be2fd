/*
 * Turns game actions into binary requests for the server and turns server packets back into typed
 * events. Each request method reserves its payload through Reqeust and then writes its fields into
 * the shared sender buffer in a fixed order. Each server packet id is bound in OnAddPackets to a
 * Parse handler, which reads a DataBuffer and passes typed values to the single PacketEvent.
 * Fixed-size packets return 0, so the manager consumes the registered size. Variable packets read
 * an Int16 length, return -1 until the body is buffered, and then return the header size plus the
 * body. cServer must be assigned before OnInit fetches the sender, and handlers that look up units
 * or quests go through cMap and cScene.
 */
namespace Game.GameBundle.Controller
{
	using System;
	using System.Text;
	using System.Collections;
	using System.Collections.Generic;
	using BaseGame;
	using Game.GameBundle.DataModel;
	using Game.GameBundle.DataModel.Friend;
	using Game.GameBundle.DataModel.Party;
	using Game.GameBundle.DataModel.Guild;
	using Game.GameBundle.DataModel.Item;
	using Game.GameBundle.DataModel.MMO;
	using Game.GameBundle.DataModel.Player;
	using Game.GameBundle.DataModel.Skill;
	using Game.GameBundle.DataModel.Unit;
	using Game.GameBundle.Map;
	using Game.GameBundle.Scene;
	using Game.GameBundle.Network;
	using Game.GameBundle.DataModel.Chat;
	using Game.OtherBundle.DataModel;
	using Game.OtherBundle.DataModel.Trade;
	using Game.GameBundle.DataModel.Quest;
	using Game.GameBundle.DataModel.NPC;
    using Game.GameBundle.DataModel.Fish;
    using Game.GameBundle.DataModel.Craft;
	using Game.OtherBundle.DataModel.Stall;
	using Components;
	/// <summary>
	/// Outgoing requests all write into one sender buffer, so each request method must finish all
	/// its writes before another request begins. In the method comments, numbers such as 5 = Int32
	/// + byte give the field widths in write order.
	/// </summary>
	public class PacketController : BaseController
	{
		/// <summary>
		/// Nothing in this class assigns these fields. cServer must be set before OnInit, and cMap
		/// and cScene must be set before any handler that looks up units or quests runs.
		/// </summary>
		public ServerController cServer;
		public SceneController cScene;
		public MapController cMap;
		public MapScene mScene;
		/// <summary>
		/// Every request method writes into this buffer directly after Reqeust has asked cServer
		/// for room. A request that wrote fewer or more bytes than it reserved would shift every
		/// field the server reads after it.
		/// </summary>
		private DataBuffer mSend;
		/// <summary>
		/// This is the only place parsed packets are delivered. Handlers never return data to the
		/// caller; they call a method on this object and report only how many bytes they consumed.
		/// </summary>
		private PacketEvent mPacketEvent;

		public int mPlayerCount { get; set; }
		public int mPlyCountFix = 20;

        /// <summary>
        /// The constructor sets this, so it refers to the controller that was constructed most
        /// recently.
        /// </summary>
        public static PacketController Instance { get; private set; }

        public PacketController(IBundle bd) : base(bd)
        {
            Instance = this;
        }
		public override void OnListener()
		{
			// The event's first argument must be the PacketManager that OnAddPackets fills with
			// handlers, so this listener has to be added before the server raises
			// SERVER_PACKET_DEFINE.
			mBundle.AddListener(GameEvents.SERVER_PACKET_DEFINE, OnAddPackets);
		}
		public override void OnInit()
		{
			// cServer must already be assigned here. The sender is fetched once and then reused by
			// every request method for the life of the controller.
			mSend = cServer.GetBufferSender();
			// The event object is created here and not in the constructor, so GetPacketEvent
			// returns null and CreateBinder passes null until OnInit has run.
			mPacketEvent = new PacketEvent();
		}
		public void Next()
		{
			// This passes straight to cServer.ParseNext and changes no state in this class.
			cServer.ParseNext();
		}
		public void Wait(bool state = true)
		{
			// The flag is inverted before it is passed on. Wait() and Wait(true) call
			// ParseState(false), and Wait(false) calls ParseState(true).
			cServer.ParseState(!state);
		}
		public PacketEvent GetPacketEvent()
		{
			return mPacketEvent;
		}
		public PacketBinder CreateBinder()
		{
			// Each call builds a new binder around the same PacketEvent that all handlers report
			// to.
			return new PacketBinder(mPacketEvent);
		}

		/// <summary>
		/// Starts an outgoing packet. size counts only the payload, and 2 more bytes are reserved
		/// for the Int16 command code written here. The caller must then write exactly size bytes.
		/// For example, TouchWalk passes 8, so the server is asked for 10 bytes: the command plus
		/// two Int32 coordinates.
		/// </summary>
		void Reqeust(PacketCommand packet, int size = 0)
		{
			cServer.Request(2 + size);
			// The command enum is narrowed to short, so its values must fit in 16 bits to reach
			// the server intact.
			mSend.WriteInt16((short)packet);
		}

		/// <summary>
		/// Registers a handler and a header size for each server packet id. A handler returns -1
		/// when the buffer does not yet hold the announced body. Otherwise it returns 0 or a full
		/// byte count that includes the registered header. For variable packets, the registered
		/// number is the bytes read before the length check: usually the Int16 length alone (2),
		/// and more when fields come before it. Changing a layout means changing the number here
		/// and the handler's return value together.
		/// </summary>
		void OnAddPackets(int evt, params System.Object[] args)
		{
			// The cast throws InvalidCastException if the event is raised with anything other than
			// a PacketManager in the first argument.
			PacketManager pm = (PacketManager)args[0];
            // Packets that are read as one whole structure register the size that
            // Packet.SizeOfStructure reports for that structure. Their handlers return 0, so
            // exactly that many bytes are consumed, and a change to the structure's fields changes
            // what the manager waits for.
            pm.AddPacket((int)ServerPacket.ACTIVE_PLAYER, Packet.SizeOfStructure <PacketActivePlayer>(), ParseActivePlayer);
			// Warp carries a fixed 50-byte UTF-8 field, read whole by ParseWarp.
			pm.AddPacket((int)ServerPacket.WARP, 50, ParseWarp);
			pm.AddPacket((int)ServerPacket.SPAWN_PLAYER, Packet.SizeOfStructure<PacketSpawnPlayer>(), ParseSpawnPlayer);
			// 6 = Int16 status id + Int32 value.
			pm.AddPacket((int)ServerPacket.PLAYER_STATUS_INT, 6, ParsePlayerStatusInt);
			// 4 = Int16 status id + Int16 string length, both read before the length check in
			// ParsePlayerStatusString.
			pm.AddPacket((int)ServerPacket.PLAYER_STATUS_STRING, 4, ParsePlayerStatusString);
			pm.AddPacket((int)ServerPacket.PLAYER_UPDATE_VIEW, Packet.SizeOfStructure<PacketPlayerUpdateView>(), ParsePlayerUpdateView);
			// 4 = one Int32, read by ParsePlayerUpdateViewApply.
			pm.AddPacket((int)ServerPacket.PLAYER_UPDATE_VIEW_APPLY, 4, ParsePlayerUpdateViewApply);
			// 5 = equipment type byte + Int32 item id.
			pm.AddPacket((int)ServerPacket.EQUIPMENT, 5, ParseEquipment);
			// 15 = type byte + Int16 index + item type byte + subtype byte + Int32 id + Int16
			// amount + Int32 equip mask.
			pm.AddPacket((int)ServerPacket.INVENTORY_ADD, 15, ParseInventoryAddItem);
            // INVENTORY_DELETE is 3 = inventory type byte + Int16 index. INVENTORY_UPDATE adds one
            // more Int16 to make 5, and INVENTORY_UPDATE_SIZE is a type byte plus an Int16, which
            // is 3.
            pm.AddPacket((int)ServerPacket.INVENTORY_DELETE, 3, ParseInventoryDeleteItem);
            pm.AddPacket((int)ServerPacket.INVENTORY_UPDATE, 5, ParseInventoryUpdateItem);
            pm.AddPacket((int)ServerPacket.INVENTORY_UPDATE_SIZE, 3, ParseInventoryUpdateSize);
			// Where a registered 2 belongs to a handler that starts with ReadInt16 and a
			// ReadLength check, the 2 is the length prefix, and that handler returns 2 + length.
			// Almost every 2 in this table is of that kind. LAND_ACTION, SHOW_TUTORIAL and
			// CHECKPOINT_ACTIVE instead register a fixed Int16 value, and TIME_UPDATE registers
			// two single bytes. JOB_DATA's 2 is a count that also equals the body length.
			pm.AddPacket((int)ServerPacket.SPAWN_UNIT, 2, ParseSpawnUnit);
			// 8 = Int32 unit type + Int32 id. UNSPAWN_UNIT, LEAVE_UNIT, SPAWN_UNIT_SHADOW,
			// UNIT_CAST_END and SYNC_WAYPOINT_CANCEL all use this pair, and their handlers return
			// 0.
			pm.AddPacket((int)ServerPacket.UNSPAWN_UNIT, 8, ParseUnSpawnUnit);
			pm.AddPacket((int)ServerPacket.UNSPAWN_UNIT_STRINGID, 2, ParseUnSpawnUnitStringId);
			// 12 = Int32 unit type + Int32 id + bool play + Int16 length + byte count, all read
			// before the length check.
			pm.AddPacket((int)ServerPacket.UNIT_SYNC_WAYPOINT, 12, ParseSyncWaypoint);
			// 8 = Int32 NPC id + two Int16 face values. ParseNPCImage returns 8, which is the same
			// count as the 0 that most fixed handlers return.
			pm.AddPacket((int)ServerPacket.NPC_IMAGE, 8, ParseNPCImage);
			pm.AddPacket((int)ServerPacket.NPC_MESSAGE, 2, ParseNPCMessage);
			pm.AddPacket((int)ServerPacket.NPC_MENU, 2, ParseNPCMenu);
			// A registered size of 0 means the packet is only its id. These handlers read nothing
			// and only raise their event.
			pm.AddPacket((int)ServerPacket.NPC_BUTTON_NEXT, 0, ParseNPCNextButton);
			pm.AddPacket((int)ServerPacket.NPC_BUTTON_CLOSE, 0, ParseNPCCloseButton);
			pm.AddPacket((int)ServerPacket.NPC_UI_EXIT, 0, ParseNPCUIExit);
			// 5 = Int32 id + quest state byte.
			pm.AddPacket((int)ServerPacket.NPC_QUEST, 5, ParseNPCQuest);
			pm.AddPacket((int)ServerPacket.CHAT_MESSAGE, 2, ParseChatMessage);
			pm.AddPacket((int)ServerPacket.CHAT_ALERT, 2, ParseChatAlert);
            pm.AddPacket((int)ServerPacket.CHAT_ALERT_ITEM, 2, ParseChatAlertItem);
			pm.AddPacket((int)ServerPacket.GROUP_MEMBER, 2, ParseGroupMember);
            pm.AddPacket((int)ServerPacket.GROUP_MEMBER_COUNT, 7, ParseGroupMemberCount);
            pm.AddPacket((int)ServerPacket.GROUP_INVITE, 2, ParseGroupInvite);
			// 5 = group type byte + Int32 id.
			pm.AddPacket((int)ServerPacket.GROUP_DELETE, 5, ParseGroupDelete);
			pm.AddPacket((int)ServerPacket.GROUP_MEMBER_OFFLINE, 6, ParseGroupOffline);
			pm.AddPacket((int)ServerPacket.STATUS_DETAIL, 2, ParseStatusDetail);
			// PRE_LOAD_SKILL_TREE and END_LOAD_SKILL_TREE each carry only a job type byte.
			pm.AddPacket((int)ServerPacket.PRE_LOAD_SKILL_TREE, 1, ParsePreLoadSkillTree);
            pm.AddPacket((int)ServerPacket.STANCE_SKILL_TREE, 2, ParseStanceSkillTree);
			pm.AddPacket((int)ServerPacket.SLOT_SKILL_TREE, 2, ParseSlotSkillTree);
			pm.AddPacket((int)ServerPacket.END_LOAD_SKILL_TREE, 1, ParseEndLoadSkillTree);
			// 8 = job type byte + Int32 job + stance, slot and level bytes.
			pm.AddPacket((int)ServerPacket.UPDATE_SKILL_LEVEL, 8, ParseUpdateSkillLevel);
			// 14 = job type byte + Int32 job + stance byte + slot byte + Int32 skill id + level,
			// max level and upgrade point bytes.
			pm.AddPacket((int)ServerPacket.SKILL_DETAIL, 14, ParseSkillDetail);
			// 8 = two Int32 values, passed on in read order.
			pm.AddPacket((int)ServerPacket.ITEM_COOLDOWN, 8, ParseItemCooldown);
			pm.AddPacket((int)ServerPacket.JOB_DATA, 2, ParseJobInfo);
			// 15 = Int32 unit type + Int32 id + animation byte + value byte + float speed + bool
			// combo flag.
			pm.AddPacket((int)ServerPacket.UNIT_ANIMATION, 15, ParseUnitAnimation);
			// 4 = the Int32 id of the new party leader.
			pm.AddPacket((int)ServerPacket.PARTY_UPDATE_LEADER, 4, ParsePartyUpdateLeader);
			pm.AddPacket((int)ServerPacket.QUEST_ADD, 2, ParseQuestAdd);
			pm.AddPacket((int)ServerPacket.QUEST_DELETE, 2, ParseQuestDelete);
			pm.AddPacket((int)ServerPacket.QUEST_FOLLOW, 2, ParseQuestFollow);
			pm.AddPacket((int)ServerPacket.QUEST_UPDATE, 2, ParseQuestUpdate);
			pm.AddPacket((int)ServerPacket.QUEST_BEHAVIOR_UPDATE_FLAG, 2, ParseQuestBehaviorUpdateFlag);
			pm.AddPacket((int)ServerPacket.QUEST_BEHAVIOR_UPDATE_DESCRIPTION, 2, ParseQuestBehaviorUpdateDescription);
			pm.AddPacket((int)ServerPacket.QUEST_BEHAVIOR_UPDATE_VALUE, 2, ParseQuestBehaviorUpdateValue);
			pm.AddPacket((int)ServerPacket.QUEST_BEHAVIOR_UPDATE_ARRAY_VALUE, 2, ParseQuestBehaviorUpdateArrayValue);
            pm.AddPacket((int)ServerPacket.QUEST_COMPLETE, 2, ParseQuestComplete);
            pm.AddPacket((int)ServerPacket.QUESTBAR_OPEN, 10, ParseQuestBarOpen);
			pm.AddPacket((int)ServerPacket.QUESTBAR_INFO_PRE_LOAD, 2, ParseQuestBarInfoPreLoad);
            pm.AddPacket((int)ServerPacket.QUESTBAR_INFO_END_LOAD, 0, ParseQuestBarInfoEndLoad);
            pm.AddPacket((int)ServerPacket.QUESTBAR_NPC_OPEN, 0, ParseQuestBarNPCOpen);
            pm.AddPacket((int)ServerPacket.QUESTBAR_COMPLETE, 2, ParseQuestBarComplete);
            pm.AddPacket((int)ServerPacket.SHOP_PRE_LOAD, 0, ParseShopPreLoad);
			// 14 = Int32 item id + item type byte + stackable bool + Int32 gold + Int32 crystal.
			// Each SHOP_ITEM_LOAD packet carries one item.
			pm.AddPacket((int)ServerPacket.SHOP_ITEM_LOAD, 14, ParseShopItemLoad);
			pm.AddPacket((int)ServerPacket.SHOP_END_LOAD, 0, ParseShopEndLoad);
			pm.AddPacket((int)ServerPacket.SHOP_SELL_OPEN, 6, ParseSellOpen);
			pm.AddPacket((int)ServerPacket.UNIT_STATUS_INT, 14, ParseUnitStatusInt);
			pm.AddPacket((int)ServerPacket.UNIT_STATUS_STRING, 2, ParseUnitStatusString);
			// 26 = the fixed damage fields, which follow the Int16 length prefix. The damage fields
			// are checked against that length before they are read.
			pm.AddPacket((int)ServerPacket.UNIT_DAMAGE, 26, ParseUnitDamage);
			// 5 = Int32 id + bool. ParseUnitInterActive returns 5, which matches this number.
			pm.AddPacket((int)ServerPacket.UNIT_INTERACTIVE, 5, ParseUnitInterActive);
			pm.AddPacket((int)ServerPacket.UNIT_SYNC_WAYPOINT_CANCEL, 8, ParseSyncWaypointCancel);
			// 21 = Int32 id + bool online + four Int32 HP/MP values.
			pm.AddPacket((int)ServerPacket.PARTY_INFO, 21, ParsePartyInfo);
			// 10 = Int32 member id + Int16 status id + Int32 value.
			pm.AddPacket((int)ServerPacket.PARTY_STATUS_INT, 10, ParsePartyStatusInt);
			// 8 = Int32 id + Int16 status id + Int16 string length, read before the length check.
			pm.AddPacket((int)ServerPacket.PARTY_STATUS_STRING, 8, ParsePartyStatusString);
			pm.AddPacket((int)ServerPacket.UNIT_CAST_BEGIN, 2, ParseUnitCastBegin);
			pm.AddPacket((int)ServerPacket.UNIT_CAST_END, 8, ParseUnitCastEnd);
            // 9 = Int32 unit type + Int32 id + direction byte.
            pm.AddPacket((int)ServerPacket.UNIT_DIRECTION, 9, ParseDirection);
            pm.AddPacket((int)ServerPacket.EFFECT, 2, ParseEffect);
			pm.AddPacket((int)ServerPacket.EFFECT_ATTACH, 2, ParseEffectAttach);
			pm.AddPacket((int)ServerPacket.EFFECT_ATTACH_MOVE, 2, ParseEffectAttachMove);
			pm.AddPacket((int)ServerPacket.UNIT_WEAPON_TYPE, 10, ParseWeaponType);
			pm.AddPacket((int)ServerPacket.UNIT_WEAPON_INFO, 2, ParseWeaponInfo);
			// 8 = job type, job, stance and slot bytes + Int32 cooldown. The job is a single byte
			// here.
			pm.AddPacket((int)ServerPacket.SKILL_COOLDOWN, 8, ParseSkillCooldown);
			// BUFF_ADD and BUFF_TARGET are 14 = Int32 unit type + Int32 id + Int16 buff id + Int32
			// value. BUFF_REMOVE drops the last Int32 and is 10.
			pm.AddPacket((int)ServerPacket.BUFF_ADD, 14, ParseBuffAdd);
			pm.AddPacket((int)ServerPacket.BUFF_REMOVE, 10, ParseBuffRemove);
			pm.AddPacket((int)ServerPacket.BUFF_TARGET, 14, ParseBuffTarget);
			// LAND_TYPE, LAND_OBJECT_SAVE, LAND_OBJECT_REMOVE, MAP_ENVIRONMENT, MAP_CLIMATE_START,
			// FISHING_END, CRAFT_ACTION, STALL_OPEN, STALL_CHAT_REQUEST, TRADE_END, SLIDE_FORWARD
			// and ANNOUNMENT_SWITCH_JOB are each a single byte or bool.
			pm.AddPacket((int)ServerPacket.LAND_TYPE, 1, ParseLandType);
            // Here the 2 is a fixed Int16 action value, not a length prefix, so ParseLandAction
            // reads it and returns 0.
            pm.AddPacket((int)ServerPacket.LAND_ACTION, 2, ParseLandAction);
            pm.AddPacket((int)ServerPacket.LAND_OBJECT_SAVE, 1, ParseLandObjectSave);
			pm.AddPacket((int)ServerPacket.LAND_OBJECT_REMOVE, 1, ParseLandObjectRemove);
            pm.AddPacket((int)ServerPacket.LAND_OBJECT_UPDATE, 2, ParseLandObjectUpdate);
            pm.AddPacket((int)ServerPacket.LAND_OBJECT_INFO, 2, ParseLandObjectInfo);
            // 5 = bool + Int32.
            pm.AddPacket((int)ServerPacket.PLAYER_RESURRECT_SELECTION, 5, ParsePlayerResurrectSelection);
			pm.AddPacket((int)ServerPacket.MAP_ENVIRONMENT, 1, ParseMapEnvironment);
			pm.AddPacket((int)ServerPacket.MAP_CLIMATE_START, 1, ParseMapClimateStart);
			pm.AddPacket((int)ServerPacket.MAP_CLIMATE_STOP, 0, ParseMapClimateStop);
            pm.AddPacket((int)ServerPacket.CONTROL_STATE, 2, ParseControlState);
			pm.AddPacket((int)ServerPacket.SET_SKIN, 2, ParseSetSkin);
			// DASH_COOLDOWN, GLOBAL_COOLDOWN, ANNOUNMENT_PICK_ITEM, STALL_VIEWER_COUNT,
			// STALL_VIEWER_LEAVE, STALL_LIKE_COUNT, STALL_REVENUE and TRADE_UPDATE_GOLD are each a
			// single Int32.
			pm.AddPacket((int)ServerPacket.DASH_COOLDOWN, 4, ParseDashCooldown);
			pm.AddPacket((int)ServerPacket.ANNOUNMENT, 2, ParseAnnounment);
			pm.AddPacket((int)ServerPacket.ANNOUNMENT_SWITCH_JOB, 1, ParseAnnounmentSwitchJob);
			pm.AddPacket((int)ServerPacket.ANNOUNMENT_PICK_ITEM, 4, ParseAnnounmentPickItem);
			pm.AddPacket((int)ServerPacket.LOOT_ITEM, 2, ParseLootItem);
			pm.AddPacket((int)ServerPacket.KEEP_ITEM, 12, ParseKeepItem);
			// The 2 is a fixed Int16 tutorial id, not a length.
			pm.AddPacket((int)ServerPacket.SHOW_TUTORIAL, 2, ParseShowTutorial);
			pm.AddPacket((int)ServerPacket.SKILL_COMBO, 2, ParseSkillCombo);
			pm.AddPacket((int)ServerPacket.GLOBAL_COOLDOWN, 4, ParseGlobalCooldown);
			// RUN_EMOTION and FOCUS_TARGET_HIT are two Int32 values each. For FOCUS_TARGET_HIT the
			// first is a unit type.
			pm.AddPacket((int)ServerPacket.RUN_EMOTION, 8, ParseRunEmotion);
			pm.AddPacket((int)ServerPacket.FOCUS_TARGET_HIT, 8, ParseFocusTargetHit);
			pm.AddPacket((int)ServerPacket.CHECKPOINT, 2, ParseCheckpoints);
			// The 2 is a fixed Int16 checkpoint id, not a length.
			pm.AddPacket((int)ServerPacket.CHECKPOINT_ACTIVE, 2, ParseCheckpointActive);
			pm.AddPacket((int)ServerPacket.CHECKPOINT_INFO, 7, ParseCheckpointInfo);
			// 18 = Int32 fish id + four Int16 pattern entries + Int16 stamina + 4-byte key.
			pm.AddPacket((int)ServerPacket.FISHING_START, 18, ParseFishingStart);
			pm.AddPacket((int)ServerPacket.FISHING_END, 1, ParseFishingEnd);
            pm.AddPacket((int)ServerPacket.CRAFT_INFO, 2, ParseCraftInfo);
			pm.AddPacket((int)ServerPacket.CRAFT_DETAIL, 2, ParseCraftDetail);
			pm.AddPacket((int)ServerPacket.CRAFT_ACTION, 1, ParseCraftAction);
			pm.AddPacket((int)ServerPacket.CRAFT_SYNC, 7, ParseCraftSync);
			pm.AddPacket((int)ServerPacket.STALL_REQUEST, 3, ParseStallRequest);
			// 8 = two Int32 values.
			pm.AddPacket((int)ServerPacket.STALL_SKIN, 8, ParseStallSkin);
            pm.AddPacket((int)ServerPacket.STALL_OPEN, 1, ParseStallOpen);
            pm.AddPacket((int)ServerPacket.STALL_TITLE, 2, ParseStallTitle);
            pm.AddPacket((int)ServerPacket.STALL_INFO, 2, ParseStallInfo);
            pm.AddPacket((int)ServerPacket.STALL_ITEM, 2, ParseStallItem);
			pm.AddPacket((int)ServerPacket.STALL_VIEWER, 2, ParseStallViewer);
			pm.AddPacket((int)ServerPacket.STALL_VIEWER_COUNT, 4, ParseStallViewerCount);
			pm.AddPacket((int)ServerPacket.STALL_VIEWER_LEAVE, 4, ParseStallViewerLeave);
            pm.AddPacket((int)ServerPacket.STALL_LIKE_COUNT, 4, ParseStallLikeCount);
            pm.AddPacket((int)ServerPacket.STALL_CHAT, 2, ParseStallChat);
            pm.AddPacket((int)ServerPacket.STALL_CHAT_REQUEST, 1, ParseStallChatRequest);
			pm.AddPacket((int)ServerPacket.STALL_REVENUE, 4, ParseStallRevenue);
			pm.AddPacket((int)ServerPacket.STALL_CLOSE, 0, ParseStallClose);
			pm.AddPacket((int)ServerPacket.STALL_CLOSE_WARNING, 0, ParseStallCloseWarning);
			pm.AddPacket((int)ServerPacket.TRADE_REQUEST, 2, ParseTradeRequest);
			pm.AddPacket((int)ServerPacket.TRADE_ACCEPT, 2, ParseTradeAccept);
			pm.AddPacket((int)ServerPacket.TRADE_END, 1, ParseTradeEnd);
			// 8 = Int32 item id + Int16 amount + Int16 trade slot.
			pm.AddPacket((int)ServerPacket.TRADE_UPDATE_SLOT, 8, ParseTradeUpdateSlot);
			pm.AddPacket((int)ServerPacket.TRADE_UPDATE_GOLD, 4, ParseTradeUpdateGold);
			pm.AddPacket((int)ServerPacket.TRADE_CONFIRM, 2, ParseTradeConfirm);
            pm.AddPacket((int)ServerPacket.MAPICON_SPAWN, 2, ParseMapIconSpawn);
			pm.AddPacket((int)ServerPacket.MAPWORLD_QUEST, 2, ParseMapWorldQuest);
			pm.AddPacket((int)ServerPacket.MINIMAP_SPAWN, 2, ParseMinimapSpawn);
			// 8 = Int32 id + Int32 unit type, in that order.
			pm.AddPacket((int)ServerPacket.MINIMAP_UNSPAWN, 8, ParseMinimapUnspawn);
            pm.AddPacket((int)ServerPacket.MINIMAP_REMOVE_PARTY, 0, ParseMinimapRemoveParty);
			pm.AddPacket((int)ServerPacket.MINIMAP_MONSTER_AREA, 8, ParseMinimapMonsterArea);
			pm.AddPacket((int)ServerPacket.ITEM_DETAIL, 2, ParseItemDetail);
			pm.AddPacket((int)ServerPacket.SLIDE_FORWARD, 1, ParseSlideForward);
			pm.AddPacket((int)ServerPacket.SKILL_EFFECT_ACTIVE, 2, ParseSkillEffectActive);
			pm.AddPacket((int)ServerPacket.SOUND_ATTACH, 4, ParseSoundAttach);
            pm.AddPacket((int)ServerPacket.CONTROL_ANIMATION, 2, ParseControlAnimation);
            pm.AddPacket((int)ServerPacket.CLIMATE_DATA, 2, ParseClimateData);
            // 4 = day, month, hour and minute bytes.
            pm.AddPacket((int)ServerPacket.DATETIME_UPDATE, 4, ParseDatetimeUpdate);
            // The 2 here is an hour byte and a minute byte, not a length prefix.
            pm.AddPacket((int)ServerPacket.TIME_UPDATE, 2, ParseTimeUpdate);
			pm.AddPacket((int)ServerPacket.LEAVE_UNIT, 8, ParseLeaveUnit);
			pm.AddPacket((int)ServerPacket.DISTANCE_UNIT, 0, ParseDistanceUnit);
			pm.AddPacket((int)ServerPacket.SPAWN_UNIT_SHADOW, 8, ParseSpawnShadowUnit);
		}

		///////////
		// LOGIN //
		///////////
		public void OnChannel()
		{
			// No payload follows, so only the 2-byte command is sent.
			Reqeust(PacketCommand.ON_CHANNEL,0);
		}
		public void ActivePlayer(int slot)
		{
			// 1 = slot byte. Only the low 8 bits of slot survive the cast.
			Reqeust(PacketCommand.ACTIVE_PLAYER,1);
			mSend.WriteByte((byte)slot);
		}
		public void TouchWalk(int x, int y)
		{
			Reqeust(PacketCommand.TOUCH_WALK, 8);
			mSend.WriteInt32((int)x);
			mSend.WriteInt32((int)y);
		}
		public void Warp()
		{
			// Warp, SpawnPlayerEnd and the other requests with size 0 send only their command
			// code.
			Reqeust(PacketCommand.WARP,0);
		}
		public void SpawnPlayerEnd()
		{
			Reqeust(PacketCommand.SPAWN_PLAYER_END, 0);
		}
		////////////////
		// EQUIPMENT //
		////////////////
		public void Equip(int index)
		{
			// 2 = Int16 inventory index. The cast keeps only the low 16 bits of index.
			Reqeust(PacketCommand.EQUIP, 2);
			mSend.WriteInt16((short)index);
		}
		public void UnEquip(PlayerEquipmentType type)
		{
			// 1 = equipment type byte.
			Reqeust(PacketCommand.UNEQUIP, 1);
			mSend.WriteByte((byte)type);
		}
		public void EquipmentDetail(int detailId, PlayerEquipmentType type)
		{
			// 5 = Int32 detail id + equipment type byte, in that order.
			Reqeust(PacketCommand.EQUIPMENT_DETAIL, 5);
			mSend.WriteInt32(detailId);
			mSend.WriteByte((byte)type);
		}
		/////////////
		// ITEM //
		/////////////
		public void ItemDetail(int detailId)
		{
			// This goes out under the EQUIPMENT_DETAIL command with only the 4-byte id and no type
			// byte, one byte shorter than the EquipmentDetail payload.
			Reqeust(PacketCommand.EQUIPMENT_DETAIL, 4);
			mSend.WriteInt32(detailId);
		}
		//////////////
		// INVENTORY //
		//////////////
		public void InventoryDetail(int detailId, InventoryType type, int index)
		{
			// 7 = Int32 detail id + inventory type byte + Int16 index.
			Reqeust(PacketCommand.INVENTORY_DETAIL, 7);
			mSend.WriteInt32(detailId);
			mSend.WriteByte((byte)type);
			mSend.WriteInt16((short)index);
		}
		public void InventoryDeleteItem(InventoryType type, int index, int amount)
		{
			// 5 = inventory type byte + Int16 index + Int16 amount.
			Reqeust(PacketCommand.INVENTORY_DELETE_ITEM, 5);
			mSend.WriteByte((byte)type);
			mSend.WriteInt16((short)index);
			mSend.WriteInt16((short)amount);
		}
		///////////
		// MOVEMENT//
		///////////
		public void SyncWaypoint(MoveWaypoint[] waypoints)
		{
			// Each waypoint takes 18 bytes: one direction byte, four floats (x, y, time, animation
			// scale) and one action byte. For example, 2 waypoints give size 36.
			int size = waypoints.Length*18;
			// The 3 extra bytes are the Int16 size field and the byte count written next. With 2
			// waypoints this requests 39 payload bytes.
			Reqeust(PacketCommand.SYNC_WAYPOINT, 3 + size);
			mSend.WriteInt16((short)size);
			// The count goes out as a byte, so no more than 255 waypoints fit in one request.
			mSend.WriteByte((byte)waypoints.Length);
			// The fields must be written in the same order in which ParseSyncWaypoint reads
			// waypoints from the server, because both sides use the same 18-byte entry.
			foreach (MoveWaypoint c in waypoints)
			{
				mSend.WriteByte(c.Direction);
				mSend.WriteFloat(c.x);
				mSend.WriteFloat(c.y);
				mSend.WriteFloat(c.Time);
				mSend.WriteFloat(c.AnimationScale);
				mSend.WriteByte(c.Action);
			}
		}

		//////////
		// TILE //
		//////////
		public void UpdateTile(Tile tile)
		{
			// 4 = two Int16 tile coordinates, each narrowed from int.
			Reqeust(PacketCommand.UPDATE_TILE, 4);
			mSend.WriteInt16((short)tile.x);
			mSend.WriteInt16((short)tile.y);
		}
		///////////
		// NPC ///
		//////////
		public void NPCMenu(int index)
		{
			// 1 = menu entry index, as a byte. It matches the byte-sized entry count in
			// ParseNPCMenu.
			Reqeust(PacketCommand.NPC_MENU, 1);
			mSend.WriteByte((byte)index);
		}
		public void NPCNextButton()
		{
			Reqeust(PacketCommand.NPC_BUTTON_NEXT, 0);
		}
		public void NPCCloseButton()
		{
			Reqeust(PacketCommand.NPC_BUTTON_CLOSE, 0);
		}
		public void NPCExitButton()
		{
			// The exit request sends only its command, like the next and close buttons.
			Reqeust(PacketCommand.NPC_BUTTON_EXIT, 0);
		}
		///////////
		// CHAT ///
		//////////
		public void ChatMessage(ChatType type, int id, string message)
		{
			// The length prefix counts encoded UTF-8 bytes, not characters, so it is taken from
			// the byte array.
			byte[] messageByte = Encoding.UTF8.GetBytes(message);
			// 7 = type byte + Int32 id + Int16 message length. For the two-character message "hi",
			// size is 9.
			int size = 7 + messageByte.Length;

			// The extra 2 covers the Int16 size field itself. For "hi" that makes 11 payload bytes
			// after the command.
			Reqeust(PacketCommand.CHAT_MESSAGE, 2 + size);
			mSend.WriteInt16((short)size);
			// The type byte follows the size field. The server's own CHAT_MESSAGE packet has a
			// different layout, with a tab id, tab name and sender name, as read in
			// ParseChatMessage.
			mSend.WriteByte((byte)type);
			mSend.WriteInt32((int)id);
			mSend.WriteInt16((short)messageByte.Length);
			mSend.WriteBytes(messageByte);
		}
		public void ChatAlret(int id, string message)
		{
			byte[] messageByte = Encoding.UTF8.GetBytes(message);
			// 6 = Int32 id + Int16 message length, followed by the message bytes.
			int size = 6 + messageByte.Length;

			// For a 3-byte message, size is 9 and 11 payload bytes are requested.
			Reqeust(PacketCommand.CHAT_ALERT, 2 + size);
			mSend.WriteInt16((short)size);
			mSend.WriteInt32((int)id);
			mSend.WriteInt16((short)messageByte.Length);
			mSend.WriteBytes(messageByte);
		}
		////////////
		// GROUP ///
		////////////
		public void GroupMember(int loadId, GroupType type)
		{
			// 5 = Int32 load id + group type byte.
			Reqeust(PacketCommand.GROUP_MEMBER, 5);
			mSend.WriteInt32(loadId);
			mSend.WriteByte((byte)type);
		}
		public void GroupInvite(GroupType type, string name)
		{
			byte[] byteName = Encoding.UTF8.GetBytes(name);
			// 3 = group type byte + Int16 name length. A 5-byte name gives size 8, and 10 bytes
			// are requested with the size field.
			int size = 3 + byteName.Length;

			Reqeust(PacketCommand.GROUP_INVITE, 2 + size);
			// Each name is sent as UTF-8 bytes with an Int16 length, inside an outer Int16 size
			// that counts the type byte and name fields.
			mSend.WriteInt16((short)size);
			mSend.WriteByte((byte)type);
			mSend.WriteInt16((short)byteName.Length);
			mSend.WriteBytes(byteName);
		}
		public void GroupAccept(GroupType type, int id, bool flag)
		{
			// 6 = group type byte + Int32 id + bool.
			Reqeust(PacketCommand.GROUP_ACCEPT, 6);
			mSend.WriteByte((byte)type);
			mSend.WriteInt32((int)id);
			mSend.WriteBool(flag);
		}
		public void GroupDelete(GroupType type, int id)
		{
			// 5 = group type byte + Int32 id.
			Reqeust(PacketCommand.GROUP_DELETE, 5);
			mSend.WriteByte((byte)type);
			mSend.WriteInt32((int)id);
		}
		/////////////
		// STATUS ///
		/////////////
		public void StatusDetail(int loadId, int id)
		{
			// 8 = Int32 load id + Int32 id.
			Reqeust(PacketCommand.STATUS_DETAIL, 8);
			mSend.WriteInt32(loadId);
			mSend.WriteInt32((int)id);
		}
		////////////
		// SKILL ///
		////////////
		public void UpdateSkillLevel(JobType jobType, JobID job, int stance, int slot)
		{
			// 7 = job type byte + Int32 job + stance byte + slot byte. The server's
			// UPDATE_SKILL_LEVEL packet uses the same fields plus a level byte, which makes its
			// registered 8.
			Reqeust(PacketCommand.UPDATE_SKILL_LEVEL, 7);
			mSend.WriteByte((byte)jobType);
			mSend.WriteInt32((int)job);
			mSend.WriteByte((byte)stance);
			mSend.WriteByte((byte)slot);
		}
		public void SkillDetail(JobType jobType, JobID job, int stance, int slot)
		{
			// This uses the same 7-byte layout as UpdateSkillLevel, and only the command code
			// differs.
			Reqeust(PacketCommand.SKILL_DETAIL, 7);
			mSend.WriteByte((byte)jobType);
			mSend.WriteInt32((int)job);
			mSend.WriteByte((byte)stance);
			mSend.WriteByte((byte)slot);
		}
		/////////////
		// ITEMS ///
		/////////////
		public void UseItem(int id)
		{
			// 4 = Int32 item id.
			Reqeust(PacketCommand.USE_ITEM, 4);
			mSend.WriteInt32(id);
		}
		///////////////
		// UNIT //
		/////////
		public void PlayerAnimation(PlayerAnimationID id, int value)
		{
			// 2 = animation id byte + value byte.
			Reqeust(PacketCommand.UNIT_ANIMATION, 2);
			mSend.WriteByte((byte)id);
			mSend.WriteByte((byte)value);
		}
		public void UnitActive(UnitType type, int id)
		{
			// 8 = Int32 unit type + Int32 id.
			Reqeust(PacketCommand.UNIT_ACTIVE, 8);
			mSend.WriteInt32((int)type);
			mSend.WriteInt32(id);
		}
		////////////
		// PARTY ///
		////////////
		public void PartyUpdateLeader(int id)
		{
			// 4 = Int32 id of the member to make leader.
			Reqeust(PacketCommand.PARTY_UPDATE_LEADER, 4);
			mSend.WriteInt32(id);
		}
        ////////////
        // QUEST ///
        ////////////
        public void QuestAdd(bool accept)
        {
            // 1 = a single bool.
            Reqeust(PacketCommand.QUEST_ADD, 1);
            mSend.WriteBool(accept);
        }
        public void QuestDelete(string id)
        {
            byte[] quest = Encoding.UTF8.GetBytes((string)id);
            // Quest ids are sent with only their Int16 byte length in front and no outer size
            // field, so the request is 2 + id bytes.
            int size = 2 + quest.Length;
            Reqeust(PacketCommand.QUEST_DELETE, size);
            mSend.WriteInt16((short)quest.Length);
            mSend.WriteBytes(quest);
        }
        public void QuestFollow(string id)
        {
            byte[] quest = Encoding.UTF8.GetBytes((string)id);
            int size = 2 + quest.Length;
            // The layout is the same as QuestDelete: an Int16 byte length and then the id bytes,
            // with no outer size field. A 6-byte id requests 8 bytes.
            Reqeust(PacketCommand.QUEST_FOLLOW, size);
            mSend.WriteInt16((short)quest.Length);
            mSend.WriteBytes(quest);
        }
        public void QuestComplete(bool accept)
        {
            Reqeust(PacketCommand.QUEST_COMPLETE, 1);
            mSend.WriteBool(accept);
        }
        public void QuestBarInfo(int type)
        {
            // The quest bar type goes out as one byte under the QUESTBAR_INFO_PRE_LOAD command.
            Reqeust(PacketCommand.QUESTBAR_INFO_PRE_LOAD, 1);
            mSend.WriteByte((byte)type);
        }
        public void QuestBarAdd(string id)
        {
            byte[] quest = Encoding.UTF8.GetBytes((string)id);
            int size = 2 + quest.Length;
            // QuestBarAdd and QuestBarComplete send the quest id in the same 2 + length form as
            // QuestDelete.
            Reqeust(PacketCommand.QUESTBAR_ADD, size);
            mSend.WriteInt16((short)quest.Length);
            mSend.WriteBytes(quest);
        }
        public void QuestBarComplete(string id)
        {
            byte[] quest = Encoding.UTF8.GetBytes((string)id);
            int size = 2 + quest.Length;
            Reqeust(PacketCommand.QUESTBAR_COMPLETE, size);
            mSend.WriteInt16((short)quest.Length);
            mSend.WriteBytes(quest);
        }
		///////////
		// SHOP //
		/////////
		public void ShopBuy(MoneyType type, int index, int amount)
		{
			// 5 = money type byte + Int16 shop index + Int16 amount.
			Reqeust(PacketCommand.SHOP_BUY, 5);
			mSend.WriteByte((byte)type);
			mSend.WriteInt16((short)index);
			mSend.WriteInt16((short)amount);
		}
		public void ShopSell(int index, int amount)
		{
			// 4 = Int16 inventory index + Int16 amount.
			Reqeust(PacketCommand.SHOP_SELL, 4);
			mSend.WriteInt16((short)index);
			mSend.WriteInt16((short)amount);
		}
		public void ShopSellPrice(int itemId)
		{
			// 4 = Int32 item id, sent under SHOP_SELL_OPEN. The server packet with that id is
			// handled by ParseSellOpen.
			Reqeust(PacketCommand.SHOP_SELL_OPEN, 4);
			mSend.WriteInt32(itemId);
		}
		public void ShopDetail(int detailId, int index)
		{
			// 6 = Int32 detail id + Int16 index.
			Reqeust(PacketCommand.SHOP_DETAIL, 6);
			mSend.WriteInt32(detailId);
			mSend.WriteInt16((short)index);
		}
		public void ShopClose()
		{
			Reqeust(PacketCommand.SHOP_CLOSE, 0);
		}

		///////////
		// INPUT //
		///////////
		public void AttackCombo(int id, int combo, float angle)
		{
			// 9 = combo byte + float angle + Int32 id, written in that order even though id is the
			// first parameter.
			Reqeust(PacketCommand.ATTACK_COMBO, 9);
			mSend.WriteByte((byte)combo);
			mSend.WriteFloat(angle);
			mSend.WriteInt32(id);
		}
		public void CastEnd(float angle, UnitType targetType, int targetId)
		{
			// 12 = float angle + Int32 target type + Int32 target id.
			Reqeust(PacketCommand.UNIT_CAST_END, 12);
			mSend.WriteFloat(angle);
			mSend.WriteInt32((int)targetType);
			mSend.WriteInt32(targetId);
		}
		public void UseSkill(JobType jobType, JobID job, int stance, int slot, float angle, UnitType targetType, int targetId, params object[] args)
		{
			// 17 = four bytes (job type, job, stance, slot) + float angle + Int32 target type +
			// Int32 target id + one byte holding the argument count.
			int size = 17;
			// This first pass must mirror the writing loop below, because the size is fixed before
			// any argument is written. Each argument adds a one-byte type tag plus its value: byte
			// 1+1, short 1+2, int and float 1+4. An argument of any other type adds nothing to the
			// size and is not written.
			foreach (object c in args)
			{
				if (c is byte)
				{
					size += 2;
				}
				else if (c is short)
				{
					size += 3;
				}
				else if (c is int)
				{
					size += 5;
				}
				else if (c is float)
				{
					size += 5;
				}
				else if (c is string)
				{
					// A string costs a tag byte plus a one-byte length plus its UTF-8 bytes, which
					// is counted here as 2 + length. The string "ab" adds 4.
					byte[] datas = Encoding.UTF8.GetBytes((string)c);
					size += 2 + datas.Length;
				}
			}
			// For example, the arguments (byte)3 and 1.5f give 17 + 2 + 5 = 24 payload bytes,
			// which is 26 with the command code.
			Reqeust(PacketCommand.USE_SKILL, size);
			mSend.WriteByte((byte)jobType);
			// The job id goes out as a single byte here. The skill tree requests above send it as
			// an Int32.
			mSend.WriteByte((byte)job);
			mSend.WriteByte((byte)stance);
			mSend.WriteByte((byte)slot);
			mSend.WriteFloat(angle);
			mSend.WriteInt32((int)targetType);
			mSend.WriteInt32(targetId);
			// The server reads this count before the tagged arguments. The count is a byte, so at
			// most 255 arguments are described.
			mSend.WriteByte((byte)args.Length);
			// Tag codes: 1 byte, 2 short, 3 int, 4 float, 5 string.
			foreach (object c in args)
			{
				if (c is byte)
				{
					mSend.WriteByte(1);
					mSend.WriteByte((byte)c);
				}
				else if (c is short)
				{
					mSend.WriteByte(2);
					mSend.WriteInt16((short)c);
				}
				else if (c is int)
				{
					mSend.WriteByte(3);
					mSend.WriteInt32((int)c);
				}
				else if (c is float)
				{
					mSend.WriteByte(4);
					mSend.WriteFloat((float)c);
				}
				else if (c is string)
				{
					byte[] datas = Encoding.UTF8.GetBytes((string)c);
					mSend.WriteByte(5);
					// The string's length goes out as one byte, unlike the Int16 lengths used for
					// strings elsewhere in this file.
					mSend.WriteByte((byte)datas.Length);
					mSend.WriteBytes(datas);
				}
			}
		}
		///////////
		// BUFF ///
		///////////
		public void BuffRemove(BuffID id)
		{
			// 2 = Int16 buff id.
			Reqeust(PacketCommand.BUFF_REMOVE, 2);
			mSend.WriteInt16((short)id);
		}
		public void BuffTarget(UnitType type, int id)
		{
			// 8 = Int32 unit type + Int32 id.
			Reqeust(PacketCommand.BUFF_TARGET, 8);
			mSend.WriteInt32((int)type);
			mSend.WriteInt32(id);
		}
		///////////
		// LAND ///
		///////////
		public void LandObjectSave(PacketLandObject packet)
		{
			// The object data travels as JSON text, encoded to UTF-8 so that its byte length can
			// be written ahead of it.
			byte[] d = Encoding.UTF8.GetBytes(Libraries.JSON.JsonEncode(packet.Data));
			// 15 = Int32 type + Int32 id + Int16 x + Int16 y + direction byte + Int16 JSON length.
			Reqeust(PacketCommand.LAND_OBJECT_SAVE, 15 + d.Length);
			mSend.WriteInt32((int)packet.Type);
			mSend.WriteInt32(packet.Id);
			mSend.WriteInt16((short)packet.x);
			mSend.WriteInt16((short)packet.y);
			// The direction is narrowed to one byte, and the position to two Int16 values.
			mSend.WriteByte((byte)packet.Direction);
			mSend.WriteInt16((short)d.Length);
			mSend.WriteBytes(d);
		}
		public void LandObjectRemove(int Id)
		{
			// 8 = one Int64. The int id is widened to 64 bits for the write.
			Reqeust(PacketCommand.LAND_OBJECT_REMOVE, 8);
			mSend.WriteInt64(Id);
		}
		public void LandObjectInfo(int itemId, byte state)
		{
			// 5 = Int32 item id + state byte.
			Reqeust(PacketCommand.LAND_OBJECT_INFO, 5);
			mSend.WriteInt32(itemId);
            mSend.WriteByte(state);
        }
        ///////////
        // LOOT //
        //////////
        public void LootItem(Loot loot, int itemId)
        {
            // 5 = loot kind byte + Int32 item id.
            Reqeust(PacketCommand.LOOT_ITEM, 5);
            mSend.WriteByte((byte)loot);
            mSend.WriteInt32(itemId);
        }
        public void PickItem(int unitId)
        {
            // 4 = Int32 unit id.
            Reqeust(PacketCommand.PICK_ITEM, 4);
            mSend.WriteInt32(unitId);
        }
		///////////
        // MAP //
        //////////
		public void MapEnvironment()
		{
			Reqeust(PacketCommand.MAP_ENVIRONMENT, 0);
		}
		////////////
		// USER ///
		////////////
		public void ResurrectSelection(int type)
		{
			// 1 = resurrect option, as a byte.
			Reqeust(PacketCommand.PLAYER_RESURRECT_SELECTION, 1);
			mSend.WriteByte((byte)type);
		}
		public void ControlState()
		{
			Reqeust(PacketCommand.CONTROL_STATE, 0);
		}
		public void UnitInterActive(BaseUnit Mech)
		{
			// Only the unit's Id is sent. Its unit type is not part of this request.
			int interActiveId = Mech.Id;
			Reqeust(PacketCommand.UNIT_INTERACTIVE, 4);
			mSend.WriteInt32(interActiveId);
		}
		public void DashCooldown()
		{
			Reqeust(PacketCommand.DASH_COOLDOWN, 0);
		}
		public void RunEmotion(int emoId)
		{
			// 4 = Int32 emotion id.
			Reqeust(PacketCommand.RUN_EMOTION, 4);
			mSend.WriteInt32(emoId);
		}
		////////////////
        // CHECKPOINT //
        ////////////////
		public void CheckpointInfo(int warpId)
		{
			// Checkpoint ids go out as Int16 here and in CheckpointRequest.
			Reqeust(PacketCommand.CHECKPOINT_INFO, 2);
			mSend.WriteInt16((short)warpId);
		}
		public void CheckpointRequest(int warpId)
		{
			Reqeust(PacketCommand.CHECKPOINT_REQUEST, 2);
			mSend.WriteInt16((short)warpId);
        }
		/////////////
        // FISHING //
        ////////////
        public void FishingStart(bool isFishing)
        {
            // 1 = a single bool.
            Reqeust(PacketCommand.FISHING_START, 1);
            mSend.WriteBool(isFishing);
        }
		public void FishingEnd(string encrypt)
		{
			// Always 32 bytes on the wire, whatever the string's length.
			Reqeust(PacketCommand.FISHING_END, 32);
			mSend.WriteUTF8Bytes(encrypt, 32);
		}
        ///////////
        // CRAFT //
        //////////
        public void CraftInfo()
        {
            Reqeust(PacketCommand.CRAFT_INFO, 0);
        }
        public void CraftDetail(int id)
        {
            // CraftDetail and CraftAction each send one Int32 id, and CraftSync sends one button
            // byte.
            Reqeust(PacketCommand.CRAFT_DETAIL, 4);
            mSend.WriteInt32(id);
        }
        public void CraftAction(int id)
        {
            Reqeust(PacketCommand.CRAFT_ACTION, 4);
            mSend.WriteInt32(id);
        }
        public void CraftSync(byte button)
        {
            Reqeust(PacketCommand.CRAFT_SYNC, 1);
            mSend.WriteByte(button);
        }
		//////////
		// STALL //
		/////////
		public void StallRequest(int stallId, int invId)
		{
			// 6 = Int32 stall id + Int16 inventory index.
			Reqeust(PacketCommand.STALL_REQUEST, 6);
			mSend.WriteInt32(stallId);
			mSend.WriteInt16((short)invId);
		}
        public void StallOpen(PacketStall stall)
        {
            // The layout is Int32 id, the title and description each with an Int16 byte length, an
            // Int16 slot count, and then 8 bytes per slot.
            int size = 0;

            byte[] title = Encoding.UTF8.GetBytes(stall.Title);
            byte[] detail = Encoding.UTF8.GetBytes(stall.Description);
            // 6 = Int32 id + Int16 title length; 2 = description length; 2 = slot count; each slot
            // is Int16 index + Int16 amount + Int32 price. For example, a 4-byte title, a 10-byte
            // description and 3 slots give 6+4+2+10+2+24 = 48.
            size = 6 + title.Length + 2 + detail.Length + 2 + (8 * stall.Slots.Length);

            // The extra 2 covers the Int16 size field written first, so the example requests 50
            // bytes.
            Reqeust(PacketCommand.STALL_OPEN, 2 + size);
            mSend.WriteInt16((short)size);
            mSend.WriteInt32(stall.Id);
            mSend.WriteInt16((short)title.Length);
            mSend.WriteBytes(title);
            mSend.WriteInt16((short)detail.Length);
            mSend.WriteBytes(detail);
            mSend.WriteInt16((short)stall.Slots.Length);
            // Each slot must write exactly Int16 index, Int16 amount and Int32 price, to match the
            // 8 bytes per slot counted in size.
            foreach (PacketStallSlot stallSlot in stall.Slots)
            {
                mSend.WriteInt16((short)stallSlot.Index);
                mSend.WriteInt16((short)stallSlot.Amount);
                mSend.WriteInt32(stallSlot.Price);
            }
        }
		public void StallInfo(int stallId)
		{
			// StallInfo, StallChatRequest, StallRevenue, StallLeave and StallClose each send only
			// the Int32 stall id.
			Reqeust(PacketCommand.STALL_INFO, 4);
			mSend.WriteInt32(stallId);
		}
		public void StallLike(int stallId, bool flag)
		{
			// 5 = Int32 stall id + bool.
			Reqeust(PacketCommand.STALL_LIKE, 5);
			mSend.WriteInt32(stallId);
			mSend.WriteBool(flag);
		}
		public void StallChat(int stallId, string message)
		{
			byte[] messageByte = Encoding.UTF8.GetBytes(message);
			// 6 = Int32 stall id + Int16 message length.
			int size = 6 + messageByte.Length;

			// A 4-byte message makes size 10, and 12 bytes are requested.
			Reqeust(PacketCommand.STALL_CHAT, 2 + size);
			mSend.WriteInt16((short)size);
			mSend.WriteInt32(stallId);
			mSend.WriteInt16((short)messageByte.Length);
			mSend.WriteBytes(messageByte);
		}
		public void StallChatRequest(int stallId)
		{
			Reqeust(PacketCommand.STALL_CHAT_REQUEST, 4);
			mSend.WriteInt32(stallId);
		}
		public void StallTrade(int stallId, int index)
		{
			// 6 = Int32 stall id + Int16 item index.
			Reqeust(PacketCommand.STALL_TRADE, 6);
			mSend.WriteInt32(stallId);
			mSend.WriteInt16((short)index);
		}
		public void StallRevenue(int stallId)
		{
			Reqeust(PacketCommand.STALL_REVENUE, 4);
			mSend.WriteInt32(stallId);
		}
		public void StallLeave(int stallId)
		{
			Reqeust(PacketCommand.STALL_LEAVE, 4);
			mSend.WriteInt32(stallId);
		}
		public void StallClose(int stallId)
		{
			Reqeust(PacketCommand.STALL_CLOSE, 4);
			mSend.WriteInt32(stallId);
		}
		public void StallItemDetail(int detailId, int stallId, int index)
		{
			// 9 = Int32 detail id + Int32 stall id + index byte.
			Reqeust(PacketCommand.STALL_ITEM_DETAIL, 9);
			mSend.WriteInt32(detailId);
			mSend.WriteInt32(stallId);
			mSend.WriteByte((byte)index);
		}
		/////////////
		// TRADING //
		/////////////
		public void TradeRequest(int id)
		{
			// TradeRequest and TradeAccept each send one Int32 player id.
			Reqeust(PacketCommand.TRADE_REQUEST, 4);
			mSend.WriteInt32(id);
		}
		public void TradeAccept(int id)
		{
			Reqeust(PacketCommand.TRADE_ACCEPT, 4);
			mSend.WriteInt32(id);
		}
		public void TradeEnd()
		{
			Reqeust(PacketCommand.TRADE_END, 0);
		}
		public void TradeUpdateSlot(int tradeIndex, int index, int amount)
		{
			// 6 = three Int16 values: trade slot, inventory index, amount.
			Reqeust(PacketCommand.TRADE_UPDATE_SLOT, 6);
			mSend.WriteInt16((short)tradeIndex);
			mSend.WriteInt16((short)index);
			mSend.WriteInt16((short)amount);
		}
		public void TradeUpdateGold(int gold)
		{
			Reqeust(PacketCommand.TRADE_UPDATE_GOLD, 4);
			mSend.WriteInt32(gold);
		}
		public void TradeConfirm(bool isConfirm)
		{
			// 1 = a single bool.
			Reqeust(PacketCommand.TRADE_CONFIRM, 1);
			mSend.WriteBool(isConfirm);
		}
		public void TradeDeal(List<DealSlot> slots, int gold)
		{
			// 6 = Int32 gold + Int16 slot count. Each slot adds Int16 index + Int16 amount. Three
			// slots give s = 18.
			int s = 6 + slots.Count * 4;
			// The extra 2 covers the Int16 s written first.
			Reqeust(PacketCommand.TRADE_DEAL, 2 + s);
			mSend.WriteInt16((short)s);
			mSend.WriteInt32(gold);
			mSend.WriteInt16((short)slots.Count);
			// Every slot writes exactly 4 bytes, which matches the 4 per slot counted in s.
			foreach (DealSlot f in slots)
			{
				mSend.WriteInt16((short)f.Index);
				mSend.WriteInt16((short)f.Amount);
			}
		}
		public void TradeItemDetail(int detailId, bool isOwn, int index)
		{
			// 6 = Int32 detail id + bool + index byte.
			Reqeust(PacketCommand.TRADE_ITEM_DETAIL, 6);
			mSend.WriteInt32(detailId);
			mSend.WriteBool(isOwn);
			mSend.WriteByte((byte)index);
		}
		/////////////
		// MINIMAP //
		/////////////
		public void MiniMapSpawn(string mapName)
		{
			byte[] mapNName = Encoding.UTF8.GetBytes(mapName);
			// 2 = Int16 name length ahead of the name bytes. An outer Int16 size field is written
			// in front of it as well.
			int size = 2 + mapNName.Length;
			// A 6-byte map name makes size 8, and 10 payload bytes are requested.
			Reqeust(PacketCommand.MINIMAP_SPAWN, 2 + size);
			mSend.WriteInt16((short)size);
			mSend.WriteInt16((short)mapNName.Length);
			mSend.WriteBytes(mapNName);
		}
		public void MapWorldQuest()
		{
			Reqeust(PacketCommand.MAPWORLD_QUEST, 0);
		}
		public void MapIconSpawn(string mapName)
		{
			byte[] nextMap = Encoding.UTF8.GetBytes(mapName);
			int size = 2 + nextMap.Length;
			// The layout is the same as MiniMapSpawn: an outer Int16 size, then the Int16 name
			// length, then the name bytes.
			Reqeust(PacketCommand.MAPICON_SPAWN, 2 + size);
			mSend.WriteInt16((short)size);
			mSend.WriteInt16((short)nextMap.Length);
			mSend.WriteBytes(nextMap);
		}
		public void MapIconSpawnFromCheckPoint(int CheckPointId)
		{
			// 2 = Int16 checkpoint id.
			Reqeust(PacketCommand.MAPICON_SPAWN_FROM_CHECKPOINT, 2);
			mSend.WriteInt16((short)CheckPointId);
		}
		public void MiniMapEnd()
		{
			Reqeust(PacketCommand.MINIMAP_END, 0);
		}
		public void LeaveChannel()
		{
			// The client is flagged as on a channel before the leave request is sent.
			cServer.SetOnChannel();
			Reqeust(PacketCommand.CHANNEL_LEAVE, 0);
		}
		public void DistanceUnit()
		{
			Reqeust(PacketCommand.DISTANCE_UNIT, 0);
        }

		/////////////////
		/// ON PARSE ////
		/////////////////

		////////////
		// LOGIN //
		///////////
		int ParseOnChannel(DataBuffer data)
		{
			// The client is marked as on a channel, the arrival is logged to the Unity console,
			// and nothing is read, so only a registered size is consumed.
			this.cServer.SetOnChannel();
			UnityEngine.Debug.Log("ParseOnChannel");
			return 0;
		}
        int ParseActivePlayer(DataBuffer data)
		{
            // The whole reply is read as one fixed-layout structure whose size is registered in
            // OnAddPackets.
            PacketActivePlayer pap = data.ReadStructure<PacketActivePlayer>();
			// Any value other than 1 counts as failure.
			bool isSuccess = (pap.Success == 1);
			// Every byte of the fixed Message array is decoded, so any zero bytes in it turn into
			// NUL characters in msg.
			string msg = System.Text.Encoding.UTF8.GetString(pap.Message);
			mPacketEvent.ActivePlayer(isSuccess, msg);
			return 0;
		}
		int ParseWarp(DataBuffer data)
		{
            // The 50-byte field is read whole. Returning 0 consumes exactly the registered 50.
            mPacketEvent.Warp(data.ReadUTF8Bytes(50));
			return 0;
		}
		int ParseSpawnPlayer(DataBuffer data)
		{
			// The structure is read whole and passed on unchanged. Its registered size is the
			// structure size, so 0 is returned.
			mPacketEvent.SpawnPlayer(data.ReadStructure<PacketSpawnPlayer>());
			return 0;
		}
		int ParsePlayerStatusInt(DataBuffer data)
		{
			// C# evaluates arguments left to right, so the Int16 status id is read before the
			// Int32 value. Many handlers below rely on this same rule for their read order.
			mPacketEvent.PlayerStatus((StatusID)data.ReadInt16(), data.ReadInt32());
			return 0;
		}
		int ParsePlayerStatusString(DataBuffer data)
		{
			StatusID statusId = (StatusID)data.ReadInt16();
			short length = data.ReadInt16();
			// If the body is not fully buffered yet, -1 is returned without building a string. The
			// manager is then expected to retry once more data has arrived.
			if (data.ReadLength < length)
				return -1;
			// For a 5-byte string the packet is 4 header bytes and then 5 string bytes, and the
			// handler returns 9.
			mPacketEvent.PlayerStatus(statusId, data.ReadUTF8Bytes(length));
			// 4 header bytes (status id and length) plus the string bytes.
			return 4 + length;
		}
		int ParsePlayerUpdateView(DataBuffer data)
		{
			mPacketEvent.PlayerUpdateView(data.ReadStructure<PacketPlayerUpdateView>());
			return 0;
		}
		int ParsePlayerUpdateViewApply(DataBuffer data)
		{
			// One Int32, which matches the registered 4.
			mPacketEvent.PlayerUpdateViewApply(data.ReadInt32());
			return 0;
		}
		/////////////////
		// EQUIP///////
		/////////////////
		int ParseEquipment(DataBuffer data)
		{
			// Type byte then Int32 item id, the registered 5.
			PlayerEquipmentType type = (PlayerEquipmentType)data.ReadByte();
			int itemId = data.ReadInt32();
			mPacketEvent.Equipment(type, itemId);
			return 0;
		}
		///////////////////////
		// INVENTORY ////
		///////////////////////
		int ParseInventoryAddItem(DataBuffer data)
		{
			InventoryType type = (InventoryType)data.ReadByte();
			short index = data.ReadInt16();
			// The order type, subtype, id, amount and mask must match the server layout counted in
			// the registered 15.
			ItemInventory entity = new ItemInventory();
			entity.Type = (ItemType)data.ReadByte();
			entity.SubType = data.ReadByte();
			entity.Id = data.ReadInt32();
			entity.Amount = data.ReadInt16();
			entity.EquipMask = data.ReadInt32();
			// Only weapons carry the Int16 job. Returning 17 makes the manager consume it too,
			// while other items return 0 and consume the registered 15.
			if (entity.Type == ItemType.WEAPON)
			{
				entity.job = (JobID)data.ReadInt16();
			}
			mPacketEvent.InventoryAddItem(type, index, entity);
			// A weapon's job is 2 bytes past the registered 15.
			return entity.Type == ItemType.WEAPON ? 17 : 0;
		}
		int ParseInventoryDeleteItem(DataBuffer data)
		{
			// Type byte then Int16 index, the registered 3.
			mPacketEvent.InventoryDeleteItem((InventoryType)data.ReadByte(), data.ReadInt16());
			return 0;
		}
		int ParseInventoryUpdateItem(DataBuffer data)
		{
			// Type byte, then two Int16 values in argument order, the registered 5.
			mPacketEvent.InventoryUpdateItem((InventoryType)data.ReadByte(), data.ReadInt16(), data.ReadInt16());
			return 0;
		}
		int ParseInventoryUpdateSize(DataBuffer data)
		{
			// Type byte then Int16 size, the registered 3.
			mPacketEvent.InventoryUpdateSize((InventoryType)data.ReadByte(), data.ReadInt16());
			return 0;
		}
		//////////////////
		// UNIT //////
		////////////////
		int ParseSpawnUnit(DataBuffer data)
		{
			// length counts everything after the prefix: the common fields, then one block that
			// depends on the unit type.
			short length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;

			MapWorld world = cMap.GetMapWorld();
			// The type is read first because it picks the branch below. The object initializer
			// then reads id, x, y, posX, posY and direction in the order written.
			var type = (UnitType)data.ReadInt32();
			var value = new PacketSpawnUnit()
			{
				type = type,
				id = data.ReadInt32(),
				x = data.ReadInt16(),
				y = data.ReadInt16(),
				posX = data.ReadFloat(),
				posY = data.ReadFloat(),
				direction = data.ReadByte()
			};
			// Only the branch matching the type is read. A type with no branch sends only the
			// common fields, and whatever bytes remain within length are skipped by the return
			// value.
			if (type == UnitType.PLAYER)
			{
				// A player block ends with the appearance and equipment read as whole structures,
				// so their layout sizes decide where the block ends.
				value.ply.isDead = data.ReadBool();
				value.ply.isPrepare = data.ReadBool();
				value.ply.gender = (Gender)data.ReadByte();
				value.ply.Weapon = (WeaponType)data.ReadByte();
				value.ply.Range = (RangeType)data.ReadByte();
				// Strings in this packet are Int16 byte lengths followed by UTF-8 bytes.
				value.ply.Name = data.ReadUTF8Bytes(data.ReadInt16());
				value.ply.Job = (JobID)data.ReadInt32();
				value.ply.Level = data.ReadInt16();
				value.ply.MaxHP = data.ReadInt32();
				value.ply.HP = data.ReadInt32();
				value.ply.MaxMP = data.ReadInt32();
				value.ply.MP = data.ReadInt32();
				value.ply.moveID = data.ReadByte();
				value.ply.moveSpeed = data.ReadInt16();
				value.ply.appearance = data.ReadStructure<PacketPlayerAppearance>();
				value.ply.equipment = data.ReadStructure<PacketPlayerEquipment>();
			}
			else if (type == UnitType.MONSTER)
			{
				value.mon.mobId = data.ReadInt32();
				value.mon.dead = data.ReadBool();
				// Monster name and skin are each an Int16 length followed by UTF-8 bytes.
				value.mon.Name = data.ReadUTF8Bytes(data.ReadInt16());
				value.mon.Level = data.ReadInt16();
				value.mon.MaxHP = data.ReadInt32();
				value.mon.HP = data.ReadInt32();
				value.mon.skin = data.ReadUTF8Bytes(data.ReadInt16());
			}
			else if (type == UnitType.WARP)
			{
				value.warp.NextMapName = data.ReadUTF8Bytes(data.ReadInt16());
			}
			else if (type == UnitType.AOE_EFFECT)
			{
				value.aoeEff.nameId = data.ReadUTF8Bytes(data.ReadInt16());
				value.aoeEff.angle = data.ReadFloat();
				value.aoeEff.aoeType = (SkillAoeType)data.ReadByte();
				value.aoeEff.range = data.ReadInt16();
				value.aoeEff.scope = data.ReadInt16();
				value.aoeEff.insideWidth = data.ReadInt16();
				value.aoeEff.outsideWidth = data.ReadInt16();
				value.aoeEff.castTime = data.ReadInt32();
			}
			else if (type == UnitType.BUILDING)
			{
				// Building and furniture data arrive as JSON text and are decoded into a
				// Hashtable.
				value.buil.objectData = (Hashtable)Libraries.JSON.JsonDecode(data.ReadUTF8Bytes(data.ReadInt16()));
				value.buil.isAnimate = data.ReadBool();
			}
			else if (type == UnitType.FURNITURE)
			{
				value.furni.objectData = (Hashtable)Libraries.JSON.JsonDecode(data.ReadUTF8Bytes(data.ReadInt16()));
				value.furni.isAnimate = data.ReadBool();
			}
			else if (type == UnitType.NPC)
			{
				value.npc.npcId = data.ReadInt32();
				value.npc.NPCName = data.ReadUTF8Bytes(data.ReadInt16());
                value.npc.State = (QuestState)data.ReadByte();
			}
			else if (type == UnitType.ITEM)
			{
				// The common fields take 21 bytes (two Int32, two Int16, two floats, one byte). An
				// ITEM unit adds its Int32 drop id, so length is 25 and 27 is returned.
				value.item.itemDropId = data.ReadInt32();
			}
			else if (type == UnitType.CHECKPOINT)
			{
				value.checkpoi.checkpointId = data.ReadBool();
			}
			else if (type == UnitType.STALL)
			{
				value.stall.viewId = data.ReadInt32();
				value.stall.title = data.ReadUTF8Bytes(data.ReadInt16());
			}
			else if (type == UnitType.SKILL_EFFECT )
			{
				value.skillEff.effectSet = data.ReadByte();
				value.skillEff.effectAnimName = data.ReadUTF8Bytes(data.ReadInt16());
			}
			else if (type == UnitType.MECHANIC)
			{
				value.mech.mechId = data.ReadInt32();
				value.mech.IsInterActive = data.ReadBool();
			}
			// Every unit type raises SpawnUnit, including types with no branch above, which carry
			// only the common fields.
			mPacketEvent.SpawnUnit(value);
			// 2 for the length prefix plus the body.
			return 2 + length;
		}
		int ParseUnSpawnUnit(DataBuffer data)
		{
			MapWorld world = cMap.GetMapWorld();
			// The arguments are evaluated left to right, so the Int32 unit type is read before the
			// Int32 id.
			BaseUnit unit = world.GetUnit<BaseUnit>((UnitType)data.ReadInt32(), data.ReadInt32());
			// A unit the map world does not know is ignored. The packet is fixed-size, so nothing
			// is left to skip.
			if (unit != null)
			{
				mPacketEvent.UnSpawnUnit(unit);
			}
			return 0;
		}
		int ParseLeaveUnit(DataBuffer data)
		{
			MapWorld world = cMap.GetMapWorld();
			// The lookup is the same as in ParseUnSpawnUnit, but a unit that is found raises
			// LeaveUnit.
			BaseUnit unit = world.GetUnit<BaseUnit>((UnitType)data.ReadInt32(), data.ReadInt32());
			if (unit != null)
			{
				mPacketEvent.LeaveUnit(unit);
			}
			return 0;
		}
		int ParseDistanceUnit(DataBuffer data)
		{
			// DISTANCE_UNIT has no payload. The event is raised and the registered 0 bytes are
			// consumed.
			mPacketEvent.DistanceUnit();
			return 0;
		}
        int ParseSpawnShadowUnit(DataBuffer data)
        {
            MapWorld world = cMap.GetMapWorld();
            // The lookup is the same as in ParseUnSpawnUnit, and a unit that is found raises
            // SpawnShadowUnit.
            BaseUnit unit = world.GetUnit<BaseUnit>((UnitType)data.ReadInt32(), data.ReadInt32());
            if (unit != null)
            {
                mPacketEvent.SpawnShadowUnit(unit);
            }
            return 0;
        }
		int ParseUnSpawnUnitStringId(DataBuffer data)
		{
			short length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;

			UnitType type = (UnitType)data.ReadInt32();
			// The id here is a string with its own Int16 length prefix, so GetUnit is called with
			// a string id instead of an int.
			string id = data.ReadUTF8ShortLength();
			MapWorld world = cMap.GetMapWorld();
			BaseUnit unit = world.GetUnit<BaseUnit>(type, id);
			if (unit != null)
			{
				mPacketEvent.UnSpawnUnit(unit);
			}
			return 2 + length;
		}
		/// <summary>
		/// All 12 header bytes are read before the length check. length then covers only the
		/// waypoint bodies.
		/// </summary>
		int ParseSyncWaypoint(DataBuffer data)
		{
			UnitType type = (UnitType)data.ReadInt32();
			int id = data.ReadInt32();
			bool play = data.ReadBool();
			short length = data.ReadInt16();
			byte count = data.ReadByte();
			if (data.ReadLength < length)
				return -1;
			MapWorld world = cMap.GetMapWorld();
			BaseUnitMove unit = world.GetUnit<BaseUnitMove>(type, id);
			// When the unit is unknown, the waypoints are not read. The 12 + length return value
			// still moves past them.
			if (unit != null)
			{
				// Each waypoint is 18 bytes, in the same order SyncWaypoint writes them.
				MoveWaypoint[] waypoints = new MoveWaypoint[count];
				for (int i = 0; i < count; i++)
				{
					waypoints[i] = new MoveWaypoint();
					waypoints[i].Direction = data.ReadByte();
					waypoints[i].x = data.ReadFloat();
					waypoints[i].y = data.ReadFloat();
					waypoints[i].Time = data.ReadFloat();
					waypoints[i].AnimationScale = data.ReadFloat();
					waypoints[i].Action = data.ReadByte();
				}
				// Only players and monsters take waypoints. Other moving types are read and then
				// dropped.
				switch (type)
				{
					case UnitType.PLAYER:
					case UnitType.MONSTER:
						unit.WaypointMoving.AddWaypoints(waypoints, play);
						break;
				}
			}
			// For example, 3 waypoints make length 54 (3 × 18), so 66 bytes are consumed.
			// SyncWaypoint writes its Int16 size field the same way, as waypoints × 18.
			return 12 + length;
		}
		int ParseNPCImage(DataBuffer data)
		{
			int id = data.ReadInt32();
			short faceLR = data.ReadInt16();
			short faceUD = data.ReadInt16();
			mPacketEvent.NPCImage(id, faceLR, faceUD);
			// 8 equals the registered size: Int32 id + two Int16 face values.
			return 8;
		}
		int ParseNPCMessage(DataBuffer data)
		{
			// The whole body after the prefix is the message text, so a 7-byte message returns 9.
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			mPacketEvent.NPCMessage(data.ReadUTF8Bytes(length));
			return 2 + length;
		}
		int ParseNPCMenu(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// The entry count and each entry's length are single bytes.
			string[] datas = new string[data.ReadByte()];
			for (int i = 0; i < datas.Length; i++)
			{
				datas[i] = data.ReadUTF8Bytes(data.ReadByte());
			}
			mPacketEvent.NPCMenu(datas);
			return 2 + length;
		}
		int ParseNPCNextButton(DataBuffer data)
		{
			// The next, close and exit button packets have no payload. Each only raises its event.
			mPacketEvent.NPCNextButton();
			return 0;
		}
		int ParseNPCCloseButton(DataBuffer data)
		{
			mPacketEvent.NPCCloseButton();
			return 0;
		}
		int ParseNPCUIExit(DataBuffer data)
		{
			mPacketEvent.NPCUIExit();
			return 0;
		}
		int ParseNPCQuest(DataBuffer data)
		{
            // Int32 id then quest state byte, the registered 5.
            mPacketEvent.NPCQuest(data.ReadInt32(), (QuestState)data.ReadByte());
			return 0;
		}
		int ParseChatMessage(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			var value = new PacketChatMessage();
			// The server's chat layout is type byte, Int32 tab id, and then three Int16-prefixed
			// strings: tab name, sender name, message.
			value.Type = (ChatType)data.ReadByte();
			value.TabId = data.ReadInt32();
			value.TabName = data.ReadUTF8Bytes(data.ReadInt16());
			value.Name = data.ReadUTF8Bytes(data.ReadInt16());
			value.Message = data.ReadUTF8Bytes(data.ReadInt16());
			mPacketEvent.ChatMessage(value);
			return 2 + length;
		}
        int ParseChatAlert(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// Read in argument order: Int32 id, then two Int16-prefixed strings.
			mPacketEvent.ChatAlert(data.ReadInt32(), data.ReadUTF8Bytes(data.ReadInt16()), data.ReadUTF8Bytes(data.ReadInt16()));

			return 2 + length;
		}
        int ParseChatAlertItem(DataBuffer data)
        {
            int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;

			// Read in argument order: Int32 id, then one Int16-prefixed string.
			mPacketEvent.ChatAlertItem(data.ReadInt32(), data.ReadUTF8Bytes(data.ReadInt16()));

			return 2 + length;
        }
		int ParseGroupMember(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// Both the GroupMember request and this packet carry a load id and a group type. Here
			// the load id is passed to the event unchanged alongside the member.
			int loadId = data.ReadInt32();
			GroupType type = (GroupType)data.ReadByte();
			// Each group type picks its own member class. Only party members carry the extra
			// fields read in the second switch.
			GroupMember value = null;
			switch (type)
			{
				case GroupType.NONE:
					value = new GroupMember();
					break;
				case GroupType.FRIEND:
					value = new FriendMember();
					break;
				case GroupType.PARTY:
					value = new PartyMember();
					break;
				case GroupType.GUILD:
					value = new GuildMember();
					break;
			}
			value.Type = type;
			value.Id = data.ReadInt32();
			value.Name = data.ReadUTF8Bytes(data.ReadInt16());
			value.Level = data.ReadInt16();
			// The job is a single byte in this packet.
			value.Job = (JobID)data.ReadByte();
			value.Online = data.ReadBool();

			// The extra party fields follow the common ones, so this switch must come after the
			// common reads.
			switch (type)
			{
				case GroupType.NONE:
					break;
				case GroupType.FRIEND:
					break;
				case GroupType.PARTY:
					PartyMember partyMember = (PartyMember)value;
					partyMember.Gender = (Gender)data.ReadByte();
					partyMember.Leader = data.ReadBool();
					partyMember.MaxHP = data.ReadInt32();
					partyMember.HP = data.ReadInt32();
					partyMember.MaxMP = data.ReadInt32();
					partyMember.MP = data.ReadInt32();
                    partyMember.Appearance = data.ReadStructure<PacketPlayerAppearance>();
					partyMember.Equipment = data.ReadStructure<PacketPlayerEquipment>();
					break;
				case GroupType.GUILD:
					break;
			}
			mPacketEvent.GroupMember(loadId, value);
			return 2 + length;
		}
        int ParseGroupMemberCount(DataBuffer data)
        {
            // Argument order fixes the read order: Int32 load id, group type byte, Int16 count.
            // Together they make the registered 7 bytes.
            mPacketEvent.GroupMemberCount(data.ReadInt32(), (GroupType)data.ReadByte(), data.ReadInt16());
			return 0;
        }
		int ParseGroupInvite(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// The order is type byte, Int32 id, Int16-prefixed name, job byte, Int16 level. The
			// server's invite layout starts the same way as the GroupInvite request, with the type
			// byte first.
			var value = new PacketGroupInvite();
			value.GroupType = (GroupType)data.ReadByte();
			value.Id = data.ReadInt32();
            short nameLength = data.ReadInt16();
			value.Name = data.ReadUTF8Bytes(nameLength);
			value.Job = (JobID)data.ReadByte();
			value.Level = data.ReadInt16();
			mPacketEvent.GroupInvite(value);
			return 2 + length;
		}
		int ParseGroupDelete(DataBuffer data)
		{
			// Type byte then Int32 id, the registered 5.
			mPacketEvent.GroupDelete((GroupType)data.ReadByte(), data.ReadInt32());
			return 0;
		}
		public int ParseGroupOffline(DataBuffer data)
		{
			// 6 = group type byte + Int32 id + bool.
			mPacketEvent.GroupOffline((GroupType)data.ReadByte(), data.ReadInt32(), data.ReadBool());
			return 0;
		}
		int ParseStatusDetail(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// The body starts with Int32 load id, Int32 id, name, gender byte, job byte, Int16
			// level, Int32 gold, Int32 crystal, married byte and the about-me text.
			var value = new PacketStatusDetail();
			value.LoadId = data.ReadInt32();
			value.Id = data.ReadInt32();
			short nameLength = data.ReadInt16();
			value.Name = data.ReadUTF8Bytes(nameLength);
			value.Gender = (Gender)data.ReadByte();
			value.Job = (JobID)data.ReadByte();
			value.Level = data.ReadInt16();
			value.Gold = data.ReadInt32();
            value.Crystal = data.ReadInt32();
            value.MarriedStatus = (Married)data.ReadByte();
            short aboutMeLength = data.ReadInt16();
            value.AboutMe = data.ReadUTF8Bytes(aboutMeLength);
            // The fields are read one by one in declaration order instead of as a structure. The
            // 16 appearance and 24 equipment Int32 values must stay in the server's order.
            value.Appearance = new PacketPlayerAppearance()
            {
                Head = data.ReadInt32(),
                HeadColor = data.ReadInt32(),
                FrontHair = data.ReadInt32(),
                FrontHairColor = data.ReadInt32(),
                BackHair = data.ReadInt32(),
                BackHairColor = data.ReadInt32(),
                Bread = data.ReadInt32(),
                BreadColor = data.ReadInt32(),
                Eyebrow = data.ReadInt32(),
                EyebrowColor = data.ReadInt32(),
                Eyes = data.ReadInt32(),
                EyesColor = data.ReadInt32(),
                Mouth = data.ReadInt32(),
                MouthColor = data.ReadInt32(),
                Makeup = data.ReadInt32(),
                MakeupColor = data.ReadInt32()
            };
            // The 24 equipment values are 96 bytes, read straight after the 64 appearance bytes.
            value.Equipment = new PacketPlayerEquipment()
            {
                Hat = data.ReadInt32(),
                HatColor = data.ReadInt32(),
                HeadAcc = data.ReadInt32(),
                HeadAccColor = data.ReadInt32(),
                Glasses = data.ReadInt32(),
                GlassesColor = data.ReadInt32(),
                Necklace = data.ReadInt32(),
                NecklaceColor = data.ReadInt32(),
                Upper = data.ReadInt32(),
                UpperColor = data.ReadInt32(),
                Lower = data.ReadInt32(),
                LowerColor = data.ReadInt32(),
                Backpack = data.ReadInt32(),
                BackpackColor = data.ReadInt32(),
                HandLeft = data.ReadInt32(),
                HandLeftColor = data.ReadInt32(),
                HandRight = data.ReadInt32(),
                HandRightColor = data.ReadInt32(),
                Glove = data.ReadInt32(),
                GloveColor = data.ReadInt32(),
                Ring = data.ReadInt32(),
                RingColor = data.ReadInt32(),
                Shoes = data.ReadInt32(),
                ShoesColor = data.ReadInt32()
            };
			mPacketEvent.StatusDetail(value);
			return 2 + length;
		}
		public int ParsePreLoadSkillTree(DataBuffer data)
		{
			// The pre-load and end-load packets each carry only a job type byte and need no length
			// check.
			var value = new PacketPreLoadSkillTree();
			value.JobType = (JobType)data.ReadByte();
			mPacketEvent.PreLoadSkillTree(value);
			return 0;
		}
		public int ParseStanceSkillTree(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			var value = new PacketStanceSkillTree();
			value.JobType = (JobType)data.ReadByte();

			// The count is a byte. Each entry is Int32 job + stance byte, which is 5 bytes.
			int count = data.ReadByte();
			value.Jobs = new JobID[count];
			value.Stance = new int[count];

			for (int i = 0; i < count; i++)
			{
				value.Jobs[i] = (JobID)data.ReadInt32();
				value.Stance[i] = data.ReadByte();
			}
			mPacketEvent.StanceSkillTree(value);
			return 2 + length;
		}
		public int ParseSlotSkillTree(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			var value = new PacketSlotSkillTree();
			value.JobType = (JobType)data.ReadByte();
			// Here the job is one byte, while the requirement entries below carry it as an Int32.
			value.Job = (JobID)data.ReadByte();
			value.Stance = data.ReadByte();
			value.Slot = data.ReadByte();
			value.SkillId = (SkillID)data.ReadInt16();
			value.Level = data.ReadByte();
			value.MaxLevel = data.ReadByte();
			// MaxLevel sizes three parallel arrays, with one byte each per level: the skill point,
			// character level and mastery level needed.
			value.SkillPoint = new int[value.MaxLevel];
			value.CharacterLevel = new int[value.MaxLevel];
			value.MasteryLevel = new int[value.MaxLevel];
			for (int i = 0; i < value.MaxLevel; i++)
			{
				value.SkillPoint[i] = data.ReadByte();
				value.CharacterLevel[i] = data.ReadByte();
				value.MasteryLevel[i] = data.ReadByte();
			}
			// Each requirement list starts with its own count byte, read where the array is sized.
			value.RequireSkill = new SkillSlotValue<int>[data.ReadByte()];
			for (int i = 0; i < value.RequireSkill.Length; i++)
			{
				value.RequireSkill[i] = new SkillSlotValue<int>();
				value.RequireSkill[i].Job = (JobID)data.ReadInt32();
				value.RequireSkill[i].Stance = data.ReadByte();
				value.RequireSkill[i].Slot = data.ReadByte();
				value.RequireSkill[i].Value = data.ReadByte();
			}
			// Each stance-point entry is 7 bytes: Int32 job, stance byte and Int16 value.
			value.RequireStancePoint = new SkillStanceValue<int>[data.ReadByte()];
			for (int i = 0; i < value.RequireStancePoint.Length; i++)
			{
				value.RequireStancePoint[i] = new SkillStanceValue<int>();
				value.RequireStancePoint[i].Job = (JobID)data.ReadInt32();
				value.RequireStancePoint[i].Stance = data.ReadByte();
				value.RequireStancePoint[i].Value = data.ReadInt16();
			}
			mPacketEvent.SlotSkillTree(value);
			return 2 + length;
		}
		public int ParseEndLoadSkillTree(DataBuffer data)
		{
			var value = new PacketEndLoadSkillTree();
			value.JobType = (JobType)data.ReadByte();
			mPacketEvent.EndLoadSkillTree(value);
			return 0;
		}
		public int ParseUpdateSkillLevel(DataBuffer data)
		{
			var value = new PacketUpdateSkillLevel();
			value.JobType = (JobType)data.ReadByte();
			// Job type byte, Int32 job and three bytes, the registered 8.
			value.Job = (JobID)data.ReadInt32();
			value.Stance = data.ReadByte();
			value.Slot = data.ReadByte();
			value.Level = data.ReadByte();
			mPacketEvent.UpdateSkillLevel(value);
			return 0;
		}
		public int ParseSkillDetail(DataBuffer data)
		{
			var value = new PacketSkillDetail();
			// Read in the order counted by the registered 14. The skill id is an Int32 here but an
			// Int16 in the slot skill tree packet.
			value.JobType = (JobType)data.ReadByte();
			value.Job = (JobID)data.ReadInt32();
			value.Stance = data.ReadByte();
			value.Slot = data.ReadByte();
			value.SkillID = data.ReadInt32();
			value.Level = data.ReadByte();
			value.MaxLevel = data.ReadByte();
			value.UpgradePoint = data.ReadByte();
			mPacketEvent.SkillDetail(value);
			return 0;
		}
		public int ParseItemCooldown(DataBuffer data)
		{
			// Two Int32 values, passed on in read order, the registered 8.
			mPacketEvent.ItemCooldown(data.ReadInt32(), data.ReadInt32());
			return 0;
		}
		public int ParseJobInfo(DataBuffer data)
		{
			// Every job is one byte, so the count is also the body length in bytes.
			int count = data.ReadUInt16();
			if (data.ReadLength < count)
				return -1;
			JobID[] jobs = new JobID[count];
			for (int i = 0; i < count; i++)
			{
				jobs[i] = (JobID)data.ReadByte();
			}
			// For example, 3 jobs are 3 bytes after the count, so 5 is returned.
			mPacketEvent.JobInfo(jobs);
			// 2 for the UInt16 count plus one byte per job.
			return 2 + count;
		}
		public int ParseUnitAnimation(DataBuffer data)
		{
			// The fields make the registered 15 bytes, so 0 is returned.
			var value = new PacketUnitAnimation();
			value.Type = (UnitType)data.ReadInt32();
			value.Id = data.ReadInt32();
			value.AnimateId = data.ReadByte();
			value.Value = data.ReadByte();
			value.AnimationSpeed = data.ReadFloat();
			value.IsCombo = data.ReadBool();
			mPacketEvent.UnitAnimation(value);
			return 0;
		}
		public int ParsePartyUpdateLeader(DataBuffer data)
		{
			mPacketEvent.PartyUpdateLeader(data.ReadInt32());
			return 0;
		}
		public int ParseQuestAdd(DataBuffer data)
		{
			short length = data.ReadInt16();
			if (data.ReadLength < length) 
				return -1;
			// The header is success bool, type byte, party bool, Int16 level, Int32 time, and then
			// three Int16-prefixed strings: id, name, description.
			Quest quest = new Quest();
			quest.Success = data.ReadBool();
			quest.Type = (QuestType)data.ReadByte();
            quest.IsParty = data.ReadBool();
			quest.Level = data.ReadInt16();
			quest.Time = data.ReadInt32();
			quest.Id = data.ReadUTF8ShortLength();
			quest.Name = data.ReadUTF8ShortLength();
			quest.Description = data.ReadUTF8ShortLength();
			// The behavior count is a byte. Each entry begins with a type byte that decides its
			// fields. An unlisted type reads nothing more and leaves a null slot.
			// The quest keeps the last behavior's type (QuestPanel's row), as the board's parser does.
			quest.Behaviors = new QuestBehavior[data.ReadByte()];
			for (int i = 0; i < quest.Behaviors.Length; i++)
			{
				QuestBehaviorType type = quest.BehaviorsType = (QuestBehaviorType)data.ReadByte();
				switch (type)
				{
					case QuestBehaviorType.NPC: {
                            QuestBehaviorNPC behavior = new QuestBehaviorNPC();
                            behavior.Success = data.ReadBool();
							behavior.Description = data.ReadUTF8ShortLength();
							quest.Behaviors[i] = behavior;
							break;
						}
					case QuestBehaviorType.NPCMULTIPLE:	{
							QuestBehaviorNPCMultiple behavior = new QuestBehaviorNPCMultiple();
                            behavior.Success = data.ReadBool();
							behavior.Description = data.ReadUTF8ShortLength();
							behavior.Count = data.ReadByte();
							// The name and flag for each of the Count entries are interleaved, in
							// that order.
							behavior.Name = new string[behavior.Count];
							for (int k = 0; k < behavior.Count; k++)
							{
                                behavior.Name[k] = data.ReadUTF8ShortLength();
                                behavior.SetValue(k, data.ReadBool());
							}
							quest.Behaviors[i] = behavior;
							break;
						}
					case QuestBehaviorType.ITEM: {
							QuestBehaviorItem behavior = new QuestBehaviorItem();
							behavior.Success = data.ReadBool();
							behavior.Description = data.ReadUTF8ShortLength();
							behavior.Id = data.ReadInt32();
							behavior.Max = data.ReadInt32();
							behavior.Amount = data.ReadInt32();
							quest.Behaviors[i] = behavior;
							break;
						}
					case QuestBehaviorType.ITEMMULTIPLE: {
							QuestBehaviorItemMultiple behavior = new QuestBehaviorItemMultiple();
							behavior.Success = data.ReadBool();
							behavior.Description = data.ReadUTF8ShortLength();
							behavior.Count = data.ReadByte();
							behavior.Id = new int[behavior.Count];
							behavior.Max = new int[behavior.Count];
							behavior.Amount = new int[behavior.Count];
							for (int k = 0; k < behavior.Count; k++)
							{
								behavior.Id[k] = data.ReadInt32();
								behavior.Max[k] = data.ReadInt32();
                                behavior.SetValue(k, data.ReadInt32());
							}
							quest.Behaviors[i] = behavior;
							break;
						}
					case QuestBehaviorType.MONSTER: {
							QuestBehaviorMonster behavior = new QuestBehaviorMonster();
							behavior.Success = data.ReadBool();
							behavior.Description = data.ReadUTF8ShortLength();
							behavior.Id = data.ReadInt32();
							behavior.Max = data.ReadInt32();
							behavior.Amount = data.ReadInt32();
							quest.Behaviors[i] = behavior;
							break;
						}
					case QuestBehaviorType.MONSTERMULTIPLE: {
							QuestBehaviorMonsterMultiple behavior = new QuestBehaviorMonsterMultiple();
							behavior.Success = data.ReadBool();
							behavior.Description = data.ReadUTF8ShortLength();
							behavior.Count = data.ReadByte();
							behavior.Id = new int[behavior.Count];
							behavior.Max = new int[behavior.Count];
							behavior.Amount = new int[behavior.Count];
							for (int k = 0; k < behavior.Count; k++)
							{
								behavior.Id[k] = data.ReadInt32();
								behavior.Max[k] = data.ReadInt32();
                                behavior.SetValue(k, data.ReadInt32());
							}
							quest.Behaviors[i] = behavior;
							break;
						}
				}
			}
			// Gold, crystal and experience always come first, keyed by QuestRewardType. The item
			// rewards that follow are keyed by the id read from the packet.
			quest.Rewards = new Dictionary<int, int>();
			quest.Rewards.Add((int)QuestRewardType.GOLD, data.ReadInt32());
			quest.Rewards.Add((int)QuestRewardType.CRYSTAL, data.ReadInt32());
			quest.Rewards.Add((int)QuestRewardType.EXP, data.ReadInt32());
			// For example, 2 item rewards leave the table with 5 entries: the three fixed keys and
			// the two item ids.
			int rewardCount = (int)data.ReadByte();
			for (int i = 0; i < rewardCount; i++)
			{
				// Dictionary.Add throws if an item reward id repeats or matches one of the three
				// QuestRewardType keys above.
				quest.Rewards.Add(data.ReadInt32(),data.ReadInt32());
			}
            // The trailing bool is read last, after all rewards.
            mPacketEvent.QuestAdd(quest, data.ReadBool());
            return 2 + length;
		}
		public int ParseQuestDelete(DataBuffer data)
		{
			short length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// The whole body is the quest id, so it is read with the outer length instead of its
			// own prefix.
			Quest quest = cScene.GetScene<MapScene>().GetQuest(data.ReadUTF8Bytes(length));
			if (quest != null)
			{
				mPacketEvent.QuestDelete(quest);
			}
			return 2 + length;
		}
        public int ParseQuestFollow(DataBuffer data)
		{
			short length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// The whole body is the quest id, read with the outer length, and the event gets the
			// id string and not a Quest.
			mPacketEvent.QuestFollow(data.ReadUTF8Bytes(length));
			return 2 + length;
		}
		public int ParseQuestUpdate(DataBuffer data)
		{
			short length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// The update applies only to a quest already in the map scene. Unknown ids still skip
			// the whole body through the return value.
			Quest quest = cScene.GetScene<MapScene>().GetQuest(data.ReadUTF8ShortLength());
			if (quest != null)
			{
				byte flagType = data.ReadByte();
				// Flag 0 replaces the behavior list with new definitions whose progress starts at
				// zero. Flag 1 carries no data. Flag 2 carries the quest's success flag. The event
				// fires for every flag value.
				switch (flagType)
				{
					case 0:
						quest.Behaviors = new QuestBehavior[data.ReadByte()];
						for (int i = 0; i < quest.Behaviors.Length; i++)
						{
							QuestBehaviorType type = (QuestBehaviorType)data.ReadByte();
							switch (type)
							{
								// Unlike QuestAdd, these entries carry no Success byte, so the
								// layout differs from the one parsed at add time.
								case QuestBehaviorType.NPC: {
										QuestBehaviorNPC behavior = new QuestBehaviorNPC();
										behavior.Description = data.ReadUTF8ShortLength();
										quest.Behaviors[i] = behavior;
										break;
									}
								case QuestBehaviorType.NPCMULTIPLE: {
										QuestBehaviorNPCMultiple behavior = new QuestBehaviorNPCMultiple();
										behavior.Description = data.ReadUTF8ShortLength();
										behavior.Count = data.ReadByte();
										behavior.Name = new string[behavior.Count];
										for (int k = 0; k < behavior.Count; k++)
										{
											behavior.Name[k] = data.ReadUTF8ShortLength();
										}
										quest.Behaviors[i] = behavior;
										break;
									}
								case QuestBehaviorType.ITEM: {
										QuestBehaviorItem behavior = new QuestBehaviorItem();
										behavior.Description = data.ReadUTF8ShortLength();
										behavior.Id = data.ReadInt32();
										behavior.Max = data.ReadInt32();
										behavior.Amount = 0;
										quest.Behaviors[i] = behavior;
										break;
									}
								case QuestBehaviorType.ITEMMULTIPLE: {
										QuestBehaviorItemMultiple behavior = new QuestBehaviorItemMultiple();
										behavior.Description = data.ReadUTF8ShortLength();
										behavior.Count = data.ReadByte();
										behavior.Id = new int[behavior.Count];
										behavior.Max = new int[behavior.Count];
										behavior.Amount = new int[behavior.Count];
										for (int k = 0; k < behavior.Count; k++)
										{
											behavior.Id[k] = data.ReadInt32();
											behavior.Max[k] = data.ReadInt32();
                                            behavior.SetValue(k, 0);
										}
										quest.Behaviors[i] = behavior;
										break;
									}
								case QuestBehaviorType.MONSTER: {
										QuestBehaviorMonster behavior = new QuestBehaviorMonster();
										behavior.Description = data.ReadUTF8ShortLength();
										behavior.Id = data.ReadInt32();
										behavior.Max = data.ReadInt32();
										behavior.Amount = 0;
										quest.Behaviors[i] = behavior;
										break;
									}
								case QuestBehaviorType.MONSTERMULTIPLE: {
										QuestBehaviorMonsterMultiple behavior = new QuestBehaviorMonsterMultiple();
										behavior.Description = data.ReadUTF8ShortLength();
										behavior.Count = data.ReadByte();
										behavior.Id = new int[behavior.Count];
										behavior.Max = new int[behavior.Count];
										behavior.Amount = new int[behavior.Count];
										for (int k = 0; k < behavior.Count; k++)
										{
											behavior.Id[k] = data.ReadInt32();
											behavior.Max[k] = data.ReadInt32();
                                            behavior.SetValue(k, 0);
										}
										quest.Behaviors[i] = behavior;
										break;
									}
							}
						}
						break;
					case 1:
						break;
					case 2:
						quest.Success = data.ReadBool();
						break;
				}
				// The flag value is passed to the event so that listeners know which of the three
				// cases was applied.
				mPacketEvent.QuestUpdate(quest, (int)flagType);
			}
			return 2 + length;
		}
		int ParseQuestBehaviorUpdateFlag(DataBuffer data)
		{
			short length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			Quest quest = cScene.GetScene<MapScene>().GetQuest(data.ReadUTF8ShortLength());
			if (quest != null)
			{
				byte goal = data.ReadByte();
				// The server's goal index is checked against the local list before it is used. An
				// index out of range, or a null slot, skips the value and sends no event.
				if (HasBehavior(quest, goal))
				{
					quest.Behaviors[goal].Success = data.ReadBool();
					mPacketEvent.QuestBehaviorUpdateFlag(quest, (int)goal);
				}
			}
			return 2 + length;
		}
		/// <summary>
		/// Guards every goal lookup. It is false for a null array, an index outside 0 to Length -
		/// 1, or a null slot left by an unlisted behavior type; with 3 behaviors, goal 3 gives
		/// false.
		/// </summary>
		private static bool HasBehavior(Quest quest, int goal)
		{
			return quest.Behaviors != null && goal >= 0 && goal < quest.Behaviors.Length && quest.Behaviors[goal] != null;
		}
		int ParseQuestBehaviorUpdateDescription(DataBuffer data)
		{
			short length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			Quest quest = cScene.GetScene<MapScene>().GetQuest(data.ReadUTF8ShortLength());
			if (quest != null)
			{
				byte goal = data.ReadByte();
				if (HasBehavior(quest, goal))
				{
					// The new description has its own Int16 length prefix inside the outer body.
					quest.Behaviors[goal].Description = data.ReadUTF8ShortLength();
					mPacketEvent.QuestBehaviorUpdateDescription(quest, (int)goal);
				}
			}
			return 2 + length;
		}
		int ParseQuestBehaviorUpdateValue(DataBuffer data)
		{
			short length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			string id = data.ReadUTF8ShortLength();
			Quest quest = cScene.GetScene<MapScene>().GetQuest(id);
			if (quest != null)
			{
				byte goal = data.ReadByte();
				// The value field is read only for ITEM and MONSTER behaviors. Other types fire
				// the event without reading, and the return value skips any bytes left.
				if (!HasBehavior(quest, goal))
					return 2 + length;
				QuestBehavior behavior = quest.Behaviors[goal];
				switch (behavior.Type)
				{
					case QuestBehaviorType.ITEM:
						(behavior as QuestBehaviorItem).Amount = data.ReadInt32();
						break;
					case QuestBehaviorType.MONSTER:
						(behavior as QuestBehaviorMonster).Amount = data.ReadInt32();
						break;
				}
				mPacketEvent.QuestBehaviorUpdateValue(quest, (int)goal);
			}
			return 2 + length;
		}
		int ParseQuestBehaviorUpdateArrayValue(DataBuffer data)
		{
			short length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			Quest quest = cScene.GetScene<MapScene>().GetQuest(data.ReadUTF8ShortLength());
            if (quest != null)
            {
                byte goal = data.ReadByte();
                // The index is read before the goal is validated, so the stream position does not
                // depend on the check.
                byte index = data.ReadByte();
                if (!HasBehavior(quest, goal))
                    return 2 + length;
                QuestBehavior behavior = quest.Behaviors[goal];
                // For behavior types that are not multiple, inRange stays true, so the event fires
                // even though nothing is read.
                bool inRange = true;
                switch (behavior.Type)
                {
                    case QuestBehaviorType.NPCMULTIPLE:
                        {
                            QuestBehaviorNPCMultiple npcMultiple = behavior as QuestBehaviorNPCMultiple;
                            // The index must be below Count. Otherwise SetValue is not called and
                            // no event fires.
                            inRange = index < npcMultiple.Count;
                            if (inRange)
                                npcMultiple.SetValue(index, data.ReadBool());
                            break;
                        }
                    case QuestBehaviorType.ITEMMULTIPLE:
                        {
                            QuestBehaviorItemMultiple itemMultiple = behavior as QuestBehaviorItemMultiple;
                            inRange = index < itemMultiple.Count;
                            if (inRange)
                                itemMultiple.SetValue(index, data.ReadInt32());
                            break;
                        }
                    case QuestBehaviorType.MONSTERMULTIPLE:
                        {
                            QuestBehaviorMonsterMultiple monsterMultiple = behavior as QuestBehaviorMonsterMultiple;
                            inRange = index < monsterMultiple.Count;
                            if (inRange)
                                monsterMultiple.SetValue(index, data.ReadInt32());
                            break;
                        }
                }
                if (inRange)
                    mPacketEvent.QuestBehaviorUpdateArrayValue(quest, (int)goal, (int)index);
            }
			return 2 + length;
		}
        public int ParseQuestComplete(DataBuffer data)
        {
            short length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;

			// The whole body is the quest key, with no inner length prefix.
			string key = data.ReadUTF8Bytes(length);
			Quest quest = cScene.GetScene<MapScene>().GetQuest(key);
			if(quest != null)
			{
				mPacketEvent.QuestComplete(quest);
			}

			return 2 + length;
        }
        int ParseQuestBarOpen(DataBuffer data)
        {
            // Five Int16 values, the registered 10 bytes.
            short[] type = new short[5];
            for (int i = 0; i < 5; i++)
            {
                type[i] = data.ReadInt16();
            }
            mPacketEvent.QuestBarOpen(type);
            return 10;
        }
		public int ParseQuestBarInfoPreLoad(DataBuffer data)
		{
			short length = data.ReadInt16();
			if (data.ReadLength < length) 
				return -1;
			// The layout is the same as QuestAdd apart from the State byte and the Gold copy. A
			// new Quest is built and is not looked up in the map scene.
			Quest quest = new Quest();
			quest.Success = data.ReadBool();
			quest.Type = (QuestType)data.ReadByte();
            quest.IsParty = data.ReadBool();
			quest.Level = data.ReadInt16();
			quest.Time = data.ReadInt32();
            // Unlike QuestAdd, this layout has a state byte after Time.
            quest.State = (QuestState)data.ReadByte();
			quest.Id = data.ReadUTF8ShortLength();
			quest.Name = data.ReadUTF8ShortLength();
			quest.Description = data.ReadUTF8ShortLength();
			quest.Behaviors = new QuestBehavior[data.ReadByte()];
			for (int i = 0; i < quest.Behaviors.Length; i++)
			{
				// The type of each behavior in turn is stored on the quest, so after the loop it
				// holds the last behavior's type.
				quest.BehaviorsType = (QuestBehaviorType)data.ReadByte();
				switch (quest.BehaviorsType)
				{
					case QuestBehaviorType.NPC: {
                            QuestBehaviorNPC behavior = new QuestBehaviorNPC();
                            behavior.Success = data.ReadBool();
							behavior.Description = data.ReadUTF8ShortLength();
							quest.Behaviors[i] = behavior;
							break;
						}
					case QuestBehaviorType.NPCMULTIPLE:	{
							QuestBehaviorNPCMultiple behavior = new QuestBehaviorNPCMultiple();
                            behavior.Success = data.ReadBool();
							behavior.Description = data.ReadUTF8ShortLength();
							behavior.Count = data.ReadByte();
							behavior.Name = new string[behavior.Count];
							for (int k = 0; k < behavior.Count; k++)
							{
                                behavior.Name[k] = data.ReadUTF8ShortLength();
                                behavior.SetValue(k, data.ReadBool());
							}
							quest.Behaviors[i] = behavior;
							break;
						}
					case QuestBehaviorType.ITEM: {
							QuestBehaviorItem behavior = new QuestBehaviorItem();
							behavior.Success = data.ReadBool();
							behavior.Description = data.ReadUTF8ShortLength();
							behavior.Id = data.ReadInt32();
							behavior.Max = data.ReadInt32();
							behavior.Amount = data.ReadInt32();
							quest.Behaviors[i] = behavior;
							break;
						}
					case QuestBehaviorType.ITEMMULTIPLE: {
							QuestBehaviorItemMultiple behavior = new QuestBehaviorItemMultiple();
							behavior.Success = data.ReadBool();
							behavior.Description = data.ReadUTF8ShortLength();
							behavior.Count = data.ReadByte();
							behavior.Id = new int[behavior.Count];
							behavior.Max = new int[behavior.Count];
							behavior.Amount = new int[behavior.Count];
							for (int k = 0; k < behavior.Count; k++)
							{
								behavior.Id[k] = data.ReadInt32();
								behavior.Max[k] = data.ReadInt32();
                                behavior.SetValue(k, data.ReadInt32());
							}
							quest.Behaviors[i] = behavior;
							break;
						}
					case QuestBehaviorType.MONSTER: {
							QuestBehaviorMonster behavior = new QuestBehaviorMonster();
							behavior.Success = data.ReadBool();
							behavior.Description = data.ReadUTF8ShortLength();
							behavior.Id = data.ReadInt32();
							behavior.Max = data.ReadInt32();
							behavior.Amount = data.ReadInt32();
							quest.Behaviors[i] = behavior;
							break;
						}
					case QuestBehaviorType.MONSTERMULTIPLE: {
							QuestBehaviorMonsterMultiple behavior = new QuestBehaviorMonsterMultiple();
							behavior.Success = data.ReadBool();
							behavior.Description = data.ReadUTF8ShortLength();
							behavior.Count = data.ReadByte();
							behavior.Id = new int[behavior.Count];
							behavior.Max = new int[behavior.Count];
							behavior.Amount = new int[behavior.Count];
							for (int k = 0; k < behavior.Count; k++)
							{
								behavior.Id[k] = data.ReadInt32();
								behavior.Max[k] = data.ReadInt32();
                                behavior.SetValue(k, data.ReadInt32());
							}
							quest.Behaviors[i] = behavior;
							break;
						}
				}
			}
			quest.Rewards = new Dictionary<int, int>();
            // Gold is kept on the quest as well as in the reward table.
            quest.Gold = data.ReadInt32();
            quest.Rewards.Add((int)QuestRewardType.GOLD, quest.Gold);
            quest.Rewards.Add((int)QuestRewardType.CRYSTAL, data.ReadInt32());
            quest.Rewards.Add((int)QuestRewardType.EXP, data.ReadInt32());
			int rewardCount = (int)data.ReadByte();
			for (int i = 0; i < rewardCount; i++)
			{
				quest.Rewards.Add(data.ReadInt32(),data.ReadInt32());
			}
			// Each packet delivers one quest. QUESTBAR_INFO_END_LOAD carries no data and only
			// raises its own event.
			mPacketEvent.QuestBarInfoPreLoad(quest);
			return 2 + length;
		}
		public int ParseQuestBarInfoEndLoad(DataBuffer data)
		{
			mPacketEvent.QuestBarInfoEndLoad();
			return 0;
		}
		public int ParseQuestBarNPCOpen(DataBuffer data)
        {
            mPacketEvent.QuestBarNPCOpen();
            return 0;
        }
        public int ParseQuestBarComplete(DataBuffer data)
        {
            short length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;

			// Type byte, then Int16-prefixed quest id.
			QuestType type = (QuestType)data.ReadByte();
			string id = data.ReadUTF8ShortLength();

			mPacketEvent.QuestBarComplete(id, type);

			return 2 + length;
        }
		int ParseShopPreLoad(DataBuffer data)
		{
			mPacketEvent.ShopPreLoad();
			return 0;
		}
		int ParseShopItemLoad(DataBuffer data)
		{
			// The fields are read in the order counted by the registered 14, and 0 is returned.
			ShopItem item = new ShopItem();
			item.ItemId = data.ReadInt32();
			item.ItemType = (ItemType)data.ReadByte();
			item.IsStackable = data.ReadBool();
			item.Gold = data.ReadInt32();
			item.Crystal = data.ReadInt32();
			mPacketEvent.ShopItemLoad(item);
			return 0;
		}
		int ParseShopEndLoad(DataBuffer data)
		{
			mPacketEvent.ShopEndLoad();
			return 0;
		}
		int ParseSellOpen(DataBuffer data)
		{
			// Read order: bool, Int32, bool, which makes the registered 6 bytes.
			mPacketEvent.ShopSellOpen(data.ReadBool(), data.ReadInt32(), data.ReadBool());
			return 0;
		}
		int ParseUnitStatusInt(DataBuffer data)
		{
			// 14 = Int32 type + Int32 id + Int16 status id + Int32 value.
			mPacketEvent.UnitStatus((UnitType)data.ReadInt32(), data.ReadInt32(), (StatusID)data.ReadInt16(), data.ReadInt32());
			return 0;
		}
		int ParseUnitStatusString(DataBuffer data)
		{
			short length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// Int32 type, Int32 id, Int16 status id, then an Int16-prefixed string.
			UnitType type = (UnitType)data.ReadInt32();
			int id = data.ReadInt32();
			StatusID statusId = (StatusID)data.ReadInt16();
			string value = data.ReadUTF8Bytes(data.ReadInt16());
			mPacketEvent.UnitStatus(type, id, statusId, value);
			return 2 + length;
		}
		int ParseUnitDamage(DataBuffer data)
		{
			short length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			DamageData damage = new DamageData();
			damage.SrcType = (UnitType)data.ReadInt32();
			damage.SrcId = data.ReadInt32();
			damage.Type = (UnitType)data.ReadInt32();
			damage.Id = data.ReadInt32();

			damage.DamageType = (DamageType)data.ReadByte();
			damage.Damage = data.ReadInt32();
			damage.EffectId = data.ReadInt32();
			// The effect name length is a single byte, and 0 means no name follows.
			byte nameLength = data.ReadByte();
			damage.EffectName = nameLength > 0 ? data.ReadUTF8Bytes(nameLength) : string.Empty;
			// For example, the effect name "fire" makes length 30 (26 fixed bytes + 4), so 32 is
			// returned.
			mPacketEvent.UnitDamage(damage);
			return 2 + length;
		}
		int ParseUnitInterActive(DataBuffer data)
		{
			int interActiveId = data.ReadInt32();
			bool IsInterActive = data.ReadBool();

			mPacketEvent.UnitInterActive(interActiveId, IsInterActive);
			// 5 equals the registered size: Int32 id + bool.
			return 5;
		}

		int ParseSyncWaypointCancel(DataBuffer data)
		{
			// The type is kept in a local because the switch below needs it after the lookup.
			UnitType type = (UnitType)data.ReadInt32();
			MapWorld world = cMap.GetMapWorld();
			BaseUnitMove unit = world.GetUnit<BaseUnitMove>(type, data.ReadInt32());
			if (unit != null)
			{
				// Only players and monsters have waypoint movement to cancel.
				switch (type) 
				{
					case UnitType.PLAYER:
					case UnitType.MONSTER:
						unit.WaypointMoving.Cancel();
						break;
				}
			}
			return 0;
		}
		int ParsePartyInfo(DataBuffer data)
		{
			var value = new PacketPartyInfo();
			value.Id = data.ReadInt32();
			value.IsOnline = data.ReadBool();
			// The order here is MaxHp, MaxMp, Hp, Mp. Spawn and group member packets instead read
			// max HP, HP, max MP, MP.
			value.MaxHp = data.ReadInt32();
			value.MaxMp = data.ReadInt32();
			value.Hp = data.ReadInt32();
			value.Mp = data.ReadInt32();
			mPacketEvent.PartyInfo(value);
			return 0;
		}
		int ParsePartyStatusInt(DataBuffer data)
		{
			// Int32 id, Int16 status id, Int32 value, the registered 10.
			mPacketEvent.PartyStatus(data.ReadInt32(), (StatusID)data.ReadInt16(), data.ReadInt32());
			return 0;
		}
		int ParsePartyStatusString(DataBuffer data)
		{
			int id = data.ReadInt32();
			StatusID statusId = (StatusID)data.ReadInt16();
			short length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			mPacketEvent.PartyStatus(id, statusId, data.ReadUTF8Bytes(length));
			// 8 header bytes (id, status id, length) plus the string.
			return 8 + length;
		}
		int ParseUnitCastBegin(DataBuffer data)
		{
			short length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// The fixed fields take 33 bytes before the Int16 name length. A 6-byte skill name
			// makes length 41, so 43 is returned.
			var value = new PacketUnitCastBegin();
			value.Type = (UnitType)data.ReadInt32();
			value.Id = data.ReadInt32();
			value.CastTime = data.ReadInt32();
			value.StarTime = data.ReadInt32();
			value.AoeAngle = data.ReadFloat();
			value.AoeType = (SkillAoeType)data.ReadByte();
			value.AoeRange = data.ReadInt16();
			value.AoeScope = data.ReadInt16();
			value.AoeInsideWidth = data.ReadInt16();
			value.AoeOutsideWidth = data.ReadInt16();
			value.CastID = data.ReadInt32();
			value.SkillName = data.ReadUTF8Bytes(data.ReadInt16());
			mPacketEvent.UnitCastBegin(value);
			return 2 + length;
		}
		int ParseUnitCastEnd(DataBuffer data)
		{
			// Int32 type then Int32 id, the registered 8.
			mPacketEvent.UnitCastEnd((UnitType)data.ReadInt32(), data.ReadInt32());
			return 0;
		}
        int ParseDirection(DataBuffer data)
        {
            // Int32 type, Int32 id, direction byte, the registered 9.
            mPacketEvent.UnitDirection((UnitType)data.ReadInt32(), data.ReadInt32(), data.ReadByte());
			return 0;
        }
		int ParseEffect(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			var effect = new PacketPlayEffect();
			// Int32 id, Int16-prefixed skin, Int16-prefixed name, then two floats for the
			// position.
			effect.Id = data.ReadInt32();
			effect.skin = data.ReadUTF8ShortLength();
			effect.Name = data.ReadUTF8ShortLength();
			effect.x = data.ReadFloat();
			effect.y = data.ReadFloat();
			mPacketEvent.Effect(effect);
			return 2 + length;
		}
		int ParseEffectAttach(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			var effect = new PacketPlayEffectAttach();
			// Int32 type, Int32 id, Int32 effect id, then three Int16-prefixed strings: name,
			// skin, key.
			effect.Type = (UnitType)data.ReadInt32();
			effect.Id = data.ReadInt32();
			effect.EffectId = data.ReadInt32();
			effect.EffectName = data.ReadUTF8ShortLength();
			effect.EffectSkin = data.ReadUTF8ShortLength();
			effect.EffectKey = data.ReadUTF8ShortLength();
			mPacketEvent.EffectAttach(effect);
			return 2 + length;
		}
		int ParseEffectAttachMove(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			var effect = new PacketEffectAttachMove();
			// The source unit comes first, then the destination unit, each as Int32 type and Int32
			// id. The strings in this packet each carry their own Int16 prefix.
			effect.TypeUnitSort = (UnitType)data.ReadInt32();
			effect.IdSort = data.ReadInt32();
			effect.TypeUnitDes = (UnitType)data.ReadInt32();
			effect.IdDes = data.ReadInt32();
			effect.EffectId = data.ReadInt32();
			effect.EffectName = data.ReadUTF8ShortLength();
			effect.EffectSkin = data.ReadUTF8ShortLength();
			effect.time = data.ReadInt32();
			effect.EffectType = (EffectType)data.ReadByte();
			effect.EffectKey = data.ReadUTF8ShortLength();
			effect.rotate = data.ReadInt32();
			effect.moveX = data.ReadInt32();
			effect.moveY = data.ReadInt32();
			mPacketEvent.EffectAttachMove(effect);
			return 2 + length;
		}
		int ParseWeaponType(DataBuffer data)
		{
			// 10 = Int32 type + Int32 id + weapon byte + range byte.
			mPacketEvent.WeaponType((UnitType)data.ReadInt32(), data.ReadInt32(), (WeaponType)data.ReadByte(), (RangeType)data.ReadByte());
			return 0;
		}
		int ParseWeaponInfo(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// Each combo is four Int16 values and a float, 12 bytes.
			int count = data.ReadUInt16();
			WeaponCombo[] datas = new WeaponCombo[count];
			for (int i = 0; i < count; i++)
			{
				WeaponCombo combo = new WeaponCombo();
				combo.AttackDelay = data.ReadInt16();
				combo.Duration = data.ReadInt16();
				combo.Tick = data.ReadInt16();
				combo.Distance = data.ReadInt16();
				combo.Scope = data.ReadFloat();
				datas[i] = combo;
			}
			// For example, 2 combos make length 2 + 24 = 26, so 28 is returned.
			mPacketEvent.WeaponInfo(datas);
			return 2 + length;
		}
		int ParseSkillCooldown(DataBuffer data)
		{
			var value = new PacketSkillCooldown();
			// Four bytes and an Int32 cooldown, the registered 8. The job is a single byte here.
			value.JobType = (JobType)data.ReadByte();
			value.Job = (JobID)data.ReadByte();
			value.Stance = data.ReadByte();
			value.Slot = data.ReadByte();
			value.Cooldown = data.ReadInt32();
			mPacketEvent.SkillCooldown(value);
			return 0;
		}
		int ParseBuffAdd(DataBuffer data)
		{
			// Int32 type, Int32 id, Int16 buff id, Int32 value, the registered 14.
			mPacketEvent.BuffAdd((UnitType)data.ReadInt32(), data.ReadInt32(), (BuffID)data.ReadInt16(), data.ReadInt32());
			return 0;
		}
		int ParseBuffRemove(DataBuffer data)
		{
			// Unlike BuffAdd, the buff id here is passed on as a raw Int16 without a cast to
			// BuffID.
			mPacketEvent.BuffRemove((UnitType)data.ReadInt32(), data.ReadInt32(), data.ReadInt16());
			return 0;
		}

		int ParseBuffTarget(DataBuffer data)
		{
			mPacketEvent.BuffTarget((UnitType)data.ReadInt32(), data.ReadInt32(), (BuffID)data.ReadInt16(), data.ReadInt32());
			return 0;
		}
		int ParseLandType(DataBuffer data)
		{
			// LandType, LandObjectSave and LandObjectRemove each read one byte or bool and match
			// their registered 1.
			mPacketEvent.LandType(data.ReadByte());
			return 0;
		}
		int ParseLandAction(DataBuffer data)
		{
			// One fixed Int16, which matches the registered 2.
			mPacketEvent.LandAction(data.ReadInt16());
			return 0;
		}
		int ParseLandObjectSave(DataBuffer data)
		{
			mPacketEvent.LandObjectSave(data.ReadBool());
			return 0;
		}
		int ParseLandObjectRemove(DataBuffer data)
		{
			mPacketEvent.LandObjectRemove(data.ReadBool());
			return 0;
		}
        int ParseLandObjectUpdate(DataBuffer data)
        {
			var length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
            UnitType type = (UnitType)data.ReadInt32();
            int id = data.ReadInt32();
            // The position and JSON are read only for a known unit. An unknown unit leaves them
            // unread, and the return value skips them.
            MapWorld world = cMap.GetMapWorld();
            BaseUnit unit = world.GetUnit<BaseUnit>(type, id);
            if (unit != null)
            {
                int x = data.ReadInt16();
                int y = data.ReadInt16();
                byte dir = data.ReadByte();
                Hashtable data2 = (Hashtable)Libraries.JSON.JsonDecode(data.ReadUTF8ShortLength());
                // Direction and tile are written only when they differ. A warp happens only when
                // the tile actually changes.
                if (unit.Direction != dir)
                {
                    unit.Direction = dir;
                }
                if (unit.Tile.x != x || unit.Tile.y != y)
                {
                    unit.WarpTo(x, y);
                }
                mPacketEvent.LandObjectUpdate(unit, data2);
            }
            return 2 + length;
        }
		int ParseLandObjectInfo(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// The entry count comes from the body length, at 6 bytes per entry (Int32 item id +
			// Int16 amount). For example, length 18 gives 3 entries, and any remainder under 6
			// bytes is skipped.
			PacketLandInfo[] datas = new PacketLandInfo[length/6];
			for (int i = 0; i < datas.Length; i++)
			{
				PacketLandInfo info = new PacketLandInfo();
				info.ItemId = data.ReadInt32();
				info.Amount = data.ReadInt16();
				datas[i] = info;
			}
			mPacketEvent.LandObjectInfo(datas);
			return 2 + length;
		}
		int ParsePlayerResurrectSelection(DataBuffer data)
		{
			// Bool then Int32, the registered 5.
			mPacketEvent.PlayerResurrectSelection(data.ReadBool(), data.ReadInt32());
			return 0;
		}
        int ParseMapEnvironment(DataBuffer data)
        {
            // One byte, cast to MapEnvironment.
            mPacketEvent.MapEnvironment((MapEnvironment)data.ReadByte());
			return 0;
        }
        public int ParseMapClimateStart(DataBuffer data)
        {
            MapClimate climate = (MapClimate)data.ReadByte();
            mPacketEvent.MapClimateStart(climate);
			return 0;
        }
        public int ParseMapClimateStop(DataBuffer data)
        {
            mPacketEvent.MapClimateStop();
			return 0;
        }
		public int ParseControlState(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			bool state = data.ReadBool();
			// Each entry is an Int32, 4 bytes.
			int count = data.ReadUInt16();
			int[] datas = new int[count];
			for (int i = 0; i < count; i++)
			{
				datas[i] = data.ReadInt32();
			}
			mPacketEvent.ControlState(state, datas);
			return 2 + length;
		}
        int ParseSetSkin(DataBuffer data)
        {
            int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
            // Int32 unit id, then the Int16-prefixed skin name.
            int unitId = data.ReadInt32();
            string skin = data.ReadUTF8ShortLength();
            mPacketEvent.SetSkin(unitId, skin);
            return 2 + length;
        }
		public int ParseDashCooldown(DataBuffer data)
		{
			// One Int32, the registered 4.
			mPacketEvent.DashCooldown(data.ReadInt32());
			return 0;
		}
		public int ParseAnnounment(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// Both strings carry their own Int16 length, and the Int32 item id follows them. A
			// 5-byte name and a 10-byte message make length 2 + 5 + 2 + 10 + 4 = 23.
			int length1 = (int)data.ReadInt16();
			string fullname = data.ReadUTF8Bytes(length1);
			int length2 = (int)data.ReadInt16();
			string message = data.ReadUTF8Bytes(length2);
			int itemId = data.ReadInt32();

			mPacketEvent.Announment(fullname, message, itemId);
			return 2 + length;
		}
		public int ParseAnnounmentSwitchJob(DataBuffer data)
		{
			JobID jobId = (JobID)data.ReadByte();
			mPacketEvent.AnnounmentSwitchJob(jobId);
			// 1 equals the registered size.
			return 1;
		}
		public int ParseAnnounmentPickItem(DataBuffer data)
		{
			int itemId = data.ReadInt32();
			mPacketEvent.AnnounmentPickItem(itemId);
			// 4 equals the registered size.
			return 4;
		}
		public int ParseLootItem(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;

            // The count is read before the tick, but the entries follow the tick. Each entry is
            // Int32 item + bool.
            int total =  data.ReadUInt16();
            int[] itemSet = new int[total];
            bool[] isRequired = new bool[total];
            int tick = data.ReadInt32();
            for (int i = 0; i < total; ++i)
            {
                itemSet[i] = data.ReadInt32();
                isRequired[i] = data.ReadBool();
            }

			// For example, 2 items make length 2 + 4 + 10 = 16, so 18 is returned.
			mPacketEvent.LootItem(new PacketLootItem() {Tick = tick, ItemSet =  itemSet, IsRequired = isRequired });
			return 2 + length;
		}
		public int ParseKeepItem(DataBuffer data)
		{
            // 12 = two Int32 values + two Int16 values, read in argument order.
            mPacketEvent.PickItem(
                data.ReadInt32(),
                data.ReadInt32(),
                data.ReadInt16(),
                data.ReadInt16()
            );
			return 0;
		}
		public int ParseShowTutorial(DataBuffer data)
		{
			// One fixed Int16 tutorial id, the registered 2.
			mPacketEvent.ShowTutorial(data.ReadInt16());
			return 0;
		}
		public int ParseSkillCombo(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			int index = data.ReadInt16();
			int skillId = data.ReadInt32();
			// Each skin is an Int16. Index, skill id, count and 2 skins make length 2 + 4 + 2 + 4
			// = 12.
			int count = data.ReadUInt16();
			int[] skins = new int[count];
			for (int i = 0; i < count; i++)
			{
				skins[i] = data.ReadInt16();
			}

			mPacketEvent.SkillCombo(index, skillId, skins);
			return 2 + length;
		}
		public int ParseGlobalCooldown(DataBuffer data)
		{
			// GlobalCooldown reads one Int32, and RunEmotion and FocusTargetHit read two.
			mPacketEvent.GlobalCooldown(data.ReadInt32());
			return 0;
		}
		public int ParseRunEmotion(DataBuffer data)
		{
			mPacketEvent.RunEmotion(data.ReadInt32(), data.ReadInt32());
			return 0;
		}
		public int ParseFocusTargetHit(DataBuffer data)
		{
			mPacketEvent.FocusTargetHit((UnitType)data.ReadInt32(), data.ReadInt32());
			return 0;
		}
		public int ParseCheckpoints(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// Each checkpoint is an Int16, so length 10 holds 5 ids.
			int count = length / 2;
			int[] datas = new int[count];
			for (int i = 0; i < count; i++)
			{
				datas[i] = data.ReadInt16();
			}
			mPacketEvent.Checkpoints(datas);
			return 2 + length;
		}
		public int ParseCheckpointActive(DataBuffer data)
		{
			// One fixed Int16, the registered 2.
			mPacketEvent.CheckpointActive(data.ReadInt16());
			return 0;
		}
		public int ParseCheckpointInfo(DataBuffer data)
		{
			// 7 = Int16 id + Int32 value + bool.
			mPacketEvent.CheckpointInfo(data.ReadInt16(), data.ReadInt32(), data.ReadBool());
			return 0;
		}
		///////////
        // FISH ///
        //////////
        public int ParseFishingStart(DataBuffer data)
        {
            FishData fish = new FishData();
			fish.Id = data.ReadInt32();
			// Always four pattern entries.
			FishMode[] pattern = new FishMode[4];
			for (int i = 0; i < 4; i++)
			{
				pattern[i] = (FishMode)data.ReadInt16();
			}
			fish.Pattern = pattern;
			fish.Stamina = data.ReadInt16();
			// The key is a fixed 4-byte field.
			fish.Key = data.ReadUTF8Bytes(4);
			mPacketEvent.FishingStart(fish);
            return 0;
        }
		public int ParseFishingEnd(DataBuffer data)
		{
			// One bool, the registered 1.
			mPacketEvent.FishingEnd(data.ReadBool());
			return 0;
		}
        ///////////
        // CRAFT //
        //////////
        public int ParseCraftInfo(DataBuffer data)
        {
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// Each entry is 8 bytes (Int32 id + Int32 item id), so length 24 holds 3 entries.
			// PacketCraftInfo elements are written in place, so they are filled directly in the
			// array.
			PacketCraftInfo[] datas = new PacketCraftInfo[length/8];
            for (int i = 0; i < datas.Length; i++)
            {
				datas[i].Id = data.ReadInt32();
				datas[i].ItemId = data.ReadInt32();
			}
			mPacketEvent.CraftInfo(datas);
            return 2 + length;
        }
		public int ParseCraftDetail(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			PacketCraftDetail p = new PacketCraftDetail();
			p.Id = data.ReadInt32();
            p.ItemId = data.ReadInt32();
            p.Durability = data.ReadInt16();
			p.Progress = data.ReadInt16();
            p.Quality = data.ReadInt16();
            p.Amount = data.ReadInt16();
            // The fixed part is 16 bytes (two Int32 values, four Int16 values), and each material
            // is 6 bytes (Int32 item + Int16 amount). For example, length 28 gives (28 - 16) / 6 =
            // 2 materials.
            var materials = new CraftMaterials[(length - 16) / 6];
            for (int i = 0; i < materials.Length; i++)
            {
                var m = new CraftMaterials();
                m.ItemId = data.ReadInt32();
                m.Amount = data.ReadInt16();
                materials[i] = m;
            }
            p.Materials = materials;
			mPacketEvent.CraftDetail(p);
            return 2 + length;
		}
        public int ParseCraftAction(DataBuffer data)
        {
            // One bool, the registered 1.
            mPacketEvent.CraftAction(data.ReadBool());
            return 0;
        }
        public int ParseCraftSync(DataBuffer data)
        {
            PacketCraftSync p = new PacketCraftSync();
            p.Durability = data.ReadInt16();
            p.Progress = data.ReadInt16();
            p.SuccessRate = data.ReadInt16();
            // 7 = three Int16 values + mode byte.
            p.Mode = (CraftMode)data.ReadByte();
            mPacketEvent.CraftSync(p);
            return 0;
        }
		//////////
		// STALL //
		/////////
		public int ParseStallRequest(DataBuffer data)
		{
			// 3 = bool + Int16.
			mPacketEvent.StallRequest(data.ReadBool(), data.ReadInt16());
			return 0;
		}
		public int ParseStallSkin(DataBuffer data)
		{
			// Two Int32 values, the registered 8.
			mPacketEvent.StallSkin(data.ReadInt32(), data.ReadInt32());
			return 0;
		}
        public int ParseStallOpen(DataBuffer data)
		{
			mPacketEvent.StallOpen(data.ReadBool());
			return 0;
		}
        public int ParseStallTitle(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;

			int stallId = data.ReadInt32();
			// Int32 stall id, then the title with its Int16 length.
			int nameLength = data.ReadInt16();
			string name = data.ReadUTF8Bytes(nameLength);

			mPacketEvent.StallTitle(stallId, name);
			return 2 + length;
		}
        public int ParseStallInfo(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;

			var info = new StallData();
			info.StallId = data.ReadInt32();
			// The string lengths in this packet are read as UInt16, unlike the signed Int16
			// lengths used by most other handlers.
			info.StallName = data.ReadUTF8Bytes(data.ReadUInt16());
			info.StallDetail = data.ReadUTF8Bytes(data.ReadUInt16());
			info.PlayerId = data.ReadInt32();
			info.PlayerName = data.ReadUTF8Bytes(data.ReadUInt16());
			info.Gender = (Gender)data.ReadByte();
			info.Job = (JobID)data.ReadByte();
            info.Appearance = data.ReadStructure<PacketPlayerAppearance>();
			info.Equipment = data.ReadStructure<PacketPlayerEquipment>();
			info.MaximumItem = data.ReadByte();

			mPacketEvent.StallInfo(info);
			return 2 + length;
		}
        public int ParseStallItem(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;

			var item = new StallItem();
			// Int16 index, Int32 item id, Int16 amount, Int32 gold, UInt16-prefixed purchaser
			// name, active bool.
			item.Index = data.ReadInt16();
			item.ItemId = data.ReadInt32();
			item.Amount = data.ReadInt16();
			item.Gold = data.ReadInt32();
			item.Purchaser = data.ReadUTF8Bytes(data.ReadUInt16());
			item.IsActive = data.ReadBool();

			mPacketEvent.StallItem(item);
			return 2 + length;
		}
		public int ParseStallViewer(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;

			var value = new StallPlayerView();
			// Int32 id, UInt16-prefixed name, gender byte, then the appearance and equipment
			// structures.
			value.Id = data.ReadInt32();
			value.Name = data.ReadUTF8Bytes(data.ReadUInt16());
			value.Gender = (Gender)data.ReadByte();
			value.Appearance = data.ReadStructure<PacketPlayerAppearance>();
			value.Equipment = data.ReadStructure<PacketPlayerEquipment>();

			mPacketEvent.StallViewer(value);
			return 2 + length;
		}
		public int ParseStallViewerCount(DataBuffer data)
		{
			mPacketEvent.StallViewerCount(data.ReadInt32());
			return 0;
		}
		public int ParseStallViewerLeave(DataBuffer data)
		{
			mPacketEvent.StallViewerLeave(data.ReadInt32());
			return 0;
		}
        public int ParseStallLikeCount(DataBuffer data)
		{
			mPacketEvent.StallLikeCount(data.ReadInt32());
			return 0;
		}
        public int ParseStallChat(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;

			// A UInt16-prefixed message, then a bool that is passed on as the request flag.
			string message = data.ReadUTF8Bytes(data.ReadUInt16());
			bool isRequest = data.ReadBool();

			mPacketEvent.StallMessage(message, isRequest);
			return 2 + length;
		}
        public int ParseStallChatRequest(DataBuffer data)
		{
			mPacketEvent.StallChatRequest(data.ReadBool());
			// One bool, the registered 1.
			return 0;
		}
		public int ParseStallRevenue(DataBuffer data)
		{
			mPacketEvent.StallRevenue(data.ReadInt32());
			return 0;
		}
		public int ParseStallClose(DataBuffer data)
		{
			mPacketEvent.StallClose();
			return 0;
		}
		public int ParseStallCloseWarning(DataBuffer data)
		{
			mPacketEvent.StallCloseWarning();
			return 0;
		}
		///////////
		// TRADE //
		//////////
		public int ParseTradeRequest(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// The name comes first, with its Int16 prefix, and then the Int32 id.
			string name = data.ReadUTF8ShortLength();
			int id = data.ReadInt32();
			mPacketEvent.TradeRequest(name, id);
			return 2 + length;
		}
		public int ParseTradeAccept(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			string name = data.ReadUTF8ShortLength();
			mPacketEvent.TradeAccept(name);
			return 2 + length;
		}
		public int ParseTradeEnd(DataBuffer data)
		{
			// One bool, the registered 1.
			mPacketEvent.TradeEnd(data.ReadBool());
			return 0;
		}
		public int ParseTradeUpdateSlot(DataBuffer data)
		{
			ItemInventory item = new ItemInventory();
			item.Id = data.ReadInt32();
			item.Amount = data.ReadInt16();
			// The Int16 trade slot comes after the item fields. The packet totals the registered 8
			// bytes.
			mPacketEvent.TradeUpdateSlot(item, data.ReadInt16());
			return 0;
		}
		public int ParseTradeUpdateGold(DataBuffer data)
		{
			mPacketEvent.TradeUpdateGold(data.ReadInt32());
            return 0;
		}
		public int ParseTradeConfirm(DataBuffer data)
		{
			// Two bools, read in argument order.
			mPacketEvent.TradeConfirm(data.ReadBool(), data.ReadBool());
			return 0;
        }
        ///////////////
        // MAP ICON //
        /////////////
        public int ParseMapIconSpawn(DataBuffer data)
        {
            int length = data.ReadInt16();
            if (data.ReadLength < length)
				return -1;
            // Int32 id, Int32 type and two Int16 coordinates make 12 common bytes. An NPC adds 2
            // more, so its length is 14 and 16 is returned.
            int id = data.ReadInt32();
            UnitType type = (UnitType)data.ReadInt32();
            short x = data.ReadInt16();
            short y = data.ReadInt16();
			PacketMinimapUnit value;
            // Only NPC icons carry the extra icon and quest state bytes. Other types use the base
            // record.
            switch (type)
            {
                case UnitType.NPC:
					value = new PacketMinimapNPC()
					{
						Icon = (NPCIcon)data.ReadByte(),
						State = (QuestState)data.ReadByte()
					};
					break;
				default:
					value = new PacketMinimapUnit();
					break;
			}
			value.Id = id;
            value.Type = type;
            value.X = x;
            value.Y = y;
			mPacketEvent.MapIconSpawn(value);
            return 2 + length;
        }
		public int ParseMapWorldQuest(DataBuffer data)
		{
			int length = data.ReadInt16();
            if (data.ReadLength < length)
				return -1;
            // State byte first, then the Int16-prefixed quest id.
            QuestState state = (QuestState)data.ReadByte();
            string id = data.ReadUTF8ShortLength();

            mPacketEvent.MapWorldQuest(id, state);
            return 2 + length;
		}
        /////////////
        // MINIMAP //
        /////////////
        public int ParseMinimapSpawn(DataBuffer data)
        {
            int length = data.ReadInt16();
            if (data.ReadLength < length)
                return -1;
            int id = data.ReadInt32();
            UnitType type = (UnitType)data.ReadInt32();
            short x = data.ReadInt16();
            short y = data.ReadInt16();
            PacketMinimapUnit value = null;
            // NPCs carry icon and state, and warps carry an Int16-prefixed map name. Players and
            // other types carry nothing beyond the common fields.
            switch (type)
            {
                case UnitType.NPC:
                    value = new PacketMinimapNPC()
                    {
                        Icon = (NPCIcon)data.ReadByte(),
                        State = (QuestState)data.ReadByte()
                    };
                    break;
                case UnitType.WARP:
                    value = new PacketMinimapWarp()
                    {
                        NextMap = data.ReadUTF8Bytes(data.ReadInt16())
                    };
                    break;
				case UnitType.PLAYER:
					value = new PacketMinimapPlayer();
					break;
				default:
                    value = new PacketMinimapUnit();
                    break;
            }
            value.Id = id;
            value.Type = type;
            value.X = x;
            value.Y = y;
            mPacketEvent.MinimapSpawn(value);
            return 2 + length;
        }
        public int ParseMinimapUnspawn(DataBuffer data)
        {
            // Read order is Int32 id, then Int32 unit type. This is the reverse of most unit
            // packets in this file.
            mPacketEvent.MinimapUnspawn(
                data.ReadInt32(),
                (UnitType)data.ReadInt32()
            );
            return 0;
		}
		public int ParseMinimapRemoveParty(DataBuffer data)
		{
			mPacketEvent.MinimapRemoveParty();
            return 0;
        }
        public int ParseMinimapMonsterArea(DataBuffer data)
        {
            var value = new PacketMinimapMonsterArea();
            // 8 = four Int16 corner coordinates.
            value.x1 = data.ReadInt16();
            value.y1 = data.ReadInt16();
            value.x2 = data.ReadInt16();
            value.y2 = data.ReadInt16();
            mPacketEvent.MinimapMonsterArea(value);
            return 0;
        }
		//////////
		// ITEM //
		/////////
		public int ParseItemDetail(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// The fixed part takes 31 bytes before the four counted lists. A non-weapon item with
			// all four counts at 0 makes length 35, so 37 is returned.
			ItemDetail item = new ItemDetail();
			item.Id = data.ReadInt32();
			item.ItemId = data.ReadInt32();
			item.Type = (ItemType)data.ReadByte();
			item.Color = data.ReadInt32();
			item.Upgrade = data.ReadInt16();
			item.ExpireTime = data.ReadInt64();
			item.SellPrice = data.ReadInt32();
			item.Impact = (Impact)data.ReadByte();
			item.RequireLevel = data.ReadInt16();
			item.Equip = data.ReadBool();
			// Genders are one byte each, jobs are an Int16 each, bonuses are a type byte plus an
			// Int32 value, and specials are an Int32 each. Every list is led by a byte count.
			item.RequireGender = new Gender[data.ReadByte()];
			for (int i = 0; i < item.RequireGender.Length; i++)
			{
				item.RequireGender[i] = (Gender)data.ReadByte();
			}
			item.RequireJob = new JobID[data.ReadByte()];
			for (int i = 0; i < item.RequireJob.Length; i++)
			{
				item.RequireJob[i] = (JobID)data.ReadInt16();
			}
			item.Bonus = new ItemBonus[data.ReadByte()];
			for (int i = 0; i < item.Bonus.Length; i++)
			{
				item.Bonus[i] = new ItemBonus();
				item.Bonus[i].Type = (StatusID)data.ReadByte();
				item.Bonus[i].Value = data.ReadInt32();
			}
			item.Special = new int[data.ReadByte()];
			for (int i = 0; i < item.Special.Length; i++)
			{
				item.Special[i] = data.ReadInt32();
			}
			// Only weapons and armor send the comparison bonus list. Other item types end after
			// the special list.
			if (item.Type == ItemType.WEAPON || item.Type == ItemType.ARMOR)
			{
				item.BonusCompare = new ItemBonus[data.ReadByte()];
				for (int i = 0; i < item.BonusCompare.Length; i++)
				{
					item.BonusCompare[i] = new ItemBonus();
					item.BonusCompare[i].Type = (StatusID)data.ReadByte();
					item.BonusCompare[i].Value = data.ReadInt32();
				}
			}
			mPacketEvent.ItemDetail(item);
			return 2 + length;
		}
		public int ParseSlideForward(DataBuffer data)
		{
			// One byte, the registered 1.
			mPacketEvent.SlideForward(data.ReadByte());
			return 0;
		}
		public int ParseSkillEffectActive(DataBuffer data)
		{
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// Int32 unit id, effect set byte, then the Int16-prefixed animation name.
			int unitId = data.ReadInt32();
			int setNum = data.ReadByte();
			string animName = data.ReadUTF8Bytes(data.ReadInt16());
			mPacketEvent.SkillEffectActive(unitId, setNum, animName);
			return 2 + length;
		}
        int ParseSoundAttach(DataBuffer data)
        {
            int unitId = data.ReadInt32();
            mPacketEvent.SoundAttach(unitId);
            // 4 equals the registered size.
            return 4;
        }
        int ParseControlAnimation(DataBuffer data)
        {
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
            // Int32 type, Int32 unit id, Int16-prefixed animation name, then the loop bool.
            UnitType type = (UnitType)data.ReadInt32();
            int unitId = data.ReadInt32();
            string anim = data.ReadUTF8ShortLength();
            bool loop = data.ReadBool();
            mPacketEvent.ControlAnimation(type, unitId, anim, loop);
			return 2 + length;
        }
        int ParseClimateData(DataBuffer data)
        {
			int length = data.ReadInt16();
			if (data.ReadLength < length)
				return -1;
			// Six tables of 15 bytes each, 90 bytes in all, read in this order.
			byte[] WeaterProb = data.ReadBytes(15);
            byte[] WeaterTemp = data.ReadBytes(15);
            byte[] WeaterHumi = data.ReadBytes(15);
            byte[] WeaterWind = data.ReadBytes(15);
            byte[] WeaterRain = data.ReadBytes(15);
            byte[] WeaterVariation = data.ReadBytes(15);

            // The six tables are handed over in read order as a jagged array. If length is larger
            // than 90, the extra bytes are skipped by the return value.
            mPacketEvent.ClimateData(new byte[][] { WeaterProb, WeaterTemp, WeaterHumi, WeaterWind, WeaterRain, WeaterVariation });
			return 2 + length;
        }
        int ParseDatetimeUpdate(DataBuffer data)
        {
            int day = data.ReadByte();
            int month = data.ReadByte();
            int hour = data.ReadByte();
            int minus = data.ReadByte();
            // The year is fixed at 1, so only the day, month and time are carried. The DateTime
            // constructor throws if the month is 0 or above 12, or if the day does not exist in
            // that month.
            DateTime dateTime = new DateTime(1, month, day, hour, minus, 0);
            mPacketEvent.DatetimeUpdate(dateTime);
            return 4;
        }
        int ParseTimeUpdate(DataBuffer data)
        {
            int hour = data.ReadByte();
            int minus = data.ReadByte();
            // The hour and minute are passed on as plain ints, with no range check.
            mPacketEvent.TimeUpdate(hour, minus);
            // 2 equals the registered size: an hour byte and a minute byte.
            return 2;
        }
		/////////
		/// OTher ////
		/////////
		public byte[] ReadAllBytes(string fileName)
		{
			byte[] buff = null;
			// Reads the whole file into a single array. The file length is cast to int for the
			// read.
			using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
			{
				buff = new byte[fs.Length];
				fs.Read(buff, 0, (int)fs.Length);
			}
			return buff;
		}
    }
}
