// Engine stand-in: canvases, canvas groups and canvas renderers keep their settings; nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        RenderMode mRenderMode = RenderMode.ScreenSpaceOverlay;
        Camera mWorldCamera;
        int mSortingOrder;
        bool mOverrideSorting;
        string mSortingLayerName = "Default";

        public Canvas() { }

        public RenderMode renderMode { get { return mRenderMode; } set { mRenderMode = value; } }
        public Camera worldCamera { get { return mWorldCamera; } set { mWorldCamera = value; } }
        public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }
        public bool overrideSorting { get { return mOverrideSorting; } set { mOverrideSorting = value; } }
        public string sortingLayerName { get { return mSortingLayerName; } set { mSortingLayerName = string.IsNullOrEmpty(value) ? "Default" : value; } }

        /// <summary>True when there is no canvas above this one in the hierarchy.</summary>
        public bool isRootCanvas { get { return ParentCanvas() == null; } }

        Canvas ParentCanvas()
        {
            Transform t = transform != null ? transform.parent : null;
            for (; t != null; t = t.parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c != null) return c;
            }
            return null;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float mAlpha = 1f;
        bool mInteractable = true;
        bool mBlocksRaycasts = true;
        bool mIgnoreParentGroups;

        public CanvasGroup() { }

        public float alpha { get { return mAlpha; } set { mAlpha = value < 0f ? 0f : (value > 1f ? 1f : value); } }
        public bool interactable { get { return mInteractable; } set { mInteractable = value; } }
        public bool blocksRaycasts { get { return mBlocksRaycasts; } set { mBlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return mIgnoreParentGroups; } set { mIgnoreParentGroups = value; } }
    }

    public sealed class CanvasRenderer : Component
    {
        float mAlpha = 1f;
        Color mColor = Color.white;

        public CanvasRenderer() { }

        public void SetAlpha(float alpha) { mAlpha = alpha; }
        public float GetAlpha() { return mAlpha; }
        public void SetColor(Color color) { mColor = color; }
        public Color GetColor() { return mColor; }
    }
}
