/*
 * Wraps a Spine effect animation on its own GameObject. The constructor creates the object at once
 * but loads the skeleton asynchronously. The callback fires with the Effect once the asset has
 * been applied. Play needs the initialized animation state, so call it after that callback.
 * Destory removes the object immediately.
 */
using System;

using Service;

using UnityEngine;
using Spine.Unity;

namespace Game.GameBundle.DataModel
{
	public class Effect
	{
		private GameObject mObject;

		private SkeletonAnimation mAnimation;

		private EffectData mData;

		private string mName;

		public Effect (int id, string skin, string name, int time, Action<Effect> callback)
		{
			mObject = new GameObject ("Effect-" + id + "-" + name);
			mAnimation = mObject.AddComponent <SkeletonAnimation> ();
			mName = name;

			SpineResource.Instance.GetEffectAssetAsync (id, (EffectSkelDataAsset dataAsset) => {
				// A name with no entry in the asset falls back to one shared static EffectData, so
				// any change to that instance affects every effect that uses it.
				if (!dataAsset.EffectData.TryGetValue (name, out mData)) {
					mData = DefaultData;
				}

				mAnimation.skeletonDataAsset = dataAsset.SkelDataAsset;
				mAnimation.initialSkinName = skin;
				mAnimation.Initialize (true);

				// Only a time of 0 is acted on here: the effect then destroys itself when its
				// animation ends. With any other value, removal is left to Destory.
				if (time == 0) {
					mAnimation.state.End += OnEnd;
				}

				Layer = mData.Layer;
				callback (this);
			});
		}

		public GameObject Object {
			get {
				return mObject;
			}
		}

		public EffectData Data {
			get {
				return mData;
			}
		}

		public EffectLayer Layer {
			set {
				// FRONT maps to the frontEffect sorting layer, and every other value maps to
				// backEffect.
				mObject.GetComponent <Renderer> ().sortingLayerName = value == EffectLayer.FRONT ? "frontEffect" : "backEffect";
			}
		}

		public void Play ()
		{
			// Queues the animation named at construction on track 0, with no looping and no delay.
			mAnimation.state.AddAnimation (0, mName, false, 0);
		}

		public void Destory ()
		{
			UnityEngine.Object.DestroyImmediate (mObject);
		}

		private void OnEnd (Spine.AnimationState state, int trackIndex)
		{
			Destory ();
		}

		private static EffectData DefaultData = new EffectData ();
	}
}
