/*
 * Holds a sub-texture both as a pixel rect with a top-left origin and as a normalized UV rect with
 * Unity's bottom-left origin.
 */
using UnityEngine;

namespace Libraries.Starling
{
	public class TextureRectangle
	{
		private Rect mOrigin;
		private Rect mTexture;

		public TextureRectangle(Texture texture, float x, float y, float width, float height)
		{
			mOrigin = new Rect (x, y, width, height);
			// The y axis is flipped: on a 256x256 texture, y 0 and height 32 give a UV bottom of 1
			// - 0 - 0.125 = 0.875.
			mTexture = new Rect (
				x / texture.width,
				1f - y / texture.height - height / texture.height, 
				width / texture.width, 
				height / texture.height);
		}

		public Rect Origin
		{
			get			{ return mOrigin; }
		}

		public Rect Texture
		{
			get			{ return mTexture; }
		}
	}

}
