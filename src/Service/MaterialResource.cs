/*
 * Caches template materials loaded from Resources and hands out clones of them, tracking every
 * clone it creates in one shared list. Templates load lazily on first use. The Create methods copy
 * a template with new Material, so each caller gets its own instance. Refresh drops destroyed
 * materials from the list, while Reset only empties the list without destroying anything.
 */
using UnityEngine;
using System.Collections.Generic;
using BaseGame;

namespace Service {
	internal class MaterialResource {

		private Material mMapMaterial;
		private Material mSpriteLightMaterial;
		private Material mPlayerMaterial;
		private Material mEmotionPlayerMaterial;
		private Material mDummyPlayerMaterial;
		private const string NAME_DEFINE = "Hidden/Spine/Bones";
		/// <summary>
		/// Assigned by a shader lookup when the type is first initialised.
		/// </summary>
		public static Shader Particles = Shader.Find("Particles/Additive");
		private List<Material> mMaterials;

		public MaterialResource () {
			if (Instance == null) {
				Instance = this;
				mMaterials = new List<Material>();
			}
		}	
		
		public static MaterialResource Instance {
			get ;
			set ;
		}
		
		public List<Material> Materials {
			get {
				return mMaterials;
			}
		}

		public void Refresh () {			
			// Unity's overloaded equality makes destroyed materials compare equal to null, so this
			// prunes materials destroyed elsewhere.
			mMaterials.RemoveAll (item => {
				return item == null;
			});
		}

		public void Reset ()
		{
			mMaterials.Clear ();
		}

		private Material GetMapMaterial () {
			if (mMapMaterial == null) {
				mMapMaterial = (Material)Resources.Load ("materials/map", typeof (Material));
			}
			
			return mMapMaterial;
		}
		
		public Material GetSpriteLightMaterial () {
			if (mSpriteLightMaterial == null) {
				mSpriteLightMaterial = (Material)Resources.Load ("materials/SpriteLightMaterial", typeof (Material));
			}
			
			return mSpriteLightMaterial;
		}

		public Material GetPlayerDummyMaterial ()
		{
			if (mDummyPlayerMaterial == null) {
				mDummyPlayerMaterial = (Material)Resources.Load("bundles/game_bundle/player/avatar_dummy", typeof(Material));
			}

			return mDummyPlayerMaterial;
		}

		/// <summary>
		/// Returns the cached templates themselves, not copies, so changes to them affect every
		/// later clone.
		/// </summary>
		public Material[] GetPlayerOrginalMaterial () {
			if (mPlayerMaterial == null) {
				mPlayerMaterial = (Material)Resources.Load ("bundles/game_bundle/player/avatar_avatar", typeof (Material));
			}

			if (mEmotionPlayerMaterial == null) {
				mEmotionPlayerMaterial = (Material)Resources.Load ("bundles/game_bundle/player/avatar_avatar2", typeof (Material));
			}
			
			return new Material[] {mPlayerMaterial, mEmotionPlayerMaterial};
		}

		/// <summary>
		/// fType 0 selects the avatar_avatar template and 1 selects avatar_avatar2; any other value
		/// returns null.
		/// </summary>
		private Material GetPlayerMaterial (int fType) {
			switch(fType) {
			case 0 :
				if (mPlayerMaterial == null) {
					mPlayerMaterial = (Material)Resources.Load ("bundles/game_bundle/player/avatar_avatar", typeof (Material));
				}
				return mPlayerMaterial;
			case 1 :
				if (mEmotionPlayerMaterial == null) {
					mEmotionPlayerMaterial = (Material)Resources.Load ("bundles/game_bundle/player/avatar_avatar2", typeof (Material));
				}
				
				return mEmotionPlayerMaterial;
			default :
				return null;
			}
		}
		
		public Material CreateMapMaterial (string name) {
			Material renewMaterial = new Material (GetMapMaterial ());
			renewMaterial.name = name;
			mMaterials.Add (renewMaterial);
			
			return renewMaterial;
		}

		public Material CreatePlayerMaterial (out Material emotionMat)
		{
			Material renewMaterial = new Material (GetPlayerMaterial (0));
			mMaterials.Add (renewMaterial);
			
			// The second material is returned through the out parameter, and both copies are
			// tracked.
			emotionMat = new Material (GetPlayerMaterial (1));
			mMaterials.Add (emotionMat);

			return renewMaterial;
		}

		public Material CreateMaterial (string name) {
			Material renewMaterial = new Material (Shader.Find (NAME_DEFINE));
			renewMaterial.name = name;
			
			mMaterials.Add (renewMaterial);
			
			return renewMaterial;
		}

		/// <summary>
		/// Null is ignored, and only materials whose shader is named NAME_DEFINE are tracked; other
		/// materials are dropped without notice.
		/// </summary>
		public void AddMaterial (Material add) {
			if (add == null) {
				return;
			}

			if (add.shader.name == NAME_DEFINE) {
				mMaterials.Add (add);
			}
		}
		
		public void RemoveMaterial (Material remove) {
			mMaterials.Remove (remove);
		}
	}
}
