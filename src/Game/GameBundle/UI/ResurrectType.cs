using Game.GameBundle.Scene;

namespace Game.GameBundle.UI
{
	/// <summary>
	/// 	부활 타입
	/// 	=> 체크포인트(회오리), 강제부활(크리스탈)
	/// </summary>
	public enum ResurrectType
	{
		/// <summary>
		/// CHECKPOINT is 0 and is the default resurrect choice.
		/// </summary>
		CHECKPOINT,
		FORCE_REVIVE,
		WORLDCHECKPOINT,
	}
}
