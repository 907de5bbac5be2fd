using Game.GameBundle.Map;
using Game.GameBundle.Scene;
using Game.GameBundle.UI;
using UnityEngine;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel.Unit;
using Libraries.Expands;

namespace Libraries.Expands
{
	/// <summary>
	/// 	texture 운동 형태: 전방, 후방, 원형 중앙집중, 원형 외부집중 등
	/// </summary>
	public enum AreaFXTextureMoveType : byte
	{
		/// <summary>
		/// Byte-backed with explicit values. Each shape comes as an OUT/IN pair, with OUT even and
		/// IN odd. For example, FULL_CIRCLE_OUT is 4 and FULL_CIRCLE_IN is 5.
		/// </summary>
		SQUARE_OUT =			0,
		SQUARE_IN =				1,
		CRESCENT_CIRCLE_OUT =	2,
		CRESCENT_CIRCLE_IN =	3,
		FULL_CIRCLE_OUT =		4,
		FULL_CIRCLE_IN =		5,
	}
}
