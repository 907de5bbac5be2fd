// Engine stand-in (UI part): the base of the drawn UI elements (colour, raycast target, fades); nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color mColor = Color.white;
        bool mRaycastTarget = true;
        Material mMaterial;

        protected Graphic() { }

        public virtual Color color
        {
            get { return mColor; }
            set { mColor = value; }
        }

        /// <summary>Whether the element can be hit by a raycast (and so receive pointer events).</summary>
        public virtual bool raycastTarget
        {
            get { return mRaycastTarget; }
            set { mRaycastTarget = value; }
        }

        public virtual Material material
        {
            get { return mMaterial; }
            set { mMaterial = value; }
        }

        public RectTransform rectTransform { get { return UIHelper.Rect(this); } }

        /// <summary>The nearest canvas at or above the element.</summary>
        public Canvas canvas { get { return gameObject == null ? null : GetComponentInParent<Canvas>(); } }

        /// <summary>The element's canvas renderer, added on first use as the engine always has one beside a graphic.</summary>
        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (gameObject == null) return null;
                CanvasRenderer r = gameObject.GetComponent<CanvasRenderer>();
                if (r == null) r = gameObject.AddComponent<CanvasRenderer>();
                return r;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            UIHelper.Rect(this);
        }

        public virtual void SetAllDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }

        /// <summary>Sets the renderer's colour to the target at once (no animation); without useAlpha the alpha stays.</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            CanvasRenderer r = canvasRenderer;
            if (r == null || (!useAlpha && !useRGB)) return;
            Color now = r.GetColor();
            Color next = new Color(useRGB ? targetColor.r : now.r, useRGB ? targetColor.g : now.g, useRGB ? targetColor.b : now.b, useAlpha ? targetColor.a : now.a);
            r.SetColor(next);
        }

        /// <summary>Sets the renderer's alpha to the target at once (no animation).</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CanvasRenderer r = canvasRenderer;
            if (r != null) r.SetAlpha(alpha);
        }

        /// <summary>Whether a raycast at the point may hit the element: no canvas group above it blocks raycasts.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return false;
            return UIHelper.GroupsAllow(gameObject, true);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        bool mMaskable = true;

        public bool maskable
        {
            get { return mMaskable; }
            set { mMaskable = value; }
        }
    }
}
