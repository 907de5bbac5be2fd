using System;
using Game.GameBundle.DataModel.NPC;

namespace Game.OtherBundle.UI.Npc
{
	/// <summary>
	/// 	NPC 의 대화상태 Enum
	/// </summary>
	internal enum LastStage
	{
		/// <summary>
		/// Null is 0, meaning no dialogue stage yet.
		/// </summary>
		Null,
		NPCMessage,
		NPCMenu,
		NPCNextButton,
		NPCCloseButton,
	}
}
