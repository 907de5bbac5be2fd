/*
 * Game-level event manager that only forwards the game manager to BaseEventManager.
 */
using BaseGame;


namespace Game
{
	public class EventManager : BaseEventManager
	{
		public EventManager(BaseGame.IGameManager gm) : base(gm) { }

	}
}
