/*
 * Plain structs holding the fields of server messages: unit spawns, player looks and stats, party
 * members, crafting, effects, skill trees and casting. Two styles sit side by side. Structs with
 * Sequential layout and Pack = 1 map field by field, in declaration order and with no padding,
 * onto a byte block whose names are fixed-length byte arrays. The others hold strings, arrays,
 * enums or a Hashtable as ordinary managed fields. The 64-byte appearance block and 96-byte
 * equipment block are embedded in several structs of both styles, and PacketSpawnUnit bundles one
 * payload struct per unit kind next to a UnitType and an id.
 */
using System;
using System.Runtime.InteropServices;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.DataModel.Craft;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.MMO;

namespace Game.GameBundle.Network
{
	#region ACTIVE SPAWN PACKET STRUCT

	/// <summary>
	/// Shape data for an area effect. The same six shape fields reappear with an Aoe prefix in
	/// PacketUnitCastBegin, so a change to one shape rule likely belongs in both.
	/// </summary>
	public struct PacketAoeEffectSpawn
	{
		public string		nameId;			// 스킬 프리팹 이름
		public float		angle;			// 180도 오른쪽 방향 - index(0)
		public SkillAoeType	aoeType;		// 사각형, 삼각형, 원형
		public float		range;			// 시전자로부터 스킬 거리
		public float		scope;			// 사각형 : 총 range 끝에서의 범위 => 0 = 폭 0 / ex) 2 => 2배 넓어짐
										// 원형	  : 360 / ex) 100 = 원
										// 삼각형 : 예약
		// 사각형				
		public float		insideWidth;	// 시작 범위
		public float		outsideWidth;	// 끝 범위

		public Int32		castTime;		// 시전시간
	}

	/// <summary>
	/// Has the same two fields as PacketFurnitureSpawn. objectData is a Hashtable reference, so
	/// every copy of this struct shares one table.
	/// </summary>
	public struct PacketBuildingSpawn
	{
		//Building, Furniture
		public System.Collections.Hashtable objectData;
		public bool isAnimate;
	}

	public struct PacketChatMessage
	{
		public Game.GameBundle.DataModel.Chat.ChatType	Type;
		public int				TabId;
		public string			TabName;

		public string			Name;
		public string			Message;
	}

	public struct PacketCheckpointSpawn
	{
		public bool		checkpointId;
	}

	public struct PacketFurnitureSpawn
	{
		//Building, Furniture
		public System.Collections.Hashtable objectData;
		public bool isAnimate;
	}

	public struct PacketItemSpawn
	{
		public int			itemDropId;
	}

	public struct PacketMechanicSpawn
    {
		public int mechId;
		public bool IsInterActive;
	}

	public struct PacketMonsterSpawn
	{
		public int			mobId;
		public bool			dead;

		public string		Name;			// 이름
		public int			Level;			// 레벨
		public int			MaxHP;			// 최대 HP
		public int			HP;				// HP
		public string		skin;			// 스킨(스프라이트)
	}

	public struct PacketNpcSpawn
	{
		public int			npcId;

		public string		NPCName;	public Game.GameBundle.DataModel.Quest.QuestState State;
	}

	public struct PacketSkillEffectSpawn
	{
		public int		effectSet;
		public string	effectAnimName;
	}

	/// <summary>
	/// Envelope for one spawned unit: type and id name it, x/y are int tile values and posX/posY
	/// are float ones, and one payload field exists per unit kind. DECORATE and MONSTERFARM from
	/// UnitType have no matching payload field.
	/// </summary>
	public struct PacketSpawnUnit
	{
		public Game.GameBundle.DataModel.Unit.UnitType type;
		public int		id;
		public int		x;							//tile
		public int		y;							//tile
		public float	posX;							//tile
		public float	posY;							//tile
		public int		direction;

		/// <summary>
		/// Every payload struct below is embedded by value, so each instance carries all twelve.
		/// The ones not set keep their defaults: zero, null or false.
		/// </summary>
		public PacketPlayerSpawn	ply;
		public PacketMonsterSpawn	mon;
		public PacketWarpSpawn		warp;
		public PacketAoeEffectSpawn aoeEff;
		public PacketBuildingSpawn	buil;
		public PacketFurnitureSpawn furni;
		public PacketNpcSpawn		npc;
		public PacketItemSpawn		item;
		public PacketCheckpointSpawn checkpoi;
		public PacketStallSpawn		stall;
		public PacketSkillEffectSpawn skillEff;
		public PacketMechanicSpawn mech;
    }

