using System;

namespace Game.GameBundle.DataModel.Player
{
	/// <summary>
	/// Values run from PREPARE = 0, and MAX (11) is the count. Add new ids before MAX so existing
	/// ids keep their numbers.
	/// </summary>
	public enum PlayerAnimationID
	{
		PREPARE = 0,
		MOVE,
		ACTION,
		DEATH,
		RAISE,
		SKILL,
		ATTACK,
		WEAPON,
		FISHISNG,
		PULL,
		CATCH,

		MAX,
	}

	/// <summary>
	/// NONE = -1 keeps the real slots at 0..7, so a slot value can index an array sized by MAX (8)
	/// directly.
	/// </summary>
	public enum PlayerAppearanceType
	{
		NONE = -1,

		FRONT_HAIR = 0,		// 앞머리
		BACK_HAIR,			// 뒷머리
		HEAD,				// 얼굴 윤곽
		EYEBROW,			// 눈썹
		EYES,				// 눈동자
		MOUTH,				// 입
		BEARD,				// 턱수염
		MAKEUP,				// 메이크업

		MAX,
	}

	/// <summary>
	/// NONE = -1 leaves HAIR..EYES as indexes 0..2, with MAX = 3 as the array length.
	/// </summary>
	public enum PlayerAppearanceColorType
	{
		NONE = -1,

		HAIR = 0,			// 머리 색상
		HEAD,				// 얼굴 색상?
		EYES,				// 눈 색상

		MAX,
	}

	// 장비 타입
	public enum PlayerEquipmentType
	{
		/// <summary>
		/// Slots are indexes 0..11, and MAX_SLOT (12) is the count. This order matches the field
		/// order of PacketPlayerEquipment.
		/// </summary>
		NONE = -1,

		HAT = 0,			// 모자
		HEAD_ACC,			// 머리 악세사리
		GLASSES,			// 안경
		NECKLACE,			// 목걸이
		UPPER,				// 상의
		LOWER,				// 하의
		BACKPACK,			// 백팩(등)
		HAND_LEFT,			// 보조 무기 / 방패
		HAND_RIGHT,			// 메인 무기
		GLOVE,				// 장갑
		RING,				// 반지
		SHOES,				// 신발

		MAX_SLOT,
	}


	/// <summary>
	/// 	장비 부위 마스크
	/// </summary>
	[Flags]
	public enum PlayerEquipmentTypeMask
	{
		/// <summary>
		/// Each bit is 1 shifted by the matching PlayerEquipmentType index, so PlayerEquipmentType
		/// n maps to mask 1 &lt;&lt; n. For example, RING is index 10, which gives 0x0400. Keep
		/// both enums in step.
		/// </summary>
		NONE		= 0x0000,

		HAT			= 0x0001,		// 모자
		HEAD_ACC	= 0x0002,		// 머리 악세사리
		GLASSES		= 0x0004,		// 안경
		NECKLACE	= 0x0008,		// 목걸이
		UPPER		= 0x0010,		// 상의
		LOWER		= 0x0020,		// 하의
		BACKPACK	= 0x0040,		// 백팩 (등짝)
		HAND_LEFT	= 0x0080,		// 보조 무기 / 방패
		HAND_RIGHT	= 0x0100,		// 메인 무기
		GLOVE		= 0x0200,		// 장갑
		RING		= 0x0400,		// 반지
		SHOES		= 0x0800,		// 신발
	}

	/// <summary>
	/// 	플레이어 보기 방식: 외형 또는 장비
	/// 
	/// </summary>
	public enum PlayerViewType
	{
		/// <summary>
		/// APPEARANCE is 0, so a default view is the customizing look.
		/// </summary>
		APPEARANCE,		// 외형	: Customizing
		EQUIPMENT,		// 장비	: Fashion etc inventory
	}

	/// <summary>
	/// 	장비 구성 세트 - 1pl(2pl), 코스프레 세트, 스텟값
	/// </summary>
	public enum PlayerEquipmentSet
	{
		/// <summary>
		/// MAX is the number of sets (3) and can size per-set storage.
		/// </summary>
		MAIN,
		FASHION,
		STATUS,

		MAX,
	}
}
