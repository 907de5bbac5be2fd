/*
 * Declares the parse callback signature that Packet stores, plain classes that carry parsed packet
 * contents, and PacketEvent, a table of public delegate fields. PacketBinder fills those fields by
 * name. Each field stays null until it is bound and returns to null after PacketBinder.Clear.
 */
using UnityEngine;
using System;
using System.Collections;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.NPC;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.Quest;
using Game.GameBundle.DataModel.Fish;
using Game.GameBundle.Map;
using Game.OtherBundle.DataModel;
using Game.OtherBundle.DataModel.Stall;

namespace Game.GameBundle.Network
{
	/// <summary>
	/// The return value follows Packet's codes: FAIL, WAIT, SUCCESS, or a positive body length
	/// consumed.
	/// </summary>
	public delegate int OnPacket(DataBuffer data);
	
	public class PacketLandObject
	{
		public UnitType Type;
		
		public int Id;
		
		public int x, y;
		
		public int Direction;
		
		/// <summary>
		/// Initialized per instance, so each object starts with its own empty table and Data is not
		/// null after construction.
		/// </summary>
		public Hashtable Data = new Hashtable();
	}
	
	public class PacketStall
	{
		public int Id;
		
		public string Title;
		
		public string Description;
		
		/// <summary>
		/// Each slot carries an explicit Index, and nothing here ties it to the slot's position in
		/// this array.
		/// </summary>
		public PacketStallSlot[] Slots;
	}
	
	public class PacketStallSlot
	{
		public int Index;
		
		public int Amount;
		
		public int Price;
	}
	
	public class PacketLandInfo
	{
		public int ItemId;
		
		public int Amount;
	}
	
	/// <summary>
	/// Base of the minimap records. MapIconSpawn and MinimapSpawn take this type, so NPC, warp and
	/// player records all arrive through the same handler. That handler reaches the extra fields
	/// only by testing the runtime type.
	/// </summary>
	public class PacketMinimapUnit
	{
		public int Id;
		
		public UnitType Type;
		
		public int X, Y;
	}
	
	public class PacketMinimapNPC : PacketMinimapUnit
	{
		public NPCIcon Icon;
		
		public QuestState State;
	}
	
	public class PacketMinimapWarp : PacketMinimapUnit
	{
		public string NextMap;
	}
	
	public class PacketMinimapPlayer : PacketMinimapUnit
	{
		public bool IsSelf;
	}
	
	public class PacketMinimapMonsterArea
	{
		public int x1, x2;
		
		public int y1, y2;
	}
	
	/// <summary>
	/// These are fields rather than properties because PacketBinder looks them up with GetFields,
	/// which sees only fields. Turning one into a property, or renaming it, makes every Add that
	/// uses the old name do nothing.
	/// </summary>
	public class PacketEvent
	{
		public Action<int[], int, int> ListChannel;
		
		public Action<int> PlayerSlotAmount;

		public Action<bool, string, bool> JoinChannel;
		
		public Action LeaveChannel;
		
		
		
		/// <summary>
		/// SetValue replaces the whole delegate, so a handler attached elsewhere with += is dropped
		/// when PacketBinder binds or clears that field.
		/// </summary>
		public Action<PacketPlayerList> LoadPlayerList;
		
		public Action<PacketUnlockPlayerSlot> UnlockPlayerSlot;
		
		public Action<PacketPlayerSlot> LoadPlayerSlot;
		
		public Action<PacketPlayerSlot> LoadPlayerInfo;
		
		public Action<int, int, int[]> LoadAppearanceDefaults;
		
		public Action<int, uint[]> LoadAppearanceColor;
		
		public Action<int, string> CreatePlayer;
		
		public Action<int, bool, string> DeletePlayer;
		
		public Action<bool, string> ActivePlayer;
		
		
		public Action<string> Warp;
		
		public Action<PacketSpawnPlayer> SpawnPlayer;
		
		/// <summary>
		/// The value is typed object, so the handler has to cast it; nothing here ties its type to
		/// the StatusID.
		/// </summary>
		public Action<StatusID, object> PlayerStatus;
		
		public Action<PacketPlayerUpdateView> PlayerUpdateView;
		
		public Action<int> PlayerUpdateViewApply;
		
		public Action<PlayerEquipmentType, int> Equipment;
		
		
		
