// Stand-in for spine-unity's skeleton components (SkeletonRenderer, SkeletonAnimation, SkeletonAnimator): they build a blank skeleton from the asset and keep its state; nothing is drawn.
using System;
using UnityEngine;

namespace Spine.Unity
{
	/// <summary>
	/// Holds the skeleton made from skeletonDataAsset. It brings a MeshFilter and a MeshRenderer
	/// along (the scripts fetch the Renderer right after adding it): it adds them when it wakes
	/// (Awake) and again on Initialize if they are missing, in place of RequireComponent. It never
	/// fills the mesh.
	/// </summary>
	public class SkeletonRenderer : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName;
		public bool initialFlipX;
		public bool initialFlipY;

		[NonSerialized] public bool valid;
		[NonSerialized] public Skeleton skeleton;

		/// <summary>This game's runtime: the game object (unit) this skeleton shows. Kept only.</summary>
		public object DataModel { get; set; }

		/// <summary>The skeleton, built first if it has not been yet (null while there is no asset).</summary>
		public Skeleton Skeleton
		{
			get
			{
				Initialize(false);
				return skeleton;
			}
		}

		public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }

		protected virtual void Awake()
		{
			AddRequiredParts();
			Initialize(false);
		}

		/// <summary>Adds the components the real component requires (RequireComponent), if they are not there yet.</summary>
		protected virtual void AddRequiredParts()
		{
			if (GetComponent<MeshFilter>() == null) gameObject.AddComponent<MeshFilter>();
			if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
		}

		public virtual void ClearState()
		{
			if (skeleton != null) skeleton.SetToSetupPose();
		}

		/// <summary>
		/// Builds a new skeleton from the asset: setup pose, the initial skin and flips. Does nothing
		/// when a skeleton is already there and overwrite is false. Without an asset there is no
		/// skeleton and valid stays false.
		/// </summary>
		public virtual void Initialize(bool overwrite)
		{
			if (valid && !overwrite) return;
			AddRequiredParts();
			valid = false;
			skeleton = null;
			if (skeletonDataAsset == null) return;
			SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
			if (data == null) return;

			skeleton = new Skeleton(data);
			if (!string.IsNullOrEmpty(initialSkinName)) skeleton.SetSkin(initialSkinName);
			skeleton.FlipX = initialFlipX;
			skeleton.FlipY = initialFlipY;
			skeleton.UpdateWorldTransform();
			valid = true;
		}
	}

	/// <summary>
	/// A skeleton played by an AnimationState. Each frame (the engine's Update) moves the state on
	/// by the frame time times timeScale, which raises the state's callbacks.
	/// </summary>
	public class SkeletonAnimation : SkeletonRenderer
	{
		[NonSerialized] public Spine.AnimationState state;
		public float timeScale = 1f;
		public bool loop;

		string _animationName;

		public Spine.AnimationState AnimationState { get { return state; } }

		/// <summary>The animation on track 0. Setting it plays it there (with loop), or empties the track for null.</summary>
		public string AnimationName
		{
			get
			{
				if (!valid || state == null) return _animationName;
				TrackEntry entry = state.GetCurrent(0);
				return entry == null ? null : entry.Animation.Name;
			}
			set
			{
				_animationName = value;
				if (!valid || state == null) return;
				if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
				else state.SetAnimation(0, value, loop);
			}
		}

		public override void ClearState()
		{
			base.ClearState();
			if (state != null) state.ClearTracks();
		}

		/// <summary>Builds the skeleton and a fresh AnimationState (callbacks added to an older state are not carried over).</summary>
		public override void Initialize(bool overwrite)
		{
			if (valid && !overwrite) return;
			base.Initialize(overwrite);
			if (!valid)
			{
				state = null;
				return;
			}
			state = new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData());
			if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
		}

		protected virtual void Update()
		{
			if (!valid || state == null) return;
			float delta = Time.deltaTime * timeScale;
			skeleton.Update(delta);
			state.Update(delta);
			// A callback may have destroyed this component or rebuilt the skeleton.
			if (skeleton != null) skeleton.UpdateWorldTransform();
		}
	}

	/// <summary>
	/// A skeleton driven by the engine's Animator (Mecanim). The Animator sits on the same object
	/// (added like the renderer parts).
	/// </summary>
	public class SkeletonAnimator : SkeletonRenderer
	{
		/// <summary>This game's runtime: the materials the skeleton is normally drawn with. Kept only.</summary>
		public Material[] OriginalMaterialX;

		/// <summary>This game's runtime: the materials that replace them (body texture, emotion). Kept only.</summary>
		public Material[] CustomMaterialX;

		protected override void AddRequiredParts()
		{
			base.AddRequiredParts();
			if (GetComponent<Animator>() == null) gameObject.AddComponent<Animator>();
		}

		/// <summary>
		/// This game's runtime: the Animator that plays this skeleton. Null until the skeleton has
		/// been built (Initialize with an asset); the scripts check for that before the first build.
		/// </summary>
		public Animator GetAnimator()
		{
			if (!valid) return null;
			Animator animator = GetComponent<Animator>();
			if (animator == null) animator = gameObject.AddComponent<Animator>();
			return animator;
		}
	}
}
