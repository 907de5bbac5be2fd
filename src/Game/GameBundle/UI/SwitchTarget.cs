/*
 * Button panel that dispatches EVENT_SWITCH_TARGET on each click. OnChatOutSide shows or hides its
 * image, which is bound with an empty UIPath like the button.
 */
namespace Game.GameBundle.UI
{
	using BaseUI;
	using UnityEngine.UI;
	using BaseGame;

	class SwitchTarget : BaseUIPanel
	{
		[UIPath ("")]
		private Button mButton;

		[UIPath ("")]
		private Image mImage;

		public const int EVENT_SWITCH_TARGET = 10;

		public override void Init (params object[] arguments)
		{
			mButton.onClick.AddListener (() => {
				Dispatch (EVENT_SWITCH_TARGET);
			});
		}

		public void OnChatOutSide (bool mEnable)
		{
			mImage.enabled = mEnable;
		}

	}
}
