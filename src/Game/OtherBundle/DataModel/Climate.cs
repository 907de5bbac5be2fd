/*
 * Shows a weather effect drawn from a vertical strip of animation frames. The constructor builds a
 * particle material with the named climate texture and creates a hidden image on the backEffect
 * sorting layer. Frame then moves the texture offset to show one frame.
 */
using Libraries.Starling;
using System;
using UnityEngine;

namespace Game.OtherBundle.DataModel {
	public class Climate {
		
		private Image mImage;
		private Material mMaterial;

		private int mFrames;

		public Climate(string file, int width, int height, int frames) {
			mFrames = frames;

			GameObject container = new GameObject(file);

			mMaterial = new Material(Service.MaterialResource.Particles); 

			mMaterial.SetTexture ("_MainTex", Service.UIResource.Instance.GetClimate(file));
			mMaterial.SetColor("_TintColor", new Color(1f, 1f, 1f, 1f));

			mImage = new Image(container, mMaterial, width, height);

			MeshRenderer meshRenderer = mImage.Object.GetComponent<MeshRenderer>();
			meshRenderer.sortingLayerName = "backEffect";

			// Starts hidden; callers show it with Display(true).
			Display (false);
		}

		public Transform transform {
			get {
				return mImage.Object == null ? null : mImage.Object.transform;
			}
		}

		public int GetFrames() {
			return mFrames;
		}

		/// <summary>
		/// Frames are 1-based, and values outside 1..mFrames are ignored. Example: with 4 frames,
		/// frame 3 shifts the texture by -(0.25 * 2) = -0.5 on y.
		/// </summary>
		public void Frame(int frame) {
			if (frame > mFrames || frame < 1) {
				return;
			}

			mMaterial.SetTextureOffset("_MainTex", new Vector2(0f, -(1f/mFrames * (frame-1))));
		}

		public void Display(bool isShow) {
			if (mImage.Object != null) {
				mImage.Object.SetActive(isShow);
			}
		}

		public void Destroy() {
			GameObject.Destroy(mImage.Object);
		}

	}
}