    public struct PacketStallSpawn
    {
		public int		viewId;
		public string	title;
	}

	public struct PacketWarpSpawn
	{
		public string NextMapName;
	}
	#endregion



	#region ACTIVE PLAYER DATA PACKET STRUCT

	/// <summary>
	/// Sixteen ints, 64 bytes under Pack = 1, with each look part followed by its color. The field
	/// order (Head first, Bread fourth) does not follow PlayerAppearanceType, so that enum's values
	/// are not field positions here.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PacketPlayerAppearance
	{
		public int			Head;			// 0x0 얼굴 윤곽
		public int			HeadColor;		//

		public int			FrontHair;		// 0x1 앞머리
		public int			FrontHairColor;	//

		public int			BackHair;		// 0x4 뒷머리
		public int			BackHairColor;	//

		public int			Bread;			// 턱수염
		public int			BreadColor;		//

		public int			Eyebrow;		// 0x3 눈썹
		public int			EyebrowColor;	//

		public int			Eyes;			// 0x2 눈동자
		public int			EyesColor;		//

		public int			Mouth;			// 0x5 입
		public int			MouthColor;		//

		public int			Makeup;			// 0x6 메이크업
		public int			MakeupColor;	// 
	}

	/// <summary>
	/// Twelve id/color int pairs, 96 bytes, in the same order as PlayerEquipmentType from HAT to
	/// SHOES, so slot n's pair starts at byte n × 8. Example: HAND_RIGHT is 8, so its id sits at
	/// byte 64 and its color at byte 68.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PacketPlayerEquipment
	{
		public int			Hat;
		public int			HatColor;

		public int			HeadAcc;
		public int			HeadAccColor;

		public int			Glasses;
		public int			GlassesColor;

		public int			Necklace;
		public int			NecklaceColor;

		public int			Upper;
		public int			UpperColor;

		public int			Lower;
		public int			LowerColor;

		public int			Backpack;
		public int			BackpackColor;

		public int			HandLeft;
		public int			HandLeftColor;

		public int			HandRight;
		public int			HandRightColor;

		public int			Glove;
		public int			GloveColor;

		public int			Ring;
		public int			RingColor;

		public int			Shoes;
		public int			ShoesColor;
	}

	/// <summary>
	/// Seven bytes in all: the 4-byte CrystalUnlock, then the three slot bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PacketPlayerList
	{
		public int						CrystalUnlock;
		/// <summary>
		/// ByValArray with SizeConst = 3 places three bytes inline, one per character slot, rather
		/// than a reference.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public Byte[]					Slots;			// byte[3] 0x00 empty, 0x01 exists, 0x02 lastplayed
	}

	/// <summary>
	/// Byte-exact spawn record. It holds 9 bytes of Id, x, y and Direction, the 90-byte Name, then
	/// 8 bytes of move, gender, Job (4 bytes), weapon and range fields, making 107 bytes. The
	/// 64-byte appearance and 96-byte equipment blocks follow, for 267 bytes in total.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PacketSpawnPlayer
	{
		public int						Id;
		public short					x;
		public short					y;
		public Byte						Direction;		// SpawnPacket// 소지 Direction (waypoint가 없을 경우)

		/// <summary>
		/// Name is a raw byte array, not a string, so any text conversion happens outside this
		/// struct.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 90)]
		public Byte[]					Name;
		public Byte						AnimateMoveId;	// 타유저 등장 모션 : STAIR, WARP, PORTAL, UNPACK
		public Byte						Gender;			// 남성, 여성
		public int						Job;
		public Byte						WeaponType;
		public Byte						RangeType;


		// 캐릭터 외형/장비
		public PacketPlayerAppearance	Appearance;
		public PacketPlayerEquipment	Equipment;
	}
	 
