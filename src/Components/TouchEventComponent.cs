/*
 * Forwards Unity EventSystem pointer and drag callbacks to public events, passing itself and the
 * event data. Every event starts with an empty handler, so raising one needs no null check, and
 * ResetSubscription restores that state. Drags are tracked for one pointer at a time: OnBeginDrag
 * records the event data in mSelect, and OnDrag and OnEndDrag ignore any other pointer's data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using BaseGame;
using System;
using Game.CasualBundle;

namespace Components
{
    public class TouchEventComponent : MonoBehaviour,
    IInitializePotentialDragHandler,
    IPointerClickHandler,
    IPointerDownHandler,
    IPointerUpHandler,
    IBeginDragHandler,
    IDragHandler,
    IEndDragHandler
    {
        public event Action<TouchEventComponent, PointerEventData> OnInitializePotentialDragLisenter = (a, b) => { };
        public event Action<TouchEventComponent, PointerEventData> OnPointerClickLisenter = (a, b) => { };
        public event Action<TouchEventComponent, PointerEventData> OnPointerDownLisenter = (a, b) => { };
        public event Action<TouchEventComponent, PointerEventData> OnPointerUpLisenter = (a, b) => { };

        public event Action<TouchEventComponent, PointerEventData> OnBeginDragLisenter = (a, b) => { };
        public event Action<TouchEventComponent, PointerEventData> OnDragLisenter = (a, b) => { };
        public event Action<TouchEventComponent, PointerEventData> OnEndDragLisenter = (a, b) => { };

        /// <summary>
        /// Event data of the drag in progress; null when no drag is tracked.
        /// </summary>
        private PointerEventData 	mSelect;

        private RectTransform mTransform;
        private Canvas mCanvas;

        private bool mIsDrop;
        private object mObject;

        public Canvas Canvas
        {
            get { return mCanvas; }
            set { mCanvas = value; }
        }

        public void Awake()
        {
            mTransform = GetComponent<RectTransform>();
            mCanvas = Core.UI.GetComponent<Canvas>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnPointerClickLisenter(this, eventData);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            OnPointerDownLisenter(this, eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            OnPointerUpLisenter(this, eventData);
        }


        public void OnInitializePotentialDrag(PointerEventData evt)
        {
            OnInitializePotentialDragLisenter(this, evt);
        }

        public void OnBeginDrag(PointerEventData evt)
        {
            // A second pointer that begins a drag while one is tracked gets no begin-drag event.
            if(mSelect != null) return;

            this.mSelect = evt;
            OnBeginDragLisenter(this, evt);
        }

        public void OnDrag(PointerEventData evt)
        {
            // Reference comparison, so only the object that began the drag passes.
            if(mSelect != evt) return;
            OnDragLisenter(this, evt);
        }

        public void OnEndDrag(PointerEventData evt)
        {
            if(mSelect != evt) return;

            this.mSelect = null;
            OnEndDragLisenter(this, evt);
        }

        /// <summary>
        /// Forces an end: adopting evt as the tracked drag makes OnEndDrag accept it, clear
        /// tracking and notify listeners.
        /// </summary>
        public void ResetDrag(PointerEventData evt)
        {
            this.mSelect = evt;
            OnEndDrag(evt);
        }

        public void ResetSubscription()
        {
            // Clearing mSelect drops any drag in progress without an end-drag event.
            this.mSelect = null;
            
            this.OnInitializePotentialDragLisenter = (a, b) => { };
            this.OnPointerClickLisenter = (a, b) => { };
            this.OnPointerDownLisenter = (a, b) => { };
            this.OnPointerUpLisenter = (a, b) => { };
            this.OnBeginDragLisenter = (a, b) => { };
            this.OnDragLisenter = (a, b) => { };
            this.OnEndDragLisenter = (a, b) => { };

        }

        /// <summary>
        /// The Vector2 screen position converts with z set to 0.
        /// </summary>
        public Vector3 GetPositionFromScreen(PointerEventData evt)
        {
            return evt.position;
        }
    }
}
