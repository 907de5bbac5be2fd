/*
 * Sets up the login screen. Panel registers six panels with null arguments. Run shows only the
 * background, logo and login panels, then starts the music. Ready hides the loading overlay and
 * plays the login panel's move-in.
 */
using BaseGame;
using BaseUI;
using Service;
using Game.GameBundle.UI;
using UnityEngine;

namespace Game.GameBundle.Scene {
	public class LoginScene : BaseScene {
		
		public LoginScene (IGameManager gm) : base (gm)
		{
		}

		#region implemented abstract members of BaseScene
		public override void Panel ()
		{
			AddPanel<BackgroundPanel> (null);
			AddPanel<LogoPanel> (null);
			AddPanel<LoginPanel> (null);
			AddPanel<RegisterPanel> (null);
			AddPanel<ForgotPasswordPanel> (null);
			AddPanel<ResendEmailPanel> (null);
		}

		public override void Run ()
		{
			GetPanel<BackgroundPanel> ().Show ();
			GetPanel<LogoPanel> ().Show ();
			GetPanel<LoginPanel> ().Show ();

			// Loads the sound configuration before the "theme" background track is requested.
			SoundResource.Instance.LoadConfigSound ();
			SoundResource.Instance.PlaySoundBG ("theme");
		}

		public override void Ready ()
		{
			LoadingPanel.LoadingHide (null);
			GetPanel<LoginPanel> ().OnMoveIn ();
		}

		public override void Destroy()
		{
			// Base teardown runs first, then any open alert is hidden.
			base.Destroy();
			AlertPanel.AlertHide ();
		}
		#endregion
	}
}
