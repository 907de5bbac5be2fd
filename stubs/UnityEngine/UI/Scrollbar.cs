// Engine stand-in (UI part): a scrollbar: a value within 0..1 (optionally in steps) and a handle size.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

        public class ScrollEvent : UnityEvent<float>
        {
            public ScrollEvent() { }
        }

        public RectTransform handleRect;

        ScrollEvent mOnValueChanged = new ScrollEvent();
        Direction mDirection = Direction.LeftToRight;
        float mValue;
        float mSize = 0.2f;
        int mNumberOfSteps;

        public Scrollbar() { }

        public ScrollEvent onValueChanged { get { return mOnValueChanged; } set { mOnValueChanged = value; } }
        public Direction direction { get { return mDirection; } set { mDirection = value; } }

        /// <summary>The position, kept within 0..1 and snapped to the steps when there are any; a change invokes onValueChanged.</summary>
        public float value
        {
            get { return Snap(mValue); }
            set { Set(value, true); }
        }

        public void SetValueWithoutNotify(float input) { Set(input, false); }

        void Set(float input, bool sendCallback)
        {
            float before = this.value;
            mValue = Clamp01(input);
            float after = this.value;
            if (before == after) return;
            if (sendCallback) mOnValueChanged.Invoke(after);
        }

        /// <summary>The handle's share of the bar, kept within 0..1.</summary>
        public float size
        {
            get { return mSize; }
            set { mSize = Clamp01(value); }
        }

        /// <summary>Number of distinct positions; 0 (or 1) means any position.</summary>
        public int numberOfSteps
        {
            get { return mNumberOfSteps; }
            set
            {
                float before = this.value;
                mNumberOfSteps = value < 0 ? 0 : value;
                float after = this.value;
                if (before != after) mOnValueChanged.Invoke(after);
            }
        }

        float Snap(float v)
        {
            if (mNumberOfSteps > 1) return (float)System.Math.Round(v * (mNumberOfSteps - 1)) / (mNumberOfSteps - 1);
            return v;
        }

        static float Clamp01(float v) { return v < 0f ? 0f : v > 1f ? 1f : v; }

        bool Vertical { get { return mDirection == Direction.BottomToTop || mDirection == Direction.TopToBottom; } }
        bool Reversed { get { return mDirection == Direction.RightToLeft || mDirection == Direction.TopToBottom; } }

        /// <summary>Lets a drag start at once (no drag threshold), as the scripts call it for their scroll views.</summary>
        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            eventData.useDragThreshold = false;
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        /// <summary>Moves the value by the pointer's movement along the bar, relative to the bar's free length.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            RectTransform rt = transform as RectTransform;
            if (rt == null) return;
            Rect r = rt.rect;
            float length = (Vertical ? r.height : r.width) * (1f - mSize);
            if (length <= 0f) return;
            float moved = (Vertical ? eventData.delta.y : eventData.delta.x) / length;
            value = mValue + (Reversed ? -moved : moved);
        }
    }
}
