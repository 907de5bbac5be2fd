// Engine stand-in (UI part): a scroll view: moves its content inside the viewport (no inertia or elastic animation).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's ScrollRect also takes part in canvas updates and layout; this stub only handles the
    /// pointer events listed here.
    /// </summary>
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

        public class ScrollRectEvent : UnityEvent<Vector2>
        {
            public ScrollRectEvent() { }
        }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public float elasticity = 0.1f;
        public bool inertia = true;
        public float decelerationRate = 0.135f;
        public float scrollSensitivity = 1f;

        ScrollRectEvent mOnValueChanged = new ScrollRectEvent();
        Scrollbar mHorizontalScrollbar;
        Scrollbar mVerticalScrollbar;
        Vector2 mVelocity;
        bool mDragging;
        bool mUpdatingBars;

        public ScrollRect() { }

        public ScrollRectEvent onValueChanged { get { return mOnValueChanged; } set { mOnValueChanged = value; } }

        /// <summary>The content's speed; nothing moves it by itself in the stand-in.</summary>
        public Vector2 velocity { get { return mVelocity; } set { mVelocity = value; } }

        public void StopMovement() { mVelocity = Vector2.zero; }

        public Scrollbar horizontalScrollbar
        {
            get { return mHorizontalScrollbar; }
            set { Unlink(); mHorizontalScrollbar = value; if (IsActive()) Link(); UpdateBars(); }
        }

        public Scrollbar verticalScrollbar
        {
            get { return mVerticalScrollbar; }
            set { Unlink(); mVerticalScrollbar = value; if (IsActive()) Link(); UpdateBars(); }
        }

        RectTransform ViewRect
        {
            get { return viewport != null ? viewport : UIHelper.Rect(this); }
        }

        /// <summary>Content's lower edge and size along an axis, in the view's space (content is a child of the view).</summary>
        void ContentSpan(int axis, out float min, out float size)
        {
            Rect r = content.rect;
            Vector3 s = content.localScale;
            float pos = axis == 0 ? content.localPosition.x : content.localPosition.y;
            min = pos + (axis == 0 ? r.xMin * s.x : r.yMin * s.y);
            size = axis == 0 ? r.width * s.x : r.height * s.y;
        }

        float GetNormalized(int axis)
        {
            if (content == null) return 0f;
            Rect view = ViewRect.rect;
            float viewMin = axis == 0 ? view.xMin : view.yMin;
            float viewSize = axis == 0 ? view.width : view.height;
            float min, size;
            ContentSpan(axis, out min, out size);
            float hidden = size - viewSize;
            if (hidden <= 0f) return viewMin > min + 0.001f ? 1f : 0f;
            return (viewMin - min) / hidden;
        }

        void SetNormalized(float value, int axis)
        {
            if (content == null) return;
            Rect view = ViewRect.rect;
            float viewMin = axis == 0 ? view.xMin : view.yMin;
            float viewSize = axis == 0 ? view.width : view.height;
            float min, size;
            ContentSpan(axis, out min, out size);
            float wanted = viewMin - value * (size - viewSize);
            MoveContent(axis == 0 ? new Vector2(wanted - min, 0f) : new Vector2(0f, wanted - min));
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalized(0); }
            set { SetNormalized(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalized(1); }
            set { SetNormalized(value, 1); }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        /// <summary>Moves the content by an offset; when it moved, the scrollbars follow and onValueChanged is invoked.</summary>
        void MoveContent(Vector2 offset)
        {
            // Unity raises onValueChanged from LateUpdate, at most once a frame, when the position
            // changed. This stub raises it at once on every move, including moves made by the
            // normalized-position setters.
            if (content == null || (offset.x == 0f && offset.y == 0f)) return;
            Vector3 p = content.localPosition;
            content.localPosition = new Vector3(p.x + offset.x, p.y + offset.y, p.z);
            UpdateBars();
            mOnValueChanged.Invoke(normalizedPosition);
        }

        /// <summary>The offset that keeps the content covering the view along an axis.</summary>
        float Clamp(int axis, float offset)
        {
            // Elastic content is clamped as hard as Clamped here. In Unity it may be pulled past
            // the edges and then springs back.
            if (movementType == MovementType.Unrestricted || content == null) return offset;
            Rect view = ViewRect.rect;
            float viewMin = axis == 0 ? view.xMin : view.yMin;
            float viewMax = axis == 0 ? view.xMax : view.yMax;
            float min, size;
            ContentSpan(axis, out min, out size);
            float newMin = min + offset;
            float newMax = newMin + size;
            if (size <= viewMax - viewMin)
            {
                // Content smaller than the view stays at the view's top (vertical) or left edge.
                float anchor = axis == 0 ? viewMin : viewMax - size;
                return anchor - min;
            }
            if (newMin > viewMin) offset -= newMin - viewMin;
            else if (newMax < viewMax) offset += viewMax - newMax;
            return offset;
        }

        void UpdateBars()
        {
            if (content == null || mUpdatingBars) return;
            mUpdatingBars = true;
            try
            {
                Rect view = ViewRect.rect;
                float min, size;
                if (mHorizontalScrollbar != null)
                {
                    ContentSpan(0, out min, out size);
                    mHorizontalScrollbar.size = size > 0f ? view.width / size : 1f;
                    mHorizontalScrollbar.value = horizontalNormalizedPosition;
                }
                if (mVerticalScrollbar != null)
                {
                    ContentSpan(1, out min, out size);
                    mVerticalScrollbar.size = size > 0f ? view.height / size : 1f;
                    mVerticalScrollbar.value = verticalNormalizedPosition;
                }
            }
            finally
            {
                mUpdatingBars = false;
            }
        }

        void OnHorizontalBar(float v) { if (!mUpdatingBars) horizontalNormalizedPosition = v; }
        void OnVerticalBar(float v) { if (!mUpdatingBars) verticalNormalizedPosition = v; }

        void Link()
        {
            if (mHorizontalScrollbar != null) mHorizontalScrollbar.onValueChanged.AddListener(OnHorizontalBar);
            if (mVerticalScrollbar != null) mVerticalScrollbar.onValueChanged.AddListener(OnVerticalBar);
        }

        void Unlink()
        {
            if (mHorizontalScrollbar != null) mHorizontalScrollbar.onValueChanged.RemoveListener(OnHorizontalBar);
            if (mVerticalScrollbar != null) mVerticalScrollbar.onValueChanged.RemoveListener(OnVerticalBar);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Link();
        }

        protected override void OnDisable()
        {
            Unlink();
            mDragging = false;
            mVelocity = Vector2.zero;
            base.OnDisable();
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            mVelocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            mDragging = true;
        }

        /// <summary>Moves the content with the pointer along the allowed axes.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!mDragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            // The screen-pixel delta is added to the local position without conversion. Unity maps
            // the pointer into the view's local space and places the content at its drag-start
            // position plus the pointer's travel.
            Vector2 d = eventData.delta;
            MoveContent(new Vector2(horizontal ? Clamp(0, d.x) : 0f, vertical ? Clamp(1, d.y) : 0f));
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            mDragging = false;
        }

        /// <summary>A wheel scroll moves the content (down the list for a negative wheel delta).</summary>
        public virtual void OnScroll(PointerEventData eventData)
        {
            if (!IsActive()) return;
            Vector2 d = eventData.scrollDelta;
            d.y *= -1f;
            if (vertical && !horizontal && System.Math.Abs(d.x) > System.Math.Abs(d.y)) { d.y = d.x; d.x = 0f; }
            if (horizontal && !vertical && System.Math.Abs(d.y) > System.Math.Abs(d.x)) { d.x = d.y; d.y = 0f; }
            d *= scrollSensitivity;
            MoveContent(new Vector2(horizontal ? Clamp(0, d.x) : 0f, vertical ? Clamp(1, d.y) : 0f));
        }
    }
}
