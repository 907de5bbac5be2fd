/*
 * Lets a UI image be dragged by showing a copy of it that follows the mouse, and reports each drag
 * stage through events. When a drag begins, a new image object is built under Core.UI with the
 * dragged image's sprite, position, scale and size. Every drag frame moves that copy to the mouse.
 * The end of the drag fires the end event first, then clears IsDrop and destroys the copy.
 * Listeners receive this component, so they can read the Object payload and the IsDrop flag.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Components
{
    public class DragImageComponent : MonoBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private RectTransform mTransform;
        private Vector2 mPosition;
        private Canvas mCanvas;
        /// <summary>
        /// Cleared after the end-drag listeners have run, so they can still read what was set
        /// during the drag.
        /// </summary>
        private bool mIsDrop;
        private object mObject;
        /// <summary>
        /// The floating copy that exists only between OnBeginDrag and OnEndDrag.
        /// </summary>
        private Image mImage;

        /// <summary>
        /// Each event starts with an empty delegate, so it can be invoked without a null check.
        /// </summary>
        public event Action<DragImageComponent, PointerEventData> OnInitializePotentialDragLisenter = delegate { };
        public event Action<DragImageComponent, PointerEventData> OnBeginDragLisenter = delegate { };
        public event Action<DragImageComponent, PointerEventData> OnDragLisenter = delegate { };
        public event Action<DragImageComponent, PointerEventData> OnEndDragLisenter = delegate { };

        public void Awake()
        {
            mTransform = GetComponent<RectTransform>();
            mCanvas = Core.UI.GetComponent<Canvas>();

            var cg = gameObject.AddComponent<CanvasGroup>();
        }

        /// <summary>
        /// Awake takes this from Core.UI, and the setter can replace it; the mouse position is
        /// converted through this canvas and its world camera.
        /// </summary>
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

        public void OnBeginDrag(PointerEventData evt)
        {
            // The object being dragged must carry an Image, because its sprite and rect are
            // copied.
            var image = evt.pointerDrag.GetComponent<Image>();

            var go = new GameObject("DragImage");
            go.transform.SetParent(Core.UI.transform);
            var canvasGroupe = go.AddComponent<CanvasGroup>();
            // The copy must not block raycasts, or it would sit under the pointer and hide drop
            // targets from the event system.
            canvasGroupe.blocksRaycasts = false;

            mImage = go.AddComponent<Image>();
            mImage.sprite = image.sprite;
            mImage.rectTransform.localPosition = image.rectTransform.localPosition;
            mImage.rectTransform.localScale = image.rectTransform.localScale;
            mImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, image.rectTransform.sizeDelta.x);
            mImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, image.rectTransform.sizeDelta.y);
            mImage.gameObject.SetActive(true);

            // The mouse screen point becomes a point local to the canvas and is then turned back
            // into world space, which places the copy under the cursor.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                 mCanvas.transform as RectTransform,
                 Input.mousePosition,
                 mCanvas.worldCamera, out mPosition);

            mImage.transform.position = mCanvas.transform.TransformPoint(mPosition);

            OnBeginDragLisenter(this, evt);
        }

        public void OnDrag(PointerEventData evt)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                 mCanvas.transform as RectTransform,
                 Input.mousePosition,
                 mCanvas.worldCamera, out mPosition);

            var pos = mCanvas.transform.TransformPoint(mPosition);
            mImage.transform.position = mCanvas.transform.TransformPoint(mPosition);

            OnDragLisenter(this, evt);
        }

        public void OnEndDrag(PointerEventData evt)
        {
            // Listeners run before IsDrop is reset and before the copy is destroyed.
            OnEndDragLisenter(this, evt);
            mIsDrop = false;
            GameObject.Destroy(mImage.gameObject);
        }

        /// <summary>
        /// Replaces every event with a fresh empty delegate and drops the payload, so a reused
        /// instance keeps no earlier listeners.
        /// </summary>
        public void ResetSubscription() {
            mObject = null;
            OnInitializePotentialDragLisenter = delegate { };
            OnBeginDragLisenter = delegate { };
            OnDragLisenter = delegate { };
            OnEndDragLisenter = delegate { };
        }
    }
}
