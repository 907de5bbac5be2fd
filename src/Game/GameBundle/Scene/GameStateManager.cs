using System;
using Game.GameBundle.DataModel;
using Game.GameBundle.UI;
using UnityEngine;

namespace Game.GameBundle.Scene
{
	/// <summary>
	/// 	게임 State
	/// 	=> Any State
	/// 	=> Move to other State				-> 맵 이동(워프) 또는 새로운 케릭터(로비화면에서 선택된) 로딩시 발생 => 권한 획득 이전
	/// 
	/// 	
	/// 
	/// 	Move to State between 2 state		-> 권한 획득 이후에 발생(리스트 화면)
	/// </summary>
	public enum GameState
	{
		/// <summary>
		/// NONE is 0 and is the default state.
		/// </summary>
		NONE,		// default
		CREATE,		// Create Character
		LOAD_MAP,	// 맵 이동 처리, 접속 초기화
		DEATH,		// death
	}

	/// <summary>
	/// 	플레이어 조작 가능 상태
	/// </summary>
	[Flags]
	public enum ControlState : uint
	{
		/// <summary>
		/// Flags combine. For example, MOVE | ATTACK = 0x0003 allows moving and attacking only, and
		/// NONE blocks all input.
		/// </summary>
		NONE		= 0x0000,
		MOVE		= 0x0001,
		ATTACK		= 0x0002,
		SKILL		= 0x0004,
		ITEM		= 0x0008,

		ALL			= 0xFFFF,
	}

	public struct BuffFlag
	{
		public bool Relax;
	}
}
