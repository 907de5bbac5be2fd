/*
 * Floating bar over a unit that shows its name, an HP fill and a cast bar, pinned to the unit's
 * Spine bone "all_status" by a BoneFollower. The unit's events 20 and 21 start and stop the cast
 * bar. Starting creates a TimerUpdate that drives the fill, and CastEnd tears down both that timer
 * and any AoeEffect made by AoeRender. When a cast is not set to end on its own, the timer's end
 * dispatches EVENT_CAST_OR_CANCEL and leaves the bar up until CastEnd is called.
 */
using System;
using BaseGame;
using BaseUI;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Unit;
using Settings;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Statusbar
{
	public class UnitStatusBar : BaseUI.BaseUI
	{
		[UIPath ("Status")]
		private Image mStatus;

		[UIPath ("Status/Name")]
		private Text mName;

		[UIPath ("Status/NamePos")]
		private Text mNamePos;

		[UIPath ("Status/Image")]
		private Image mHP;

		[UIPath ("SkillContent")]
		private GameObject mCast;

		[UIPath ("SkillContent/SkillText")]
		private Text mSkillText;

		[UIPath ("SkillContent/Cast/Image")]
		private Image mCastImage;

		private BaseUnit mUnit;
		private TimerUpdate mCastTimer;
		private BoneFollower mBoneFollow;
		private AoeEffect mAoeEffect;

		public const int EVENT_CAST_OR_CANCEL = 14;

		public UnitStatusBar (BaseUnit unit)
		{
			mUnit = unit;
			mCast.SetActive (false);
			mBoneFollow = mObject.AddComponent<BoneFollower> ();
			// Only position is followed, so the bar stays upright and keeps its own Z while the
			// bone moves.
			mBoneFollow.followBoneRotation = false;
			mBoneFollow.followZPosition = false;
			mBoneFollow.boneName = "all_status";
			unit.AddListener (20, CastBegin);
			unit.AddListener (21, CastEnd);
			mCanvas = Object.GetComponent<Canvas> ();
		}

		private bool mAutoCastEnd = false;

		private Canvas mCanvas;

		public string SortingLayerName {
			set {
				mCanvas.sortingLayerName = value;
			}
		}

		public override void Destroy ()
		{
			// Ending the cast first stops the timer and removes the AOE effect, so neither
			// outlives the bar.
			CastEnd ();
			mUnit = null;
			base.Destroy ();
		}

		public BoneFollower BoneFollow {
			get { 
				return mBoneFollow;
			}
		}

		public string Name {
			get { 
				return mName.text;
			}
			set {
				mName.text = value;
			}
		}

		public float HPPercent {
			get { 
				return mHP.fillAmount;
			}
			set {
				mHP.fillAmount = value;
			}
		}

		public void SetParent (Transform transform)
		{
			mObject.transform.SetParent (transform);
			mObject.transform.localPosition = Vector3.zero;
		}

		public bool IsCast ()
		{
			return !(mCastTimer == null);
		}

		private void CastBegin (int evt, BaseUnit unit, params object[] args)
		{
			// Event args are the cast time and start time in milliseconds, the skill name, and an
			// optional auto-end flag that defaults to true. For example, 1500 and 0 become 1.5 and
			// 0 seconds below.
			var cTime = (int)args [0];
			var sTime = (int)args [1];
			var skillName = (string)args [2];
			if (args.Length > 3) {
				mAutoCastEnd = (bool)args [3];
			} else {
				mAutoCastEnd = true;
			}

			mSkillText.text = skillName;

			CastBegin (cTime / 1000f, sTime / 1000f);
		}

		private void CastBegin (float castTime, float startTime)
		{
			// A second begin while a timer exists only resets that timer to the new cast time
			// instead of creating another.
			if (mCastTimer == null) {
				mCast.SetActive (true);
				if (mAutoCastEnd) {
					mCastTimer = new TimerUpdate (castTime, startTime, (timer, time) => {
						// Fill is elapsed time over total time; 0.75 s into a 1.5 s cast gives
						// 0.5.
						mCastImage.fillAmount = time / castTime;
					}, () => {
						CastEnd ();
					});
				} else {
					mCastTimer = new TimerUpdate (castTime, startTime, (timer, time) => {
						mCastImage.fillAmount = time / castTime;
					}, autoCastEnd);
				}
				
			} else {
				mCastTimer.Reset (castTime);
			}
			mCastImage.fillAmount = 0.0f;
		}

		private void autoCastEnd ()
		{			
			Dispatch (EVENT_CAST_OR_CANCEL);
		}

		private void CastEnd (int evt, BaseUnit unit, params object[] args)
		{
			CastEnd ();
		}

		public void CastEnd ()
		{
			// Both branches null their fields, so calling CastEnd again does nothing.
			if (mCastTimer != null) {
				mCastTimer.Destory ();
				mCastTimer = null;
				mCast.SetActive (false);
			}

			if (mAoeEffect != null) {
				mAoeEffect.Destroy ();
				mAoeEffect = null;
			}
		}

		public void AoeRender (float angle, SkillAoeType type, float range, float scope, int height, float insideWidth, float outsideWidth, float castTime)
		{
			mAoeEffect = new AoeEffect (mUnit.Object.name + "-AOE");
			mAoeEffect.Map = mUnit.Map;
			mAoeEffect.Follow = mUnit;
			mAoeEffect.CastTime = castTime;
			mAoeEffect.Setup (angle, type, range, scope, height, insideWidth, outsideWidth);
		}

		public void NameColor (GroupType type)
		{
			switch (type) {
			case GroupType.PARTY:
				mName.color = ColorSettings.PARTY_COLOR;
				break;
			case GroupType.NONE:
				mName.color = Color.white;
				break;
			}
		}

		public AoeEffect GetAoeEffect ()
		{
			return mAoeEffect;
		}

		public void NoStatusBar ()
		{
			mStatus.enabled = false;
			mHP.enabled = false;
			mCast.SetActive (false);
		}

		public void ShowName (bool value)
		{
			mName.enabled = value;
		}

		/// <summary>
		/// When HP is hidden, the name moves onto the HP image's spot. When HP is shown, the name
		/// returns to the NamePos marker.
		/// </summary>
		public void ShowHP (bool value)
		{
			if (value) {
				mName.transform.position = mNamePos.transform.position;
			} else {
				mName.transform.position = mHP.transform.position;
			}

			mStatus.enabled = value;
			mHP.enabled = value;
		}
	}
}
