using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Chat;
using Game.GameBundle.DataModel.NPC;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Unit;

namespace Game.GameBundle.Network
{
	/// <summary>
	/// 	클라이언트에서 서버로 전송할 패킷 내역
	/// 
	/// </summary>
	internal enum PacketCommand
	{
		// 채널 정보
		ON_CHANNEL = 1,					// 채널 참여

		// 계정 정보
		ACTIVE_PLAYER,					// 액티브 플레이어 출력

		// 이동 정보
		WARP,							// Warp In/Out

		// player
		SPAWN_PLAYER,					// 스폰(without target)
		/// <summary>
		/// Follows SPAWN_PLAYER and marks the end of the prioritized spawn batch.
		/// </summary>
		SPAWN_PLAYER_END,				// 스폰 우선순위 처리 완료

		// 캐릭 정보
		PLAYER_STATUS_INT,				// 캐릭터 정보 - int
		PLAYER_STATUS_STRING,			// 캐릭터 정보 - string
		PLAYER_UPDATE_VIEW,				// 캐릭터 겉모습 업데이트
		PLAYER_UPDATE_VIEW_APPLY,		// 캐릭터 겉모습 업데이트 완료

		// 플레이어 장비
		EQUIP,							// 장비 착용
		UNEQUIP,						// 장비 해제
		EQUIPMENT,						// 장비 딜리버리
		EQUIPMENT_DETAIL,				// 장비 내역

		// 인벤토리
		INVENTORY_ADD_ITEM,				// 아이템 추가
		INVENTORY_DELETE_ITEM,			// 아이템 삭제
		INVENTORY_UPDATE_ITEM,			// 아이템 Amount 갱신
		INVENTORY_UPDATE_SIZE,			// 인벤토리 사이즈
		INVENTORY_DETAIL,				// 상세 정보

		// OBJECT 스폰
		SPAWN_UNIT,						// 유닛 스폰(with target: name, hp)
		UNSPAWN_UNIT,					// 유닛 제거
		UNSPAWN_UNIT_STRING_ID,

		// 이동
		SYNC_WAYPOINT,					// The server sets the next point the player will go to
		UPDATE_TILE,					// The server merely updates the tile the player is standing on every cur_tile_ changes

		// NPC
		NPC_IMAGE,						// NPC Image Change
		NPC_MESSAGE,					// NPC NPCMessage
		NPC_MENU,						// NPC NPCMenu
		NPC_BUTTON_NEXT,				// NPC NextButton
		NPC_BUTTON_CLOSE,				// NPC CloseButton
		NPC_BUTTON_EXIT,				// NPC ExitButton
		NPC_UI_EXIT,

		// NPC - Quest
		NPC_QUEST,						// NPC Quest

		// CHAT
		CHAT_MESSAGE,					// 채팅 메시지
		CHAT_ALERT,						// 얼럿 메시지
		CHAT_ALERT_ITEM,				// 얼럿 아이템

		// GROUP
		GROUP_MEMBER,					// 구성원
		GROUP_MEMBER_COUNT,				// 구성원 숫자
		GROUP_INVITE,					// 초대
		GROUP_ACCEPT,					// 초대 수락
		GROUP_DELETE,
		GROUP_OFFLINE,

		// STATUS WINDOW
		STATUS_DETAIL,					// 스텟 정보

		// SKILL TREE
		PRE_LOAD_SKILL_TREE,			// 1차
		/// <summary>
		/// The skill tree loads in this sequence: PRE_LOAD, STANCE, SLOT (repeated), END_LOAD.
		/// </summary>
		STANCE_SKILL_TREE,				// 2차
		SLOT_SKILL_TREE,				// 3차 ~
		END_LOAD_SKILL_TREE,			// 4차 - 끝
		UPDATE_SKILL_LEVEL,				// 1 레벨 업
		SKILL_DETAIL,					// 상세 내역

		// 아이템 사용
		USE_ITEM,						// 사용하기
		ITEM_COOLDOWN,					// 사용 대기 시간

		// 플레이어의 직업 정보
		JOB_INFO,						// 클라이언트의 플레이어의 직업정보

		// 유닛 애니메이션 변경
		UNIT_ANIMATION,					// 이동 할 때(idle, walk) 또는 특정 action(attack, damage...)

		// ACTIVE ....
		UNIT_ACTIVE,

