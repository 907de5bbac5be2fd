using UnityEngine;                                       
using UnityEngine.UI;   
using BaseGame;                                       
using Game.GameBundle;
using Service;
namespace Game.GameBundle.UI.CutScene
{
	public class ScreenAnnouncePanel : BaseUI.BaseUIPanel
	{
		public const int EVENT_SHOW_TEXT_COMPLETE = 2;

		private const string TEXT_LOAD = "fonts/tahomabd";

		
		[BaseUI.UIPath("Text")] private Text mText;
		[BaseUI.UIPath("TextMore")] private GameObject mTextMore;

		public override void Create()
		{
		}

		/// <summary>
		/// Expects six arguments: message, font size, anchored position, fade-in time, colour id
		/// and a flag. When the flag is true the text stays at alpha 0 and no timers are started,
		/// so nothing gets dispatched.
		/// </summary>
		public void ShowAnnounce(params object[] data) {
			string message = (string)data[0];
			int fontSize = (int)data[1];
			Vector2 position = (Vector2)data[2];
			float time = (float)data[3];
			uint color = (uint)data[4];
			bool isGif = (bool)data[5];
			if (mText == null) {
				Debug.Log("ice");
			}
			if(!IsShow()) {
				Show();
			}
			// Sets the alpha to 0 at once, so each message fades in from invisible even if the
			// last one is still showing.
			mText.CrossFadeAlpha(0,0,false);

			mText.font = Resources.Load<Font>(TEXT_LOAD);
			mText.text = message;
			mText.alignment = TextAnchor.MiddleCenter;
			mText.fontSize = fontSize;
			mText.color = UIResource.Instance.GetColor(color);

			mText.rectTransform.anchoredPosition = position;
			if(isGif) {
			}else {
				mText.CrossFadeAlpha(1.0f, time, false);
				AddTimer(time, true, onFadeComeplete);

				mObject.transform.SetAsLastSibling();
			}
		}

		
		/// <summary>
		/// Fades out over a fixed 3 s, then hides and dispatches after another 3 s. A whole
		/// announcement therefore lasts time + 3 s.
		/// </summary>
		private void onFadeComeplete(Timer timer, params object[] arguments)  {
			mText.CrossFadeAlpha(0.0f, 3.0f, false);
			timer.Destory();
			AddTimer(3,true, destroy);
		}

		private void destroy(Timer timer, params object[] arguments) {
			Debug.Log("zzzzzzz");
			timer.Destory();
			Hide();
			Dispatch(EVENT_SHOW_TEXT_COMPLETE,timer);
			
		}
	}
}
