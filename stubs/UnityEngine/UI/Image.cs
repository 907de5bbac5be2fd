// Engine stand-in (UI part): an element that shows a sprite (the sprite is kept, not drawn).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }
        public enum OriginHorizontal { Left = 0, Right = 1 }
        public enum OriginVertical { Bottom = 0, Top = 1 }

        Sprite mSprite;
        Sprite mOverrideSprite;
        Type mType = Type.Simple;
        bool mPreserveAspect;
        FillMethod mFillMethod = FillMethod.Radial360;
        float mFillAmount = 1f;
        bool mFillClockwise = true;
        int mFillOrigin;

        public Image() { }

        public Sprite sprite
        {
            get { return mSprite; }
            set { mSprite = value; }
        }

        /// <summary>A sprite shown instead of sprite while set; reading it gives the sprite actually shown.</summary>
        public Sprite overrideSprite
        {
            get { return mOverrideSprite != null ? mOverrideSprite : mSprite; }
            set { mOverrideSprite = value; }
        }

        public Type type { get { return mType; } set { mType = value; } }
        public bool preserveAspect { get { return mPreserveAspect; } set { mPreserveAspect = value; } }
        public FillMethod fillMethod { get { return mFillMethod; } set { mFillMethod = value; } }
        public bool fillClockwise { get { return mFillClockwise; } set { mFillClockwise = value; } }
        public int fillOrigin { get { return mFillOrigin; } set { mFillOrigin = value; } }

        /// <summary>How much of a filled image shows, kept within 0..1.</summary>
        public float fillAmount
        {
            get { return mFillAmount; }
            set { mFillAmount = value < 0f ? 0f : value > 1f ? 1f : value; }
        }

        /// <summary>Sizes the element to its sprite's size in pixels, when the sprite has one.</summary>
        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            if (s == null) return;
            Rect r = s.rect;
            if (r.width <= 0f || r.height <= 0f) return;
            rectTransform.sizeDelta = new Vector2(r.width, r.height);
        }
    }
}