		// 파티
		PARTY_UPDATE_LEADER,			// leader 가 바뀔 때.

		#region QUEST
		/// <summary>
		/// Every command number comes from its position after ON_CHANNEL = 1. For example,
		/// ACTIVE_PLAYER = 2, WARP = 3, SPAWN_PLAYER = 4. Adding or removing a member shifts every
		/// later code, so append new commands at the end only.
		/// </summary>
		QUEST_ADD,						// 퀘스트 추가
		QUEST_DELETE,					// 퀘스트 제거
		QUEST_FOLLOW,					// 퀘스트 설정
		QUEST_UPDATE,					// 퀘스트 State Update
		QUEST_BEHAVIOR_UPDATE_FLAG,		// 퀘스트 Behavior Update - flags
		QUEST_BEHAVIOR_UPDATE_DESCRIPTION, // 퀘스트 Behavior Update - description
		QUEST_BEHAVIOR_UPDATE_VALUE,	// 퀘스트 Behavior Update - value
		QUEST_BEHAVIOR_UPDATE_ARRAY_VALUE, // 퀘스트 Behavior Update - 배열 value
		/// <summary>
		/// The reward option UI is shown only after the server answers this command.
		/// </summary>
		QUEST_COMPLETE,					// 퀘스트 완료 메시지 -> 서버에서 응답하면 보상 옵션 UI 출력
		#endregion

		// 퀘스트 일람
		QUESTBAR_OPEN,					// HotBar - Quest 열기
		QUESTBAR_INFO_PRE_LOAD,			// 퀘스트 정보 - 준비
		QUESTBAR_INFO_END_LOAD,			// 퀘스트 정보 - 중지
		QUESTBAR_NPC_OPEN,				// NPC 퀘스트 - 리스트 열기
		QUESTBAR_ADD,					// 퀘스트 일람 - 정보 추가
		QUESTBAR_COMPLETE,				// 퀘스트 전체 완료 메시지

		// SHOP
		SHOP_PRE_LOAD,
		SHOP_ITEM_LOAD,
		SHOP_END_LOAD,
		/// <summary>
		/// Buying and selling change state only when the server's reply arrives, not when the
		/// request is sent.
		/// </summary>
		SHOP_BUY,						// 클라 -> 아이템 구매 요청하는 메시지 보냄, 서버에서 응답 옴 -> 구매처리
		SHOP_SELL,						// 클라 -> 아이템 판매 요청하는 메시지 보냄, 서버에서 응답 옴 -> 판매처리
		SHOP_SELL_OPEN,					// 클라 -> 판매창을 열곘다!!
		SHOP_DETAIL,					// 상점 아이템 정보 요청
		SHOP_CLOSE,						// 상점 닫인다....

		// ACTIVE .... 2탄?
		ATTACK_COMBO,					// 콤보 어택
		UNIT_STATUS_INT,
		UNIT_STATUS_STRING,
		UNIT_DAMAGE,					// 캐릭터 HP 변경 - 피해 연출 처리

		// 상호작용 - 몬스터, 유닛
		UNIT_INTERACTIVE,				// 마우스 우클릭 시 서버에 메시지 전달

		SYNC_WAYPOINT_CANCEL,

		PARTY_INFO,
		PARTY_STATUS_INT,
		PARTY_STATUS_STRING,

		UNIT_CAST_BEGIN,				// 유닛 캐스팅 시작
		UNIT_CAST_END,					// 유닛 캐스팅 종료

		// 위치 회전
		UNIT_DIRECTION,

		EFFECT,

		EFFECT_ATTACH,

		EFFECT_ATTACH_MOVE,


		// 무기 정보 갱신
		WEAPON_TYPE,					// weapon type of player


		// 무기 사용
		WEAPON_INFO,


		// 스킬 사용
		USE_SKILL,


		// 스킬 사용 딜레이
		SKILL_COOLDOWN,


		// 스킬 효과 - 버프 부여
		BUFF_ADD,						// 적용
		BUFF_REMOVE,					// 해제
		BUFF_TARGET,					// enemy, team, none


		// 땅 - 물건심기 사용 용도
		LAND_TYPE,						// 농장, 주거단지

		LAND_ACTION,					// 거래, 마을장터, 낚시