		public Action<InventoryType, int, ItemInventory> InventoryAddItem;
		
		public Action<InventoryType, int> InventoryDeleteItem;
		
		public Action<InventoryType, int, int> InventoryUpdateItem;
		
		public Action<InventoryType, int> InventoryUpdateSize;
		
		
		
		public Action<PacketSpawnUnit> SpawnUnit;
		
		public Action<BaseUnit> UnSpawnUnit;
		
		public Action DistanceUnit;
		
		public Action<BaseUnit> SpawnShadowUnit;
		
		
		
		public Action<int, int, int> NPCImage;
		
		public Action<string> NPCMessage;
		
		public Action<string[]> NPCMenu;
		
		public Action NPCNextButton;
		
		public Action NPCCloseButton;
		
		public Action NPCUIExit;
		
		public Action<int, QuestState> NPCQuest;
		
		
		public Action<PacketChatMessage> ChatMessage;
		
		public Action<int, string, string> ChatAlert;
		
		public Action<int, string> ChatAlertItem;
		
		/// <summary>
		/// Several fields share a name with a type in their own signature, such as GroupMember,
		/// WeaponType, MapEnvironment, StallItem and ItemDetail. In a type position the name still
		/// resolves to the type, and PacketBinder's key is the field name.
		/// </summary>
		public Action<int, GroupMember> GroupMember;
		
		public Action<int, GroupType, int> GroupMemberCount;
		
		public Action<PacketGroupInvite> GroupInvite;
		
		public Action<GroupType, int> GroupDelete;
		
		public Action<GroupType, int, bool> GroupOffline;
		
		
		
		public Action<PacketStatusDetail> StatusDetail;
		
		public Action<PacketPreLoadSkillTree> PreLoadSkillTree;
		
		public Action<PacketStanceSkillTree> StanceSkillTree;
		
		public Action<PacketSlotSkillTree> SlotSkillTree;
		
		public Action<PacketEndLoadSkillTree> EndLoadSkillTree;
		
		public Action<PacketUpdateSkillLevel> UpdateSkillLevel;

		public Action<PacketSkillDetail> SkillDetail;
		
		public Action<int, int> ItemCooldown;
		
		
		public Action<JobID[]> JobInfo;
		
		public Action<PacketUnitAnimation> UnitAnimation;
		
		public Action<int> PartyUpdateLeader; 
		
		
		public Action<Quest, bool> QuestAdd;
		
		public Action<Quest> QuestDelete;

		public Action<string> QuestFollow;
		
		public Action<Quest, int> QuestUpdate;
		
		public Action<Quest, int> QuestBehaviorUpdateFlag;
		
		public Action<Quest, int> QuestBehaviorUpdateDescription;
		
		public Action<Quest, int> QuestBehaviorUpdateValue;
		
		public Action<Quest, int, int> QuestBehaviorUpdateArrayValue;
		
		public Action<Quest> QuestComplete;
		
		public Action<short[]> QuestBarOpen;
		
		public Action<Quest> QuestBarInfoPreLoad;
		
		public Action QuestBarInfoEndLoad;
		
		public Action QuestBarNPCOpen;
		
		public Action<string, QuestType> QuestBarComplete;
		
		
		public Action ShopPreLoad;
		
		public Action<ShopItem> ShopItemLoad;
		
		public Action ShopEndLoad;
		
		public Action<bool, int, bool> ShopSellOpen;
		
		
		/// <summary>
		/// Like PlayerStatus, the last argument is an object whose type the handler must check
		/// before use; PartyStatus below follows the same shape.
		/// </summary>
		public Action<UnitType, int, StatusID, object> UnitStatus;

		public Action<DamageData> UnitDamage;
		
		public Action<int, bool> UnitInterActive;
		
		
		public Action<PacketPartyInfo> PartyInfo;
		
		public Action<int, StatusID, object> PartyStatus;
		
		
		public Action<PacketUnitCastBegin> UnitCastBegin;
		
		public Action<UnitType, int> UnitCastEnd;
		
		public Action<UnitType, int, int> UnitDirection;
		
		
		public Action<PacketPlayEffect> Effect;
		
		public Action<PacketPlayEffectAttach> EffectAttach;
		
		public Action<PacketEffectAttachMove> EffectAttachMove;
		
		
		public Action<UnitType, int, WeaponType, RangeType> WeaponType;
		
