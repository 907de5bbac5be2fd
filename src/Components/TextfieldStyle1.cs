/*
 * Wraps a text input that has a status icon. Awake caches the Input field and the IconAlert image
 * by child path. The text property reads and writes the input. Clear empties it and hides the
 * icon; AlertSuccess and AlertError show the icon with a sprite looked up by name, and AlertNormal
 * hides it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Components {
    class TextfieldStyle1 : MonoBehaviour
    {
        private Image mIcon;
        private InputField mInput;

        private void Awake()
        {
            // Both child objects must exist, or Awake throws.
            mIcon = transform.Find("IconAlert").GetComponent<Image>();
            mInput = transform.Find("Input").GetComponent<InputField>();
        }

        public string text
        {
            get { return mInput.text; }
            set { mInput.text = value; }
        }

        public void Clear() {
            mInput.text = string.Empty;
            mIcon.gameObject.SetActive(false);
        }

        public void AlertNormal() {
            mIcon.gameObject.SetActive(false);
        }

        public void AlertSuccess()
        {
            mIcon.gameObject.SetActive(true);
            mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("icon_check");
        }

        public void AlertError()
        {
            mIcon.gameObject.SetActive(true);
            mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("icon_x");
        }
    }
}
