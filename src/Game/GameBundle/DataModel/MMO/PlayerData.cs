namespace Game.GameBundle.DataModel.MMO
{
	/// <summary>
	/// These ids are numbered in declaration order from ACCOUNT_ID = 0. Inserting or moving a
	/// member shifts every later value, so anything keyed by these numbers would then read the
	/// wrong stat.
	/// </summary>
	public enum StatusID
	{
		ACCOUNT_ID = 0,		// 계정 ID
		CHAR_ID,			// 캐릭터 ID
		NAME,				// 이름
		JOB,				// 직업군
		JOB_POINT,			// 직업 Point
		LEVEL,				// 레벨

		MAX_HP,				// 최대 HP
		HP,					// HP
		MAX_MP,				// 최대 MP
		MP,					// MP
		MAX_EXP,			// 최대 EXP
		EXP,				// 현재 EXP
		GOLD,				// GOLD
		CRYSTAL,			// 크리스탈

		STR,				// 힘
		INT,				// 인식
		AGI,				// 민첩
		DEX,				// 정교
		VIT,				// 체력
		WIS,				// 연산

		MAX_ATK,			// 최대 물리 공격력
		MIN_ATK,			// 최소 물리 공격력
		MAX_MATK,			// 최대 매직 공격력
		MIN_MATK,			// 최소 매직 공격력
		DEF,				// 방어력
		MDEF,				// 매직 방어력
		HIT_RATE,			// 물리 명중률
		DODGE_RATE,			// 회피율
		SKILL_SPEED,		// 물리 스킬 속도
		CRITICAL_RATE,		// 물리 치명타 확률
		CRITICAL_RESISTANCE,// 물리 받는 치명타 경감률
		MOVE_SPEED,			// 이동 속도

		RECOVERY_HP,		// 초당 HP 회복량
		RECOVERY_MP,		// 초당 MP 회복량
		HEALTH_RESTORATION,	// HP 회복 효과
		MANA_RESTORATION,	// MP 회복 효과

		BLOCK_RATE,			// 물리 방패 블락률
		BLOCK_DAMAGE,		// 방패 블락 경감 효과
		PARRY_RATE,			// 물리 반사 확률
		PARRY_DAMAGE,		// 물리 반사 효과

		SMASH_RESISTANCE,		// 분쇄형 피해 경감
		SLASH_RESISTANCE,		// 베기형 피해 경감
		STAB_RESISTANCE,		// 관통형 피해 경감
		ELEMENT_RESISTANCE,		// 속성 피해 경감
		NATURAL_RESISTANCE,		// 자연 속성 피해 경감

		SPELL_SPEED,		// 마법 스킬 속도
		CRITICAL_DAMAGE,	// 마법 치명타 효과
		WILL_ENDURANCE,		// 스킬 경직 감소
		ITEM_COOLDOWN,		// 아이템 사용 후 대기 시간
		ALLAYING,			// 보조 스킬 효과
		COOLDOWN_SPD,		// 스킬 재사용 시간 단축

		POTENCY_STR,		// 힘 증가량
		POTENCY_INT,		// 인식 증가량
		POTENCY_AGI,		// 민첩 증가량
		POTENCY_DEX,		// 정교 증가량
		POTENCY_VIT,		// 체력 증가량
		POTENCY_WIS,		// 연산 증가량

		BLOCK_MDEF,			// 마법 방어 방패 블락 효과
		CRITICAL_MATK,

		SKILL_MASTERY_LEVEL,// 스킬 숙련도

		/// <summary>
		/// The six skill-level ids stay contiguous after SKILL_MASTERY_LEVEL, so code can step
		/// through them with one base id and an offset of 0 to 5.
		/// </summary>
		SKILL_A1_LEVEL,
		SKILL_A2_LEVEL,
		SKILL_A3_LEVEL,
		SKILL_B1_LEVEL,
		SKILL_B2_LEVEL,
		SKILL_B3_LEVEL,
	}

	/// <summary>
	/// NONE is 0 so a default WeaponType means no weapon. MAX is one past the last real kind (15)
	/// and can size per-weapon arrays.
	/// </summary>
	public enum WeaponType
	{
		NONE,

		BLADE,				// 도
		SWORD,				// 검
		SPEAR,				// 창
		KNIFE,				// 단검
		KNUCKLE,			// 너클
		AXE,				// 도끼
		HAMMER,				// 둔기
		STAFF,				// 지팡이
		RAPIER,				// 레이피어
		CHAKRA,				// 차크라

		BOW,				// 활
		GUN,				// 총
		SCYTHE,				// 낫
		ROD,				// 로드
		PICKAXE,			// 곡괭이

		MAX,
	}

	// 스킬 타입
	public enum SkillType
	{
		/// <summary>
		/// NONE is 0, so a default or unset SkillType is treated as the unused type.
		/// </summary>
		NONE,		// 사용하지 않는 스킬 타입
		PASSIVE,	// 지속형 스킬
		ACTIVE,		// 사용형 스킬
		LIMIT_BREAK,// 한계돌파형 스킬
	}
}
