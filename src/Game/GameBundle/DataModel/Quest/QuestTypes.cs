using System;

namespace Game.GameBundle.DataModel.Quest
{
	/// <summary>
	/// 	퀘스트 상태
	/// 
	/// </summary>
	public enum QuestState
	{
		/// <summary>
		/// Values are explicit, so they stay fixed if members are reordered. NONE = 0 is the
		/// default for a quest with no state.
		/// </summary>
		NONE			= 0,		// 존재하지 않은 퀘스트 상태

		UNFINISHED		= 1,		// 퀘스트 수령 출력
		AVAILABLE		= 2,		// 퀘스트 진행중 출력
		SUCCEED			= 3,		// 퀘스트 완료 출력
	}

	/// <summary>
	/// 퀘스트 행동 타입
	/// </summary>
	public enum QuestBehaviorType
	{
		/// <summary>
		/// Numbered from 0 in order. Add new behaviours at the end to keep existing numbers.
		/// </summary>
		NPC = 0,
		NPCMULTIPLE,
		ITEM,
		ITEMMULTIPLE,			// 모델란에선 아이템 수량 미표시
		MONSTER,
		MONSTERMULTIPLE,
	}
	
	/// <summary>
	/// 퀘스트 타입 - 윌드, 시나리오, 데일리, 사이드, 이벤트
	/// 
	/// </summary>
	public enum QuestType
	{
		/// <summary>
		/// Values are explicit, so adding a type must not reuse 0..4.
		/// </summary>
		WORLD			= 0,		// 월드	
		SCENARIO		= 1,		// 시나리오
		DAILY			= 2,		// 데일리
		SIDE			= 3,		// 사이드
		EVENT			= 4,		// 이벤트
	}

	/// <summary>
	/// 	퀘스트 보상 타입
	/// 
	/// </summary>
	[Flags]
	public enum QuestRewardType
	{
		GOLD	 = -1,
		CRYSTAL  = -2,
		EXP		 = -3,		// EXP
	}
}