		public Action<WeaponCombo[]> WeaponInfo;
		
		
		public Action<PacketSkillCooldown> SkillCooldown;
		
		public Action<UnitType, int, BuffID, int> BuffAdd;
		
		public Action<UnitType, int, int> BuffRemove;
		
		public Action<UnitType, int, BuffID, int> BuffTarget;
		
		public Action<byte> LandType;
		
		public Action<short> LandAction;
		
		public Action<bool> LandObjectSave;
		
		public Action<bool> LandObjectRemove;
		
		public Action<BaseUnit, Hashtable> LandObjectUpdate;
		
		public Action<PacketLandInfo[]> LandObjectInfo;
		
		public Action<bool, int> PlayerResurrectSelection;
		
		
		public Action<MapEnvironment> MapEnvironment;
		
		public Action<MapClimate> MapClimateStart;
		
		public Action MapClimateStop;
		
		public Action<bool, int[]> ControlState;
		
		public Action<int, string> SetSkin;
		
		public Action<int> DashCooldown;
		
		/// <summary>
		/// PacketBinder matches names exactly, so Add calls must spell Announment and the two
		/// fields after it as written here.
		/// </summary>
		public Action<string, string, int> Announment;
		
		public Action<JobID> AnnounmentSwitchJob;
		
		public Action<int> AnnounmentPickItem;
		
		public Action<PacketLootItem> LootItem;
		
		public Action<int, int, int, int> PickItem;
		
		public Action<int> ShowTutorial;
		
		public Action<int, int, int[]> SkillCombo;
		
		public Action<int> GlobalCooldown;
		
		public Action<int, int> RunEmotion;
		
		public Action<UnitType, int> FocusTargetHit;
		
		public Action<int[]> Checkpoints;
		
		public Action<int> CheckpointActive;
		
		public Action<int, int, bool> CheckpointInfo;
		
		public Action<FishData> FishingStart;
		
		public Action<bool> FishingEnd;
		
		public Action<PacketCraftInfo[]> CraftInfo;
		
		public Action<PacketCraftDetail> CraftDetail;
		
		public Action<bool> CraftAction;
		
		public Action<PacketCraftSync> CraftSync;
		
		public Action<bool, int> StallRequest;
		
		public Action<int, int> StallSkin;
		
		public Action<bool> StallOpen;
		
		public Action<int, string> StallTitle;

		public Action<StallData> StallInfo;

		public Action<StallItem> StallItem;

		public Action<StallPlayerView> StallViewer;
		
		public Action<int> StallViewerCount;
		
		public Action<int> StallViewerLeave;
		
		public Action<int> StallLikeCount;
		
		public Action<string, bool> StallMessage;
		
		public Action<bool> StallChatRequest;
		
		public Action<int> StallRevenue;
		
		public Action StallClose;
		
		public Action StallCloseWarning;
		
		
		public Action<string, int> TradeRequest;
		
		public Action<string> TradeAccept;
		
		public Action<bool> TradeEnd;
		
		public Action<ItemInventory, int> TradeUpdateSlot;
		
		public Action<int> TradeUpdateGold;
		
		public Action<bool, bool> TradeConfirm;
		
		
		public Action<PacketMinimapUnit> MapIconSpawn;

		public Action<string, QuestState> MapWorldQuest;

		public Action<PacketMinimapUnit> MinimapSpawn;
		
		public Action<int, UnitType> MinimapUnspawn;
		
		public Action MinimapRemoveParty;
		
		public Action<PacketMinimapMonsterArea> MinimapMonsterArea;
		
		
		public Action<ItemDetail> ItemDetail;

		public Action<byte> SlideForward;

		public Action<int, int, string> SkillEffectActive;
		
		public Action<int> SoundAttach;

		public Action<UnitType, int, string, bool> ControlAnimation;
		
		public Action<byte[][]> ClimateData;

		public Action<DateTime> DatetimeUpdate;

		public Action<int, int> TimeUpdate;

		/// <summary>
		/// LeaveUnit, UnSpawnUnit and SpawnShadowUnit pass a BaseUnit instance, while
		/// MinimapUnspawn identifies its target only by id and UnitType.
		/// </summary>
		public Action<BaseUnit> LeaveUnit;
	}
}
