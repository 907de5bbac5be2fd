/*
 * Fades an Image for cut scenes. ShowFade animates alpha from a start value chosen by mode toward
 * a target, and ShowFadeColor tweens the colour. Each one schedules a timer for the same duration,
 * and the timer dispatches a completion event. Both methods move the panel to the last sibling so
 * it draws over the others.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BaseGame;                                  
using Game.GameBundle;
using Game.GameBundle.DataModel.MMO;
using Service;

namespace Game.GameBundle.UI.CutScene
{
	public class ScreenFadePanel : BaseUI.BaseUIPanel
	{
		public const int EVENT_FADE_COMPLETE = 2;
		public const int EVENT_FADE_COLOR_COMPLETE = 3;

		private Image mFadeImage;

		public override void Create()
		{
			mFadeImage = mObject.GetComponent<Image>();
		}


		/// <summary>
		/// The data array holds from, time, color and mode, and from and time must be boxed floats.
		/// For example, (0f, 1f, c, "fade_out") starts opaque, fades out over one second and then
		/// hides.
		/// </summary>
		public void ShowFade (params object[] data) {
			float from = (float) data[0];
			float time = (float) data[1];
			uint color = (uint)data[2];
			string fade = (string)data[3];
			if (!IsShow())
			{
				Show();
			}
			mFadeImage.color = UIResource.Instance.GetColor(color); 
			if(fade == "fade_out" || fade == "fade_in_refect") {
				mFadeImage.canvasRenderer.SetAlpha(1.0f);
			}else {
				mFadeImage.canvasRenderer.SetAlpha(0.0f);
			}
			mFadeImage.CrossFadeAlpha(from, time, false);
			AddTimer(time, new TimerCallback(onFadeComeplete), from);
			
			mObject.transform.SetAsLastSibling();
		}

		private void onFadeComeplete(Timer timer, params object[] arguments)
		{
			float from = (float)Convert.ToDouble(arguments[0]);
			if(from == 0) {
				Hide();
			}
			Dispatch(EVENT_FADE_COMPLETE, timer);
		}

		public void ShowFadeColor(uint color, float time)
		{
			Show();
			mFadeImage.CrossFadeColor(UIResource.Instance.GetColor(color), time, false, false);
			AddTimer(time, new TimerCallback(onFadeColorComeplete));
			mObject.transform.SetAsLastSibling();
		}

		private void onFadeColorComeplete(Timer timer, params object[] arguments)
		{
			Dispatch(EVENT_FADE_COLOR_COMPLETE, timer);
		}
	}
}
