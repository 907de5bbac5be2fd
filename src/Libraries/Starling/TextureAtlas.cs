/*
 * Parses Starling-format XML SubTexture elements into TextureRectangles keyed by name, normalized
 * against the material's _MainTex. When the first name contains '_', consecutive names that share
 * the prefix before the first '_' are also collected into frame strips for GetFrames(tag).
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

namespace Libraries.Starling
{
	public class TextureAtlas
	{
		private Material mMaterial;
		private Dictionary<string, TextureRectangle> mRects;
		private Dictionary<string, Rect[]> mRectsGroup;

		private bool mIsAnimation;

		private string mKeyFirst;

		public TextureAtlas(Material material, XmlDocument xml)
		{
			mMaterial = material;
			mRects = new Dictionary<string, TextureRectangle> ();
			mRectsGroup = new Dictionary<string, Rect[]> ();

			XmlNodeList	list = xml.GetElementsByTagName("SubTexture");
			Texture		baseTexture = material.GetTexture("_MainTex");

			// At least one SubTexture is needed; its name is the key that GetFirstFrame returns.
			mKeyFirst = list[0].Attributes["name"].Value;
			mIsAnimation = mKeyFirst.IndexOf("_") == -1 ? false : true;

			string preveKey = null;
			List<Rect> strip = null;

			for(int i = 0; i < list.Count; i++) {

				XmlNode element = list[i];
				string name = element.Attributes["name"].Value;

				int x		= int.Parse(element.Attributes["x"].Value);
				int y		= int.Parse(element.Attributes["y"].Value);
				int width	= int.Parse(element.Attributes["width"].Value);
				int height	= int.Parse(element.Attributes["height"].Value);				

				TextureRectangle rect = new TextureRectangle(baseTexture, x, y, width, height);
				// Add throws on a duplicate name.
				mRects.Add(name, rect);

				if (mIsAnimation) 
				{
					// In animation mode every name needs a '_'; otherwise IndexOf gives -1 and
					// Substring throws.
					string key = name.Substring(0, name.IndexOf ("_"));

					// Only consecutive runs are grouped: walk_01, walk_02, run_01 gives walk with
					// 2 rects and run with 1. A prefix that reappears later throws on the
					// duplicate key at Add.
					if (preveKey != key) 
					{
						if(strip != null)
						{
							mRectsGroup.Add(preveKey, strip.ToArray());
							strip.Clear();
						}

						preveKey = key;
						strip = new List<Rect> ();
					}

					strip.Add (rect.Texture);
				}
			}

			// Adds the last strip, because the loop only closes a strip on a key change.
			if (strip != null)
				mRectsGroup.Add(preveKey, strip.ToArray());
		}

		public Material  Material
		{
			get			{ return mMaterial; }
		}

		public Dictionary<string, TextureRectangle> Rects
		{
			get			{ return mRects; }
		}

		public bool IsAnimation
		{
			get			{ return mIsAnimation; }
			// Changing this after construction does not rebuild the strips.
			set 		{ mIsAnimation = value; }
		}

		public TextureRectangle GetFirstFrame()
		{
			return mRects [mKeyFirst];
		}

		public Rect[] GetFrames()
		{
			Rect[] frames = new Rect[mRects.Count];

			int i = 0;

			foreach(KeyValuePair<string, TextureRectangle> entry in mRects)
			{
				frames [i++] = entry.Value.Texture;
			}
				
			return frames;
		}

		public Rect[] GetFrames(string tag)
		{
			// Throws KeyNotFoundException for an unknown tag.
			return mRectsGroup [tag];
		}
	}
}
