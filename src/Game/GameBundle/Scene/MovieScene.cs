/*
 * Sets up a scene with one MoviePanel and, when run, starts that panel's delayed loading display.
 * On teardown it also hides the shared alert dialog if it is showing.
 */
using UnityEngine;
using BaseGame;
using BaseUI;
using Components;
using Game.GameBundle.UI;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Controller;
using Game.GameBundle.Map;
using Game.GameBundle.Scene;

namespace Game.GameBundle.Scene
{
    public class MovieScene : BaseScene
    {
		private Game.GameBundle.Controller.ServerController cServer;
		private int character;

        public MovieScene (IGameManager gm) : base (gm)
        {
        }

        public override void Panel ()
        {
            AddPanel<MoviePanel> ();
        }

        public override void Run ()
        {
            GetPanel<MoviePanel> ().ShowLoadingDeley ();
        }

         public override void Destroy ()
        {
            base.Destroy ();
            // The alert is a static singleton that the scene does not own, so the scene hides it
            // explicitly.
            AlertPanel.AlertHide ();
        }
    }
}