		LAND_OBJECT_SAVE,				// 건물, 가구, 식물, 동물, 태아 와 같은 데이터 Save
		LAND_OBJECT_REMOVE,				// 건물, 가구, 식물, 동물, 태아 와 같은 데이터 Remove
		LAND_OBJECT_UPDATE,				// 건물, 가구, 식물, 동물, 태아 와 같은 데이터 업데이트
		LAND_OBJECT_INFO,				// 건물, 가구, 식물, 동물, 태아 와 같은 데이터 정보

		PLAYER_RESURRECT_SELECTION,		// 부활 체크 포인트 , 강제(Force)


		// 낮:밤:저녁:새벽
		MAP_ENVIRONMENT,

		// 기후 날림, 눈보라, 가을 날림, 반디
		MAP_CLIMATE_START,
		MAP_CLIMATE_STOP,


		CONTROL_STATE,


		SET_SKIN,


		DASH_COOLDOWN,	// 대쉬 쿨다운 정보


		ANNOUNCEMENT,	// 전광판 공지 (왼쪽위)

		ANNOUNCEMENT_SWITCH_JOB,	// 다른 클라이언트 직업 변경 - (전광판 공지(상단 중앙))
		ANNOUNCEMENT_PICK_ITEM,		// 다른 클라이언트 아이템 획득 - (전광판 공지(상단 중앙))


		// LOOT: 아이템 챙기기 기능
		LOOT_ITEM,
		PICK_ITEM,


		// 튜토리얼 패킷
		SHOW_TUTORIAL,


		SKILL_COMBO,


		GLOBAL_COOLDOWN,


		RUN_EMOTION,


		FOCUS_TARGET_HIT,


		/// <summary>
		/// CHECKPOINTS delivers the full list, while ACTIVE and INFO concern a single checkpoint.
		/// </summary>
		CHECKPOINTS,  // checkpoints are sent to the client (all of them).
		CHECKPOINT_ACTIVE, // activate a single checkpoint
		CHECKPOINT_INFO, // personal information of a checkpoint
		CHECKPOINT_REQUEST, // request to activate a checkpoint


		FISHING_START, // Start fishing
		FISHING_END, // End fishing


		CRAFT_INFO,
		CRAFT_DETAIL,
		CRAFT_ACTION,
		CRAFT_SYNC,


		STALL_REQUEST,
		STALL_SKIN,
		STALL_OPEN,
		STALL_TITLE,
		STALL_INFO,
		STALL_ITEM,
		STALL_VIEWER,
		STALL_VIEWER_COUNT,
		STALL_VIEWER_LEAVE,
		STALL_LIKE,
		STALL_LIKE_COUNT,
		STALL_CHAT,
		STALL_CHAT_REQUEST,
		STALL_TRADE,
		STALL_REVENUE,
		STALL_LEAVE,
		STALL_CLOSE,
		STALL_CLOSE_WARNING,
		STALL_ITEM_DETAIL,


		TRADE_REQUEST,
		TRADE_ACCEPT,
		TRADE_END,
		TRADE_UPDATE_SLOT,
		TRADE_UPDATE_GOLD,
		TRADE_CONFIRM,
		TRADE_DEAL,
		TRADE_ITEM_DETAIL,

		// MapIcon
		MAPICON_SPAWN,

		MAPICON_SPAWN_FROM_CHECKPOINT,
		MAPWORLD_QUEST,

		MINIMAP_SPAWN,
		MINIMAP_UNSPAWN,
		MINIMAP_REMOVE_PARTY,
		MINIMAP_MONSTER_AREA,
		MINIMAP_END,

		ITEM_DETAIL,

		SLIDE_FORWARD, // player slides forward. unlike running this speeds up and then slows down

		// move by effect sprite
		SKILL_EFFECT_ACTIVE,

		// Channel Leave
		CHANNEL_LEAVE,

		// sound on effect
		SOUND_ATTACH,

		//Control Animation
		CONTROL_ANIMATION,

		// Calendar
		CALENDAR_SEND_CLIMATEDATA,
		CALENDAR_DATETIME_UPDATE,
		CALENDAR_TIME_UPDATE,

		// Leave Unit
		LEAVE_UNIT,
		DISTANCE_UNIT,

		//Shadow
		SPAWN_SHADOW_UNIT,

		//Touch 이동
		TOUCH_WALK,
	}
}
