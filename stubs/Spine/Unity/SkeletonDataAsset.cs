// Stand-in for spine-unity's asset types (SkeletonDataAsset, AtlasAsset): engine assets that hand out blank skeleton data and atlases.
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
	/// <summary>
	/// A skeleton asset. No skeleton file is read: GetSkeletonData gives blank data named after the
	/// asset (made once and kept), which answers any bone, slot, skin or animation name.
	/// </summary>
	public class SkeletonDataAsset : ScriptableObject
	{
		public AtlasAsset[] atlasAssets = new AtlasAsset[0];
		public float scale = 0.01f;
		public TextAsset skeletonJSON;
		public float defaultMix;
		public RuntimeAnimatorController controller;

		SkeletonData mSkeletonData;
		AnimationStateData mStateData;

		/// <summary>Forgets the data made so far; the next GetSkeletonData makes it anew.</summary>
		public void Clear()
		{
			mSkeletonData = null;
			mStateData = null;
		}

		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (mSkeletonData == null) mSkeletonData = new SkeletonData(name);
			return mSkeletonData;
		}

		public AnimationStateData GetAnimationStateData()
		{
			SkeletonData data = GetSkeletonData(false);
			if (mStateData == null || mStateData.SkeletonData != data)
				mStateData = new AnimationStateData(data) { DefaultMix = defaultMix };
			return mStateData;
		}
	}

	/// <summary>
	/// An atlas asset: its materials, one per page. GetAtlas gives an atlas with a page per
	/// material (sized after the material's main texture).
	/// </summary>
	public class AtlasAsset : ScriptableObject
	{
		public TextAsset atlasFile;
		public Material[] materials = new Material[0];

		Atlas mAtlas;
		Material[] mAtlasMaterials;

		public void Clear()
		{
			mAtlas = null;
			mAtlasMaterials = null;
		}

		/// <summary>The same atlas on every call, until the materials array is replaced.</summary>
		public Atlas GetAtlas()
		{
			if (mAtlas != null && ReferenceEquals(mAtlasMaterials, materials)) return mAtlas;
			List<AtlasPage> pages = new List<AtlasPage>();
			if (materials != null)
			{
				foreach (Material material in materials)
				{
					if (material == null) continue;
					Texture texture = material.mainTexture;
					pages.Add(new AtlasPage
					{
						name = material.name,
						width = texture != null ? texture.width : 0,
						height = texture != null ? texture.height : 0,
						rendererObject = material
					});
				}
			}
			mAtlas = new Atlas(pages);
			mAtlasMaterials = materials;
			return mAtlas;
		}
	}
}
