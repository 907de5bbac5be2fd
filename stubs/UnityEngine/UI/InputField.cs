// Engine stand-in (UI part): a text entry field; the host types into it by setting text.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, ISubmitHandler
    {
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
        public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }

        public class SubmitEvent : UnityEvent<string>
        {
            public SubmitEvent() { }
        }

        public class OnChangeEvent : UnityEvent<string>
        {
            public OnChangeEvent() { }
        }

        SubmitEvent mOnEndEdit = new SubmitEvent();
        OnChangeEvent mOnValueChanged = new OnChangeEvent();
        string mText = "";
        int mCharacterLimit;
        ContentType mContentType = ContentType.Standard;
        LineType mLineType = LineType.SingleLine;
        Text mTextComponent;
        Graphic mPlaceholder;
        bool mFocused;

        public InputField() { }

        public SubmitEvent onEndEdit { get { return mOnEndEdit; } set { mOnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return mOnValueChanged; } set { mOnValueChanged = value; } }

        /// <summary>The entered text. Setting a different text (cut to characterLimit) shows it and invokes onValueChanged.</summary>
        public string text
        {
            get { return mText; }
            set { SetText(value, true); }
        }

        public void SetTextWithoutNotify(string value) { SetText(value, false); }

        void SetText(string value, bool sendCallback)
        {
            string v = value ?? "";
            // Only the character limit is applied here, unlike Unity, which also drops characters
            // that the content type does not accept.
            if (mCharacterLimit > 0 && v.Length > mCharacterLimit) v = v.Substring(0, mCharacterLimit);
            if (v == mText) return;
            mText = v;
            UpdateLabel();
            if (sendCallback) mOnValueChanged.Invoke(mText);
        }

        /// <summary>The longest text allowed; 0 means no limit. Lowering it cuts the current text.</summary>
        public int characterLimit
        {
            get { return mCharacterLimit; }
            set
            {
                mCharacterLimit = value < 0 ? 0 : value;
                if (mCharacterLimit > 0 && mText.Length > mCharacterLimit) SetText(mText, true);
            }
        }

        public ContentType contentType
        {
            get { return mContentType; }
            set { mContentType = value; UpdateLabel(); }
        }

        public LineType lineType { get { return mLineType; } set { mLineType = value; } }

        /// <summary>The label that shows the entered text (password fields show stars).</summary>
        public Text textComponent
        {
            get { return mTextComponent; }
            set { mTextComponent = value; UpdateLabel(); }
        }

        /// <summary>The graphic shown while the field is empty.</summary>
        public Graphic placeholder
        {
            get { return mPlaceholder; }
            set { mPlaceholder = value; UpdateLabel(); }
        }

        public bool isFocused { get { return mFocused; } }

        void UpdateLabel()
        {
            if (mTextComponent != null)
                mTextComponent.text = mContentType == ContentType.Password || mContentType == ContentType.Pin ? new string('*', mText.Length) : mText;
            if (mPlaceholder != null) mPlaceholder.enabled = mText.Length == 0;
        }

        /// <summary>Starts editing, when the field is active and interactable.</summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            // Focus starts at once in this stub, so isFocused is true as soon as this returns;
            // Unity waits until its next frame update before the field becomes focused.
            mFocused = true;
        }

        /// <summary>Ends editing: when the field was being edited, onEndEdit is invoked with its text.</summary>
        public void DeactivateInputField()
        {
            if (!mFocused) return;
            mFocused = false;
            mOnEndEdit.Invoke(mText);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (!mFocused) ActivateInputField();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
}
