using Game.GameBundle.Controller;

namespace Game.GameBundle
{
	public class GameBundle : BaseGame.BaseBundle
	{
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
			var game = GetController <GameController>();
			game.Run();
		}
	}
}
