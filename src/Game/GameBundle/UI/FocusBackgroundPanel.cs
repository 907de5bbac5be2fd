/*
 * On Destroy, unloads the sprite of the Image on its object through Resources.UnloadAsset; it has
 * no other behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;



using Service;
using Components;
using Game.GameBundle.DataModel.Unit;
using BaseGame;
using BaseUI;

using Facebook.Unity;
using Libraries;

using Game.GameBundle.DataModel.Player;
using Game.GameBundle.Scene;


namespace Game.GameBundle.UI {
	public class FocusBackgroundPanel : BaseUIPanel {

		public override void Destroy() {
			Resources.UnloadAsset(this.mObject.GetComponent<Image>().sprite);
		}
	}
}
