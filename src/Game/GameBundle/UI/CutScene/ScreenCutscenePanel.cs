using UnityEngine;
using UnityEngine.UI;
using BaseGame;                                    
using Game.GameBundle;
using Service;

namespace Game.GameBundle.UI.CutScene
{
	public class ScreenCutscenePanel : BaseUI.BaseUIPanel
	{
		public const int EVENT_SKIP = 2;
		
		[BaseUI.UIPath("Button")] private Button mButton;

		/// <summary>
		/// The skip confirmation dispatches EVENT_SKIP only when the player answers yes.
		/// </summary>
		public override void Init(object[] arguments)
		{
			mObject.SetActive(true);
			mButton.onClick.AddListener(delegate () {
				AlertPanel.AlertShow((int) AlertType.YESNO, "ยืนยันรายการ", "คุณต้องการข้ามคัตซีนใช่หรือไม่", delegate (int pevt, object[] pargs) {
					AlertPanel.AlertHide();
					if (!(bool)pargs[1]){ 
						return; 
					}
					Dispatch(EVENT_SKIP);
				},true,3,false);
			});
		}
		public void ShowSkip()
		{
			Show();
		}
	}
}
