/*
 * Sets up a scene with a background panel and a patcher panel, and shows only the background when
 * run.
 */
using UnityEngine;
using BaseGame;
using BaseUI;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Controller;
using Game.GameBundle.Map;
using Game.GameBundle.UI;
using Game.GameBundle.UI.Patcher;

namespace Game.GameBundle.Scene
{
    public class PatcherScene : BaseScene
    {
        public PatcherScene (IGameManager gm): base (gm) 
        {

        }

        public override void Panel ()
        {
            AddPanel<BackgroundPanel> ();
            AddPanel<PatcherPanel> ();
        }
        
        public override void Run ()
        {
           // The patcher panel is added in Panel but is not shown here.
           GetPanel<BackgroundPanel> ().Show ();
        }

       
    }
}
