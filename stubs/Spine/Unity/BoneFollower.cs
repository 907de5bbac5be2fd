// Stand-in for spine-unity's BoneFollower: keeps its object on a bone of a skeleton component.
using System;
using UnityEngine;

namespace Spine.Unity
{
	/// <summary>
	/// After each frame (LateUpdate) puts this object where the named bone of skeletonRenderer's
	/// skeleton is: as a local position when this object is a child of the skeleton's object,
	/// otherwise in world space. Blank bones sit at the skeleton's origin. Rotation is never
	/// changed. Nothing happens while there is no skeleton renderer, skeleton or bone name.
	/// </summary>
	public class BoneFollower : MonoBehaviour
	{
		public SkeletonRenderer skeletonRenderer;
		public string boneName;
		public bool followZPosition = true;
		public bool followBoneRotation = true;

		[NonSerialized] public Bone bone;

		public SkeletonRenderer SkeletonRenderer
		{
			get { return skeletonRenderer; }
			set
			{
				skeletonRenderer = value;
				bone = null;
			}
		}

		protected virtual void LateUpdate()
		{
			if (skeletonRenderer == null || string.IsNullOrEmpty(boneName)) return;
			Skeleton skeleton = skeletonRenderer.skeleton;
			if (skeleton == null) return;
			if (bone == null || bone.Skeleton != skeleton || bone.Data.Name != boneName)
				bone = skeleton.FindBone(boneName);

			Transform own = transform;
			Transform skeletonTransform = skeletonRenderer.transform;
			if (own.parent == skeletonTransform)
			{
				float z = followZPosition ? 0f : own.localPosition.z;
				own.localPosition = new Vector3(bone.worldX, bone.worldY, z);
			}
			else
			{
				Vector3 world = skeletonTransform.TransformPoint(new Vector3(bone.worldX, bone.worldY, 0f));
				if (!followZPosition) world.z = own.position.z;
				own.position = world;
			}
		}
	}
}
