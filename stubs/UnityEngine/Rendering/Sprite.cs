// Engine stand-in: a sprite is a rectangle of a texture with a pivot; nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Texture2D mTexture;
        Rect mRect;
        Vector2 mPivot;
        float mPixelsPerUnit = 100f;

        /// <summary>A blank sprite asset: the whole of a blank texture of the same name.</summary>
        internal Sprite()
        {
            mRect = new Rect(0f, 0f, Texture.BlankSize, Texture.BlankSize);
            mPivot = new Vector2(Texture.BlankSize * 0.5f, Texture.BlankSize * 0.5f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        /// <summary>A sprite showing rect of texture; pivot is given relative to the rect (0..1).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (ReferenceEquals(texture, null) || !texture) throw new ArgumentNullException("texture");
            if (rect.x < 0f || rect.y < 0f || rect.xMax > texture.width || rect.yMax > texture.height)
                throw new ArgumentException("Could not create sprite: the rectangle is outside the texture.");
            Sprite s = new Sprite();
            s.mTexture = texture;
            s.mRect = rect;
            s.mPivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.mPixelsPerUnit = pixelsPerUnit;
            s.name = "";
            return s;
        }

        public Texture2D texture
        {
            get
            {
                if (ReferenceEquals(mTexture, null))
                {
                    mTexture = new Texture2D();
                    mTexture.name = name;
                }
                return mTexture;
            }
        }

        /// <summary>The sprite's rectangle in its texture, in pixels.</summary>
        public Rect rect { get { return mRect; } }
        public Rect textureRect { get { return mRect; } }

        /// <summary>The pivot in pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get { return mPivot; } }
        public float pixelsPerUnit { get { return mPixelsPerUnit; } }

        /// <summary>The box in local units, around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(mRect.width / mPixelsPerUnit, mRect.height / mPixelsPerUnit, 0f);
                Vector3 center = new Vector3((mRect.width * 0.5f - mPivot.x) / mPixelsPerUnit, (mRect.height * 0.5f - mPivot.y) / mPixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
