// Engine stand-in (UI part): the event system: the selected object and raycasts into the UI.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Keeps the selected object and raycasts into the UI. Pointer input itself is fed by the
    /// host (EngineHost) through ExecuteEvents, so this component has no Update of its own.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> sSystems = new List<EventSystem>();
        static EventSystem sDetached;

        GameObject mCurrentSelected;
        bool mSelecting;

        public GameObject firstSelectedGameObject;
        public bool sendNavigationEvents = true;
        public int pixelDragThreshold = 10;

        public EventSystem() { }

        /// <summary>
        /// The event system in use: the most recently set or enabled one. When the scene has
        /// none, a detached one (on no object) stands in, so callers never get null.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                sSystems.RemoveAll(s => s == null);
                if (sSystems.Count > 0) return sSystems[0];
                if (sDetached == null) sDetached = new EventSystem();
                return sDetached;
            }
            set
            {
                if (value == null) return;
                sSystems.Remove(value);
                sSystems.Insert(0, value);
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return mCurrentSelected == null ? null : mCurrentSelected; }
        }

        public bool alreadySelecting { get { return mSelecting; } }

        public bool isFocused { get { return true; } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        /// <summary>Sends Deselect to the old selection and Select to the new one.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (mSelecting)
            {
                Debug.LogError("Attempting to select " + (selected != null ? selected.name : "null") + " while already selecting an object.");
                return;
            }
            if (pointer == null) pointer = new BaseEventData(this);
            if (selected == mCurrentSelected) return;
            mSelecting = true;
            try
            {
                ExecuteEvents.Execute(mCurrentSelected, pointer, ExecuteEvents.deselectHandler);
                mCurrentSelected = selected;
                ExecuteEvents.Execute(mCurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                mSelecting = false;
            }
        }

        /// <summary>
        /// Fills the list with the UI objects under the event's position, topmost first, from
        /// every enabled raycaster. When the scene has no raycaster, every root canvas is searched
        /// as if it had one.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<BaseRaycaster> modules = BaseRaycaster.Active();
            if (modules.Count > 0)
            {
                foreach (BaseRaycaster module in modules)
                    module.Raycast(eventData, raycastResults);
            }
            else
            {
                foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
                {
                    if (!canvas.isRootCanvas) continue;
                    UI.GraphicRaycaster.RaycastCanvas(canvas, null, eventData, raycastResults);
                }
            }
            raycastResults.Sort(CompareHits);
        }

        static int CompareHits(RaycastResult a, RaycastResult b)
        {
            if (a.sortingLayer != b.sortingLayer) return b.sortingLayer.CompareTo(a.sortingLayer);
            if (a.sortingOrder != b.sortingOrder) return b.sortingOrder.CompareTo(a.sortingOrder);
            if (a.depth != b.depth) return b.depth.CompareTo(a.depth);
            if (a.distance != b.distance) return a.distance.CompareTo(b.distance);
            return a.index.CompareTo(b.index);
        }

        /// <summary>Whether the mouse pointer is over a UI object.</summary>
        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }

        public bool IsPointerOverGameObject(int pointerId)
        {
            PointerEventData data = new PointerEventData(this);
            data.pointerId = pointerId;
            Vector3 mouse = Input.mousePosition;
            data.position = new Vector2(mouse.x, mouse.y);
            List<RaycastResult> hits = new List<RaycastResult>();
            RaycastAll(data, hits);
            return hits.Count > 0;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            sSystems.Remove(this);
            sSystems.Add(this);
        }

        protected override void OnDisable()
        {
            sSystems.Remove(this);
            base.OnDisable();
        }

        public override string ToString()
        {
            return "EventSystem (selected: " + (currentSelectedGameObject != null ? currentSelectedGameObject.name : "none") + ")";
        }
    }
}
