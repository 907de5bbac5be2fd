/*
 * Builds a textured quad on a GameObject from a sub-texture region, adding a MeshFilter and
 * MeshRenderer when they are missing. The atlas constructors look the region up by name, or take
 * the atlas's first frame when no name is given. The Sprite and Material constructors wrap a
 * width-by-height region from the texture's top-left corner and keep no atlas. SetSubTexture later
 * swaps only the UVs, so it needs an atlas constructor and keeps the quad's original size.
 */
using UnityEngine;
using System;

namespace Libraries.Starling
{
	public class Image
	{
		private GameObject mObject;
		private Mesh mMesh;

		private TextureAtlas mAtlas;
		private TextureRectangle mRect;

		public Image(string name, TextureAtlas atlas, string subTexture = null, float x = 0, float y = 0)
		{
			mObject = new GameObject (name);
			mAtlas = atlas;
			mRect = subTexture == null ? atlas.GetFirstFrame() : atlas.Rects[subTexture];
			CrateImage (mRect, atlas.Material, x, y);
		}

		public Image(GameObject gameObject, TextureAtlas atlas, string subTexture = null, float x = 0, float y = 0)
		{
			mObject = gameObject;
			mAtlas = atlas;
			mRect = subTexture == null ? atlas.GetFirstFrame() : atlas.Rects[subTexture];
			CrateImage (mRect, atlas.Material, x, y);
		}

		public Image(GameObject gameObject, Sprite sprite, Material material, float width, float hight)
		{
			mObject = gameObject;
			mRect = new TextureRectangle (sprite.texture, 0, 0, width, hight);
			CrateImage (mRect, material);
		}

		public Image(GameObject gameObject, Material material, float width, float hight)
		{
			mObject = gameObject;
			mRect = new TextureRectangle (material.mainTexture, 0, 0, width, hight);
			CrateImage (mRect, material);
		}


		private void CrateImage(TextureRectangle rect, Material material, float x = 0, float y = 0)
		{
			MeshFilter filter = null;
			if (mObject.GetComponent<MeshFilter> () == null)
			{
				filter= mObject.AddComponent<MeshFilter> ();
			}
			else
			{
				filter = mObject.GetComponent<MeshFilter> ();
			}

			mMesh = filter.mesh;

			MeshRenderer renderer = null;

			if (mObject.GetComponent<MeshRenderer> () == null)
			{
				renderer = mObject.AddComponent<MeshRenderer> ();
			}
			else
			{
				renderer = mObject.GetComponent<MeshRenderer> ();
			}

			// v0 is the top-left corner, and the quad runs width to the right and height downward.
			// x is negated, so x = 10 puts the left edge at -10; a 64x32 region at 0,0 gives
			// corners (0,0), (64,0), (64,-32) and (0,-32).
			Vector3 v0 = new Vector3 (-x,  y, 0.0f);
			Vector3 v1 = new Vector3 (v0.x + rect.Origin.width, v0.y, 0.0f);
			Vector3 v2 = new Vector3 (v0.x + rect.Origin.width, v0.y - rect.Origin.height, 0.0f);
			Vector3 v3 = new Vector3 (v0.x, v0.y - rect.Origin.height, 0.0f);

			const float PIXEL_UNIT = 1.0f; //PTM ratio

			v0 *= PIXEL_UNIT;
			v1 *= PIXEL_UNIT;
			v2 *= PIXEL_UNIT;
			v3 *= PIXEL_UNIT;


			mMesh.vertices = new Vector3[]{v0, v1, v2, v3};

			// Both triangles wind clockwise when seen looking along +z, which is the side Unity
			// renders as the front face.
			mMesh.triangles = new int[]{1, 2, 0, 2, 3, 0};

			// yMax pairs with the top vertices because the UV v coordinate grows upward.
			mMesh.uv = new Vector2[]{
				new Vector2 (rect.Texture.xMin, rect.Texture.yMax),
				new Vector2 (rect.Texture.xMax, rect.Texture.yMax),
				new Vector2 (rect.Texture.xMax, rect.Texture.yMin),
				new Vector2 (rect.Texture.xMin, rect.Texture.yMin)};

			mMesh.RecalculateNormals ();

			// sharedMaterial assigns the given material itself, so quads built from one atlas
			// share it.
			renderer.sharedMaterial = material;
		}

		public GameObject Object
		{
			get			{ return mObject; }
		}

		public TextureAtlas Atlas
		{
			get			{ return mAtlas; }
		}

		public TextureRectangle Rect
		{
			get			{ return mRect; }
		}

		public void SetSubTexture(string name)
		{
			var rect = mAtlas.Rects [name].Texture;
			var uvs = mMesh.uv;

			uvs[0].Set(rect.xMin, rect.yMax);
			uvs[1].Set(rect.xMax, rect.yMax);
			uvs[2].Set(rect.xMax, rect.yMin);
			uvs[3].Set(rect.xMin, rect.yMin);

			mMesh.uv = uvs;
		}
	}
}
