using Game.GameBundle.Controller;

namespace Game.GameBundle
{
	public class GameBundle : BaseGame.BaseBundle
	{
		/// <summary>
		/// Patcher events as the panels listen for them; the numbers are those of GameEvents
		/// (LOAD_PATCHER_*) and of the SystemEvent values LoadController dispatches.
		/// </summary>
		public enum Event
		{
			PATCHER_START = 12,
			PATCHER_COMPLETE = 13,
			PATCHER_UPDATE = 14,
			PATCHER_FAILURE = 15,
			PATCHER_LOAD = 16,
			PATCHER_PRELOAD = 17
		}

		public GameBundle(BaseGame.IGameManager gm) : base (gm)
		{
		}

		/// <summary>
		/// Controllers are added in this order; GameController comes last and is the one Run
		/// starts.
		/// </summary>
		protected override void RegisterControllers()
		{
			AddController <LoadController>();

			AddController <ServerController>();
			AddController <MapController>();
			AddController <SceneController>();

			AddController <PacketController>();

			AddController <GameController>();
		}

		public void Run()
		{
			GetController <GameController>().Run();
		}
	}
}
