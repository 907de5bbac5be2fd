/*
 * Shows a Spine skeleton animation parented under the scene object named "UI", drawn on the
 * "backEffect" sorting layer with the "purple" skin. The constructor records the starting local
 * scale, so SetScaleNormal restores it and SetScaleBig doubles it. Play runs "#start" once on
 * track 0 and then loops "#idle", and Stop clears every track.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

namespace Game.GameBundle.DataModel.Other
{
	internal class FocusTarget
	{
		private GameObject		mObject;
		private SkeletonAnimation	mAnimation;
		private Vector3 ScaleNormal;

		public FocusTarget()
		{
			//--[ 기본 개체 추가.
			//--[ Create Object.
			mObject = new GameObject("FocusTarget");
			// GameObject.Find returns null when no object named "UI" exists, so this line throws
			// unless that object is in the scene.
			mObject.transform.SetParent(GameObject.Find("UI").transform);

			//--[ 애니메이션 추가
			//--[ Add Animation.
			mAnimation = mObject.AddComponent<SkeletonAnimation>();
			mAnimation.skeletonDataAsset = Service.SpineResource.Instance.GetFocusTargetAsset();
			mAnimation.initialSkinName = "purple";
			mAnimation.Initialize(true);
			Renderer renderer = mObject.GetComponent<Renderer>();
			renderer.sortingLayerName = "backEffect";

			// This is read after Initialize, so ScaleNormal holds the scale the object has at that
			// point.
			ScaleNormal.Set(mObject.transform.localScale.x, mObject.transform.localScale.y, mObject.transform.localScale.z);
		}

		public void Play()
		{
			mAnimation.state.ClearTrack(0);
			mAnimation.state.SetAnimation(0, "#start", false);
			mAnimation.state.AddAnimation(0, "#idle", true, 0);
		}

		public void SetScaleNormal()
		{
			mObject.transform.localScale = ScaleNormal;
		}

		public void SetScaleBig()
		{
			mObject.transform.localScale = ScaleNormal * 2f;
		}

		public void Stop()
		{
			mAnimation.state.ClearTracks();
		}

		public void Reload()
		{
			mAnimation.skeletonDataAsset = Service.SpineResource.Instance.GetFocusTargetAsset();
			mAnimation.initialSkinName = "purple";
		}

		public GameObject Object { get { return mObject; } }

		public void Destroy()
		{
			UnityEngine.Object.Destroy(mObject);
		}
	}
}
