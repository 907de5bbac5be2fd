// Engine stand-in (UI part): the base of the controls that can be interacted with and selected.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>The sprites a control shows in its states (kept, not drawn).</summary>
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite selectedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour,
        IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler,
        ISelectHandler, IDeselectHandler
    {
        bool mInteractable = true;
        Graphic mTargetGraphic;
        SpriteState mSpriteState;

        public Selectable() { }

        /// <summary>Whether the control reacts to input; turning it off drops the selection if it had it.</summary>
        public bool interactable
        {
            get { return mInteractable; }
            set
            {
                if (mInteractable == value) return;
                mInteractable = value;
                if (!value && gameObject != null)
                {
                    EventSystem es = EventSystem.current;
                    if (es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
                }
            }
        }

        /// <summary>The graphic that shows the control's state.</summary>
        public Graphic targetGraphic
        {
            get { return mTargetGraphic; }
            set { mTargetGraphic = value; }
        }

        /// <summary>The target graphic as an image; without a target, the image on the control's own object.</summary>
        public Image image
        {
            get
            {
                Image img = mTargetGraphic as Image;
                if (img != null) return img;
                if (mTargetGraphic == null && gameObject != null)
                {
                    img = gameObject.GetComponent<Image>();
                    if (img != null) mTargetGraphic = img;
                }
                return img;
            }
            set { mTargetGraphic = value; }
        }

        public SpriteState spriteState
        {
            get { return mSpriteState; }
            set { mSpriteState = value; }
        }

        protected bool isPointerInside { get; set; }
        protected bool isPointerDown { get; set; }
        protected bool hasSelection { get; set; }

        /// <summary>Interactable itself, and no canvas group above it says otherwise.</summary>
        public virtual bool IsInteractable()
        {
            return mInteractable && UIHelper.GroupsAllow(gameObject, false);
        }

        /// <summary>Makes this control the event system's selection.</summary>
        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable())
            {
                EventSystem es = EventSystem.current;
                if (es != null) es.SetSelectedGameObject(gameObject, eventData);
            }
            isPointerDown = true;
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; }
        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; }

        protected override void OnDisable()
        {
            isPointerInside = false;
            isPointerDown = false;
            hasSelection = false;
            base.OnDisable();
        }
    }
}
