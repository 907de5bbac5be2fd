/*
 * Sets the panel's Image sprite from Resources when the panel is initialised, and unloads that
 * sprite asset when the panel is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using BaseGame;
using BaseUI;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Controller;
using Game.GameBundle.Scene;

namespace Game.GameBundle.UI {
    public class BackgroundPanel : BaseUIPanel {
        public BackgroundPanel () {
        }

        public override void Init (object[] arguments)
        {
            mObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("bundles/game_bundle/interface/bg");    
        }

        public override void Destroy ()
        {
            // This releases the sprite loaded in Init, so Init must have run first.
            Resources.UnloadAsset (mObject.GetComponent<Image> ().sprite);
        }
    }
}
