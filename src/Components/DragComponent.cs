/*
 * Makes a UI element follow the pointer while it is dragged and forwards each drag phase to
 * subscribers through four events. Only one drag is followed at a time: the PointerEventData that
 * began it is kept, and callbacks carrying any other pointer are ignored. While dragging, the
 * element's CanvasGroup stops blocking raycasts, so elements under it, such as those with
 * DragEnterComponent, receive enter and exit calls that carry the dragged object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Components
{
    public class DragComponent : MonoBehaviour,
        IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Each event starts with an empty handler so it can be raised without a null check;
        /// ResetSubscription restores that state.
        /// </summary>
        public event Action<DragComponent,PointerEventData> OnInitializePotentialDragLisenter = (DragComponent a, PointerEventData b) => { };
        public event Action<DragComponent, PointerEventData> OnBeginDragLisenter = (DragComponent a, PointerEventData b) => { };
        public event Action<DragComponent, PointerEventData> OnDragLisenter = (DragComponent a, PointerEventData b) => { };
        public event Action<DragComponent, PointerEventData> OnEndDragLisenter = (DragComponent a, PointerEventData b) => { };

        public void Awake()
        {
            // Needs Core.UI to have been found by Core.Awake and to hold a Canvas. A CanvasGroup
            // is added here rather than looked up.
            mTransform = GetComponent<RectTransform>();
            mCanvas = Core.UI.GetComponent<Canvas>();
            mCanvasGroup = this.gameObject.AddComponent<CanvasGroup>();
            mCanvasGroup.blocksRaycasts = true;
        }

        public Canvas Canvas
        {
            get { return mCanvas; }
            set { mCanvas = value; }
        }

        public bool IsDrop
        {
            get { return mIsDrop; }
            set { mIsDrop = value; }
        }

        public object Object
        {
            get { return mObject; }
            set { mObject = value; }
        }

        public void OnInitializePotentialDrag(PointerEventData evt)
        {
            OnInitializePotentialDragLisenter(this, evt);
        }

        /// <summary>
        /// A drag already in progress keeps control, so a second pointer cannot take over.
        /// </summary>
        public void OnBeginDrag(PointerEventData evt)
        {
            if (mSelect != null)
            {
                return;
            }

            mSelect = evt;
            // Raycast blocking is turned off when the drag begins; it is restored only in OnEndDrag.
            mCanvasGroup.blocksRaycasts = false;
            OnBeginDragLisenter(this, evt);
        }

        public void OnDrag(PointerEventData evt)
        {
            if (mSelect != evt)
            {
                return;
            }

            // The pointer's screen position is mapped to a local point of the canvas rectangle
            // through the canvas camera, then back to world space, so the element sits under the
            // pointer at any canvas scale.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                mCanvas.transform as RectTransform, mSelect.position, mCanvas.worldCamera, out mPosition);

            Vector3 worldPoint = mCanvas.transform.TransformPoint(mPosition);

            mTransform.position = worldPoint;

            OnDragLisenter(this, evt);
        }

        public void OnEndDrag(PointerEventData evt)
        {
            if (mSelect != evt)
            {
                return;
            }

            // Clearing mSelect lets the next drag begin. IsDrop is reset only after the end
            // listeners run, so they can still read a value set during this drag.
            mSelect = null;

            mCanvasGroup.blocksRaycasts = true;

            OnEndDragLisenter(this, evt);

            mIsDrop = false;
        }

        /// <summary>
        /// Drops every subscriber by replacing each event with an empty handler, and forgets the
        /// current drag and payload.
        /// </summary>
        public void ResetSubscription()
        {
            mSelect = null;
            mObject = null;
            OnInitializePotentialDragLisenter = (a, b) => { };
            OnBeginDragLisenter = (a, b) => { };
            OnDragLisenter = (a, b) => { };
            OnEndDragLisenter = (a, b) => { };
        }

        private RectTransform mTransform;
        private Vector2 mPosition;
        private Canvas mCanvas;
        private CanvasGroup mCanvasGroup;
        private PointerEventData mSelect;
        private bool mIsDrop;
        private object mObject;

    }
}

namespace Components
{
    /// <summary>
    /// Reports which dragged object enters or leaves this element; both listeners are optional.
    /// </summary>
    public class DragEnterComponent : MonoBehaviour,
        IPointerEnterHandler, IPointerExitHandler
    {
        public Action<GameObject> OnPointerEnterLisenter;
        public Action<GameObject> OnPointerExitLisenter;

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (OnPointerEnterLisenter == null)
            {
                return;
            }
            // Passes the object being dragged, which may be null.
            OnPointerEnterLisenter(eventData.pointerDrag);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (OnPointerExitLisenter == null)
            {
                return;
            }

            OnPointerExitLisenter(eventData.pointerDrag);
        }
    }
}
