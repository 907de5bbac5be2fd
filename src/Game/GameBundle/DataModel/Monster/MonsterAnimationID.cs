/*
 * Monster animation indices from ATTACK at 0; MAX equals six.
 */
namespace Game.GameBundle.DataModel.Monster
{
	public enum MonsterAnimationID
	{
		ATTACK = 0,
		SKILL,
		DEATH,
		RUN,
		IDLE,
		CAST,
		
		MAX,
	}
}
