using Game.GameBundle.Scene;
using Game.GameBundle.UI;

namespace Game.GameBundle.UI.CharacterList
{
	/// <summary>
	/// 	player list 화면 에서 캐릭터 선택(잠금)이나 생성시 사용하는 모드
	/// </summary>
	public enum CharacterChoiceState
	{
		/// <summary>
		/// UNLOCK is 0 and is the default mode.
		/// </summary>
		UNLOCK,
		CREATE,
		INFO,
	}
}
