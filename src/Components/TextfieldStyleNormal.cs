/*
 * Wraps a child InputField named Input, found in Awake, exposing its text and a Clear that sets it
 * empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Components {
    public class TextfieldStyleNormal : MonoBehaviour
    {
        private InputField mInput;

        private void Awake()
        {
            mInput = transform.Find("Input").GetComponent<InputField>();
        }

        public string text
        {
            get { return mInput.text; }
            set { mInput.text = value; }
        }

        public void Clear() {
            mInput.text = string.Empty;
        }
    }
}
