using BaseUI;
using Service;
using UnityEngine.UI;

namespace Game.GameBundle.UI.ChatBox
{
	/// <summary>
	/// One emotion button in the chat panel's list. A click dispatches EVENT_SELECT with the
	/// emotion id.
	/// </summary>
	public class EmotionSlot : BaseUI.BaseUI
	{
		public const int EVENT_SELECT = 10;

		[UIPath("")]
		private Button mButton;

		[UIPath("Icon")]
		private Image mIcon;

		private int mEmoId;

		public EmotionSlot(int emoId)
		{
			mEmoId = emoId;

			// The icon arrives from its asset bundle after the slot is shown.
			EmotionResource.Instance.GetEmotionAssetAsync(emoId, delegate (EmotionData data)
			{
				mIcon.sprite = data.Icon;
			});

			mButton.onClick.AddListener(delegate ()
			{
				Dispatch(EVENT_SELECT, mEmoId);
			});
		}
	}
}
