// Engine stand-in (UI part): an element that shows a texture (kept, not drawn).
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        Texture mTexture;
        Rect mUVRect = new Rect(0f, 0f, 1f, 1f);

        public RawImage() { }

        public Texture texture
        {
            get { return mTexture; }
            set { mTexture = value; }
        }

        public Rect uvRect
        {
            get { return mUVRect; }
            set { mUVRect = value; }
        }

        /// <summary>Sizes the element to the texture's size, when it has one.</summary>
        public override void SetNativeSize()
        {
            if (mTexture == null || mTexture.width <= 0 || mTexture.height <= 0) return;
            rectTransform.sizeDelta = new Vector2(mTexture.width * mUVRect.width, mTexture.height * mUVRect.height);
        }
    }
}
