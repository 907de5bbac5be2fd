using UnityEngine;
using UnityEngine.UI;

using Common.utility;
using Common.Service;

using Game.Data;
using Game.Data.Character;

using Service;
using Components;
using Google.Protobuf;
using Game.Util;
using Game.DataModel;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.DataModel.Skill.Client;
using BaseGame;
using BaseUI;

using Http;
using SimpleJson;
using Facebook.Unity;
using Libraries;

using Game.GameBundle.DataModel.Player;
using Game.GameBundle.Scene;
using Game.Coc;
using Game.GameBundle.ViewController.Tutorial;


namespace Game.GameBundle.UI {
	public class FocusBackgroundPanel : BaseUIPanel {

		/// <summary>
		/// Unloads the background sprite when the panel is torn down; this override does not call
		/// base.Destroy.
		/// </summary>
		public override void Destroy() {
			Resources.UnloadAsset(this.mObject.GetComponent<Image>().sprite);
		}
	}
}
