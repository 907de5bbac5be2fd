using System;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel;

namespace Game.GameBundle.UI
{
	/// <summary>
	/// 	출력 되는 미니메뉴 종류 Enum
	/// 	-> 미니맵, 미니채팅...
	/// </summary>
	public enum MiniMenuType
	{
		/// <summary>
		/// None is 0, so a default value shows no mini menu.
		/// </summary>
		None,
		MiniChatbox,
		MiniMap,
		MiniQuest,
	}
}
