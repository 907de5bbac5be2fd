// Engine stand-in (UI part): an on/off control, optionally one of a group of which one is on.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition { None = 0, Fade = 1 }

        public class ToggleEvent : UnityEvent<bool>
        {
            public ToggleEvent() { }
        }

        public ToggleTransition toggleTransition = ToggleTransition.Fade;

        /// <summary>The mark shown while the toggle is on; its renderer alpha follows isOn.</summary>
        public Graphic graphic;

        public ToggleEvent onValueChanged = new ToggleEvent();

        ToggleGroup mGroup;
        bool mIsOn;

        public Toggle() { }

        public ToggleGroup group
        {
            get { return mGroup; }
            set
            {
                if (mGroup == value) return;
                if (mGroup != null) mGroup.UnregisterToggle(this);
                mGroup = value;
                if (mGroup != null && IsActive())
                {
                    mGroup.RegisterToggle(this);
                    if (mIsOn) mGroup.NotifyToggleOn(this);
                }
            }
        }

        /// <summary>
        /// Setting a new value turns the others of the group off (when it turns on), then invokes
        /// onValueChanged. Setting the value it already has does nothing. The last toggle on in a
        /// group that does not allow switching off stays on.
        /// </summary>
        public bool isOn
        {
            get { return mIsOn; }
            set { Set(value, true); }
        }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        void Set(bool value, bool sendCallback)
        {
            if (mIsOn == value) return;
            bool inGroup = mGroup != null && mGroup.isActiveAndEnabled && IsActive();
            if (!value && inGroup && !mGroup.allowSwitchOff && !mGroup.AnyOtherOn(this)) return;
            mIsOn = value;
            if (mIsOn && inGroup) mGroup.NotifyToggleOn(this, sendCallback);
            ShowMark();
            if (sendCallback) onValueChanged.Invoke(mIsOn);
        }

        void ShowMark()
        {
            if (graphic == null) return;
            graphic.CrossFadeAlpha(mIsOn ? 1f : 0f, 0f, true);
        }

        /// <summary>A click turns the toggle on when its group does not allow switching off, otherwise flips it.</summary>
        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            if (mGroup != null && mGroup.isActiveAndEnabled && !mGroup.allowSwitchOff) isOn = true;
            else isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (mGroup != null)
            {
                mGroup.RegisterToggle(this);
                if (mIsOn && mGroup.isActiveAndEnabled) mGroup.NotifyToggleOn(this, false);
            }
            ShowMark();
        }

        protected override void OnDisable()
        {
            if (mGroup != null) mGroup.UnregisterToggle(this);
            base.OnDisable();
        }
    }
}
