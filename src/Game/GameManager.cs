/*
 * Wires the game together: it registers the event manager and three bundles, then starts play by
 * running only the game bundle.
 */
using BaseGame;
using Game.CasualBundle;
using Game.GameBundle;
using Game.OtherBundle;

namespace Game
{
	public class GameManager : BaseGameManager
	{
		protected override void RegisterEventManager ()
		{
			AddEventManager <EventManager>();
		}

		protected override void RegisterBundles ()
		{
			AddBundle<GameBundle.GameBundle> ();
			AddBundle<CasualBundle.CasualBundle> ();
			AddBundle<OtherBundle.OtherBundle> ();
		}
		
		protected override void Run ()
		{
			GameBundle.GameBundle gameBundle = GetBundle<GameBundle.GameBundle> ();
			gameBundle.Run ();
		}
	}
}
