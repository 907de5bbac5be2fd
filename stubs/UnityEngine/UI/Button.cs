// Engine stand-in (UI part): a button: a click invokes onClick.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
            public ButtonClickedEvent() { }
        }

        ButtonClickedEvent mOnClick = new ButtonClickedEvent();

        public Button() { }

        public ButtonClickedEvent onClick
        {
            get { return mOnClick; }
            set { mOnClick = value; }
        }

        /// <summary>Invokes onClick when the button is active and interactable.</summary>
        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            mOnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        /// <summary>
        /// A submit here only invokes onClick, unlike Unity, which also shows the button's pressed
        /// state for a moment afterwards.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }
}