	/// <summary>
	/// Lobby slot record: 1-byte Slot, 90-byte Name, Gender, 2-byte Level, 4-byte Job, 2-byte
	/// JobPoint and seven 4-byte values from MaxHp to Gold. That is 128 bytes before the 160 bytes
	/// of appearance and equipment.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PacketPlayerSlot
	{
		public byte						Slot;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 90)]
		public Byte[]					Name;

		public Byte						Gender;
		public short					Level;
		public int						Job;

		public short					JobPoint;

		public int						MaxHp;
		public int						Hp;
		public int						MaxMp;
		public int						Mp;
		public int						MaxExp;
		public int						Exp;
		public int						Gold;

		// USER appearance data, equipment
		public PacketPlayerAppearance	Appearance;
		public PacketPlayerEquipment	Equipment;
	}

	/// <summary>
	/// Managed form of player spawn data. Where PacketSpawnPlayer has bytes, ints and a byte array,
	/// this struct has enums and a string, and it adds level, HP/MP, sprite and speed. It has no
	/// Pack = 1 layout.
	/// </summary>
	public struct PacketPlayerSpawn
	{
		public bool				isDead;					// 죽은 상태인지 => 죽어있을 때 appear 연출 못함 호출 당시 My Status
		public bool				isPrepare;				// job show 준비

		public Game.GameBundle.DataModel.MMO.Gender gender;	
		public WeaponType		Weapon;					// 무기 종류 - 캐릭터 무기 설정
		public RangeType		Range;					// 근거리, 원거리
		public string			Name;					// 이름
		public JobID			Job;					// 직업 (ID)
		public int				Level;					// 레벨
		public int				MaxHP;					// 최대 HP
		public int				HP;						// HP
		public int				MaxMP;					// 최대 MP
		public int				MP;						// MP
		public int				moveID;					// SPRITE
		public int				moveSpeed;				// 이동 속도

		public PacketPlayerAppearance	appearance;
		public PacketPlayerEquipment	equipment;
	}

	/// <summary>
	/// 14 bytes: a 4-byte Id, two single-byte selectors, then the 4-byte ViewId and ViewColor.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PacketPlayerUpdateView
	{
		public int				Id;					// Account Id
		public Byte				Type;				// 0 = view, 1 = equip, 2 = both
		public Byte				Index;				// cmv, index, mask
		public int				ViewId;
		public int				ViewColor;			// color
	}
	#endregion

	#region PLAYER OTHER INFO PACKET STRUCT

	public struct PacketPartyInfo
	{
		public int		Id;
		public bool		IsOnline;
		public int		MaxHp;
		public int		MaxMp;
		public int		Hp;
		public int		Mp;
	}

	/// <summary>
	/// 	파티 슬롯 정보 - HP, MP 는 Update Packet 에서 확인
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PacketPartySlot
	{
		/// <summary>
		/// A bool field marshals as a 4-byte value by default, so IsLeader fills bytes 8 to 11. The
		/// 90-byte Name then starts at byte 12, followed by Gender and a 2-byte Level before the
		/// appearance and equipment blocks.
		/// </summary>
		public int						Id;
		public int						Job;
		public bool						IsLeader;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 90)]
		public Byte[]					Name;

		public Byte						Gender;
		public Int16					Level;

		// USER appearance data, equipment
		public PacketPlayerAppearance	Appearance;
		public PacketPlayerEquipment	Equipment;
	}

	public struct PacketStatusDetail
	{
		public int						LoadId;
		public int						Id;
		public string					Name;
		public Game.GameBundle.DataModel.MMO.Gender Gender;
		public JobID					Job;
		public Int16					Level;
		public int						Gold;
		public int						Crystal;
		public Married					MarriedStatus;

		public string					AboutMe;

		// USER appearance data, equipment
		public PacketPlayerAppearance	Appearance;
		public PacketPlayerEquipment	Equipment;
	}
	#endregion

	#region ACTIVE PACKET STRUCT

	/// <summary>
	/// Materials is an array reference, so copies of this struct share one array.
	/// </summary>
	public struct PacketCraftDetail
	{
		public int						Id;
		public int						ItemId;
		public int						Durability;
		public int						Quality;
		public int						Progress;
		public int						Amount;
		public CraftMaterials[]			Materials;
	}

	public struct PacketCraftInfo
	{
		public int						Id;
		public int						ItemId;
	}

	public struct PacketCraftSync
	{
		public int						Durability;
		public int						Progress;
		public int						SuccessRate;
		public CraftMode				Mode;
	}

	public struct PacketLootItem
	{
		public int						Tick;
		public int[]					ItemSet;
		public bool[]					IsRequired;
	}

	public struct PacketPlayEffect
	{
		public int						Id;
		public string					skin;
		public string					Name;
		public float					x;
		public float					y;
	}

	/// <summary>
	/// Names the target unit by its Type and Id pair. EffectKey is a string separate from
	/// EffectName and EffectSkin.
	/// </summary>
	public struct PacketPlayEffectAttach
	{
		public Game.GameBundle.DataModel.Unit.UnitType Type;
		public int						Id;
		public int						EffectId;
		public string					EffectName;
		public string					EffectSkin;
		public string					EffectKey;
	}

	/// <summary>
	/// Each end of the move is a UnitType plus an int id. time, rotate, moveX and moveY are all
	/// ints.
	/// </summary>
	public struct PacketEffectAttachMove
	{
		// Attach 대상
		public Game.GameBundle.DataModel.Unit.UnitType TypeUnitSort;
		public int						IdSort;
		// Move 대상
		public Game.GameBundle.DataModel.Unit.UnitType TypeUnitDes;
		public int						IdDes;
		public int						EffectId;
		public string					EffectName;
		public string					EffectSkin;
		public int						time;
		public EffectType				EffectType;
		public string					EffectKey;
		public int						rotate;
		public int						moveX;
		public int						moveY;
	}

	public struct PacketEndLoadSkillTree
	{
		public JobType					JobType;
	}

	public struct PacketGroupInvite
	{
		public GroupType				GroupType;
		public int						Id;
		public string					Name;
		public JobID					Job;
		public int						Level;
	}

	/// <summary>
	/// The pre-load, stance, slot and end-load structs match by name the four staged skill-tree
	/// commands in PacketCommand. The first and last of them carry only a JobType.
	/// </summary>
	public struct PacketPreLoadSkillTree
	{
		public JobType					JobType;
	}

	/// <summary>
	/// A skill slot is keyed by JobType, Job, Stance and Slot. PacketSkillCooldown,
	/// PacketSkillDetail, PacketSlotSkillTree and PacketUpdateSkillLevel all begin with these four
	/// keys.
	/// </summary>
	public struct PacketSkillCooldown
	{
		public JobType					JobType;
		public JobID					Job;
		public int						Stance;
		public int						Slot;
		public int						Cooldown;
	}

	public struct PacketSkillDetail
	{
		public JobType					JobType;
		public JobID					Job;
		public int						Stance;
		public int						Slot;
		public int						SkillID;
		public int						Level;
		public int						MaxLevel;
		public int						UpgradePoint;
	}

	public struct PacketSlotSkillTree
	{
		public JobType					JobType;	// JOB_KIK etc ...
		public JobID					Job;		// MAGICIAN etc ...
		public int						Stance;		// 0 or 1
		public int						Slot;		// zero-base array index
		public SkillID					SkillId;
		public int						Level;
		public int						MaxLevel;

		// Require
		public int[]					SkillPoint;
		public int[]					CharacterLevel;
		public int[]					MasteryLevel;

		public SkillSlotValue<int>[]	RequireSkill;
		public SkillStanceValue<int>[]	RequireStancePoint;
	}

	public struct PacketStanceSkillTree
	{
		public JobType					JobType;	// JOB_KIK etc ...
		public JobID[]					Jobs;		// MAGICIAN etc ...
		public int[]					Stance;		// 0 or 1
	}

	public struct PacketUpdateSkillLevel
	{
		public JobType					JobType;
		public JobID					Job;
		public int						Stance;
		public int						Slot;
		public int						Level;
	}

    /// <summary>
    /// Cast start for a unit named by Type and Id. It carries the same shape fields as
    /// PacketAoeEffectSpawn, plus CastTime, StarTime and CastID.
    /// </summary>
    public struct PacketUnitCastBegin 
    {
		public Game.GameBundle.DataModel.Unit.UnitType Type;
		public int Id;
		public string SkillName;
		public int CastTime;
		public int StarTime;
		public float AoeAngle;
		public SkillAoeType AoeType;
		public float AoeRange;    // 시전자로부터 스킬 거리
		public float AoeScope;    // 사각형 : 총 range 끝에서의 범위 => 0 = 폭 0 / ex) 2 => 2배 넓어짐
								  // 원형	  : 360 / ex) 100 = 원
								  // 삼각형 : 예약
								  // 사각형
		public float AoeInsideWidth;  // 시작 범위
		public float AoeOutsideWidth; // 끝 범위
		public int CastID;
	}

	/// <summary>
	/// AnimateId is a plain int, so values from either PlayerAnimationID or MonsterAnimationID fit
	/// after a cast to int.
	/// </summary>
	public struct PacketUnitAnimation
	{
		public Game.GameBundle.DataModel.Unit.UnitType Type;			//unit
		public int						Id;
		public int						AnimateId;		//animation
		public int						Value;			//sprite
		public float					AnimationSpeed;	// 이동 속도 Speed?
		public bool						IsCombo;
	}

	#endregion
}
