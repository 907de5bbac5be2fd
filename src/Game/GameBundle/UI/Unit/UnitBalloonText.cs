/*
 * Speech balloon shown over a unit: the message pops in, stays for five seconds and fades out. The
 * balloon then dispatches EVENT_FADE_COMPLETE and destroys itself. One constructor makes a hidden,
 * empty balloon pinned to the "all_status" bone. The other constructor tracks a UnitStatusBar and
 * starts the animation at once, the same way SetText does: it resets colours, restarts the timing,
 * plays the tail scale-in and registers OnUpdate once, guarded by mRun. OnUpdate keeps the balloon
 * at the status bar's screen position and runs the fade.
 */
using Game.GameBundle.UI.Statusbar;
using Spine.Unity;
using BaseUI;
using BaseGame;
using UnityEngine;
using UnityEngine.UI;
using Components;
using System;
using Game.GameBundle.DataModel.Unit;

namespace Game.GameBundle.UI.Unit
{
	public class UnitBalloonText : BaseUI.BaseUI
	{
		[UIPath ("")]
		private GameObject mBalloon;

		[UIPath ("BalloonText/Balloon")]
		private Image mBalloonImage;

		[UIPath ("BalloonText/Balloon/Text")]
		private Text mMessageText;

		[UIPath ("Lowwer")]
		private Image mBalloonLowwer;

		private BoneFollower mBoneFollow;

		public const int EVENT_FADE_COMPLETE = 10;

		public UnitBalloonText (BaseUnit unit) 
			: base (Core.UIBalloon) 
		{
			mBoneFollow = mObject.AddComponent<BoneFollower>();
			mBoneFollow.followBoneRotation = false;
			mBoneFollow.followZPosition = false;
			mBoneFollow.boneName = "all_status";

			mMessageText.text = string.Empty;
			Hide();
		}

		private float mUpdateTime;
		private float mDelayTime;
		private float mAlpha;
		private bool mRun;

		private float x;

		public UnitBalloonText (string message, Color color, UnitStatusBar mInfo)
			: base (Core.UIBalloon) 
		{
			SetDefault();

			Object.transform.position = Camera.main.WorldToScreenPoint(mInfo.Transform.position);

			mMessageText.text = message;
			// White text is swapped for black because the balloon is tinted white, and white text
			// would not show on it.
			mColor = color == Color.white ? Color.black : color;
			mUpdateTime = 0;
			mDelayTime = 5;
			mAlpha = 1;

			mUnitInfo = mInfo;
			BalloonLowwerScaleTo(0.3f, onScaleToComeplete);

			// mRun keeps OnUpdate from being registered twice when text is set again on a running
			// balloon.
			if(!mRun){
				AddOnUpdate(OnUpdate);
				mRun = true;
			}
		}

		public override void Destroy ()
		{
			if(mRun){
				RemoveOnUpdate(OnUpdate);
			}

			base.Destroy ();
		}

		public BoneFollower BoneFollow {get{return mBoneFollow;}}

		public void SetParent(Transform transform){
			mObject.transform.SetParent(transform);
			mObject.transform.localPosition = Vector3.zero;
		}

		private UnitStatusBar mUnitInfo;
		private Color mColor;
		
		public void SetText(string message, Color color)
		{
			SetDefault();
			if(mUnitInfo != null){
				Object.transform.position = Camera.main.WorldToScreenPoint(mUnitInfo.Transform.position);
			}

			mMessageText.text = message;
			mColor = color == Color.white ? Color.black : color;
			mUpdateTime = 0;
			mDelayTime = 5;
			mAlpha = 1;

			BalloonLowwerScaleTo(0.3f, onScaleToComeplete);
			
			if(!mRun){
				AddOnUpdate(OnUpdate);
				mRun = true;
			}
		}

		/// <summary>
		/// Ends the balloon at once and skips the fade, but only while it is shown.
		/// </summary>
		public void StopText()
		{
			if(IsShow()){
				FadeOutComplete();
			}
		}

		/// <summary>
		/// Scales the tail from zero back to its original scale over the given time. After a fixed
		/// 0.1 s it runs the callback, whatever the time argument is.
		/// </summary>
		void BalloonLowwerScaleTo (float time, TimerCallback callback)
		{
			var pos = mBalloonLowwer.rectTransform.localScale;
			mBalloonLowwer.rectTransform.localScale = new Vector3(0,0);
			iTween.ScaleTo(mBalloonLowwer.gameObject, pos, time);
			AddTimer(0.1f, callback);
		}

		void ScaleTo (float time, float delay, TimerCallback callback)
		{
			AddTimer(0.1f, (timer, args)=>{
				var pos = mBalloonImage.rectTransform.localScale;
				mBalloonImage.rectTransform.localScale = new Vector3(0,0);
				iTween.ScaleTo(mBalloonImage.gameObject, pos, time);
			}, null);
		}

		/// <summary>
		/// Runs 0.1 s into the tail animation. It makes the balloon and text opaque, pops the
		/// balloon from zero scale over 0.4 s and fades the text in over 0.5 s.
		/// </summary>
		void onScaleToComeplete (Timer timer, params object[] arguments)
		{
			mBalloonImage.color = new Color(1, 1, 1, 1);
			mMessageText.color = new Color(mColor.r, mColor.g, mColor.b, 1);

			var pos = mBalloonImage.rectTransform.localScale;
			mBalloonImage.rectTransform.localScale = new Vector3(0,0);
			iTween.ScaleTo(mBalloonImage.gameObject, pos, 0.4f);

			mMessageText.gameObject.AddComponent<Tween>().FadeIn(mMessageText.gameObject, 0.5f, 0.0f, onFadeComeplete);			
		}

		void onFadeComeplete (Timer timer, params object[] arguments)
		{
		}

		/// <summary>
		/// The update hook is removed and mRun cleared before Destroy, so Destroy does not
		/// unregister OnUpdate a second time.
		/// </summary>
		void FadeOutComplete ()
		{
			RemoveOnUpdate(OnUpdate);
			mRun = false;
			Dispatch(EVENT_FADE_COMPLETE);
			Destroy();
		}

		/// <summary>
		/// The balloon and text start transparent while the tail stays opaque, so only the tail
		/// shows until onScaleToComeplete runs.
		/// </summary>
		public void SetDefault()
		{
			if(mBalloonImage != null){
				mBalloonImage.color = new Color(1, 1, 1, 0);
			}
			
			if(mBalloonLowwer != null){
				mBalloonLowwer.color = new Color (1, 1, 1, 1);
			}

			if(mMessageText != null){
				mMessageText.color = new Color (1, 1, 1, 0);
			}
		}

		public void OnUpdate()
		{
			mUpdateTime += Time.deltaTime;
			if(mUnitInfo != null){
				Object.transform.position = Camera.main.WorldToScreenPoint(mUnitInfo.Transform.position);
			}
			
			// With mDelayTime at 5 and mAlpha starting at 1, the fade begins after 5 s. It ends
			// about 1 s later, because alpha drops by each frame's delta time.
			if(mUpdateTime > mDelayTime){
				mAlpha -= Time.deltaTime;
				
				if(mAlpha > 0){
					if(mBalloonImage!=null){
						mBalloonImage.color = new Color (1, 1, 1, mAlpha);
					}
					if(mBalloonLowwer != null){
						mBalloonLowwer.color = new Color (1, 1, 1, mAlpha);
					}

					if(mMessageText != null){
						mMessageText.color = new Color (mColor.r, mColor.g, mColor.b, mAlpha);
					}
				}
				else{
					FadeOutComplete();
				}
			}
		}
	}
}
