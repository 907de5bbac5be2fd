// Engine stand-in (UI part): the data handed to input event handlers, and raycast hits.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual bool used { get { return m_Used; } }
        public virtual void Use() { m_Used = true; }
        public virtual void Reset() { m_Used = false; }
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem mEventSystem;
        GameObject mSelected;

        public BaseEventData(EventSystem eventSystem)
        {
            mEventSystem = eventSystem;
        }

        /// <summary>The event system the data came from (may be null when none was given).</summary>
        internal EventSystem eventSystem { get { return mEventSystem; } }

        /// <summary>The selected object of the event system; without one, a value kept on the data.</summary>
        public GameObject selectedObject
        {
            // Without an event system, this stub keeps the selection on the data itself, whereas
            // Unity always reads and sets it through the event system and throws when there is
            // none.
            get { return mEventSystem != null ? mEventSystem.currentSelectedGameObject : mSelected; }
            set
            {
                if (mEventSystem != null) mEventSystem.SetSelectedGameObject(value, this);
                else mSelected = value;
            }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            eligibleForClick = false;
            pointerId = -1;
            position = Vector2.zero;
            delta = Vector2.zero;
            pressPosition = Vector2.zero;
            clickTime = 0f;
            clickCount = 0;
            scrollDelta = Vector2.zero;
            useDragThreshold = true;
            dragging = false;
            button = InputButton.Left;
        }

        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; private set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public Vector2 scrollDelta { get; set; }
        public bool useDragThreshold { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }

        GameObject mPointerPress;

        /// <summary>The object that got the press; setting a new one remembers the old one in lastPress.</summary>
        public GameObject pointerPress
        {
            get { return mPointerPress; }
            set
            {
                if (mPointerPress == value) return;
                lastPress = mPointerPress;
                mPointerPress = value;
            }
        }

        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
        public bool IsScrolling() { return scrollDelta.sqrMagnitude > 0f; }

        /// <summary>
        /// The text names only the id, position, press and drag, unlike Unity's, which lists many
        /// more fields over several lines.
        /// </summary>
        public override string ToString()
        {
            return "PointerEventData(id " + pointerId + ", position " + position + ", press " + (pointerPress != null ? pointerPress.name : "none")
                + ", drag " + (pointerDrag != null ? pointerDrag.name : "none") + ")";
        }
    }

    /// <summary>One hit of a raycast into the UI.</summary>
    public struct RaycastResult
    {
        GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } set { mGameObject = value; } }
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;

        public bool isValid { get { return module != null && mGameObject != null; } }

        public void Clear()
        {
            mGameObject = null;
            module = null;
            distance = 0f;
            index = 0f;
            depth = 0;
            sortingLayer = 0;
            sortingOrder = 0;
            worldPosition = Vector3.zero;
            worldNormal = Vector3.up;
            screenPosition = Vector2.zero;
        }

        /// <summary>
        /// This gives only the object's name and depth, unlike Unity's, which also lists the
        /// module, distance, index, positions and normal.
        /// </summary>
        public override string ToString()
        {
            return "RaycastResult(" + (mGameObject != null ? mGameObject.name : "none") + ", depth " + depth + ")";
        }
    }
}
