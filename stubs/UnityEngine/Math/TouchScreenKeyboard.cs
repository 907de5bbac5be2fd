// Part of the engine stand-in (UnityEngine): the on-screen keyboard; with no touch screen none opens.
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        private string m_Text;

        private TouchScreenKeyboard(string text)
        {
            m_Text = text ?? "";
        }

        /// <summary>
        /// Always false here, so every Open call returns null, whereas Unity reports true on
        /// platforms that have a touch keyboard, such as Android and iOS.
        /// </summary>
        public static bool isSupported { get { return false; } }

        public static bool hideInput { get; set; }

        /// <summary>
        /// Always false here, whereas Unity reports whether its keyboard is on screen.
        /// </summary>
        public static bool visible { get { return false; } }

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public bool active { get; set; }

        public bool done { get; private set; }

        public bool wasCanceled { get; private set; }

        public static TouchScreenKeyboard Open(string text)
        {
            return Open(text, TouchScreenKeyboardType.Default, true, false, false, false, "");
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
        {
            return Open(text, keyboardType, true, false, false, false, "");
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection)
        {
            return Open(text, keyboardType, autocorrection, false, false, false, "");
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline)
        {
            return Open(text, keyboardType, autocorrection, multiline, false, false, "");
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
        {
            return Open(text, keyboardType, autocorrection, multiline, secure, false, "");
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert)
        {
            return Open(text, keyboardType, autocorrection, multiline, secure, alert, "");
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
        {
            if (!isSupported)
            {
                return null;
            }
            TouchScreenKeyboard keyboard = new TouchScreenKeyboard(text);
            keyboard.active = true;
            return keyboard;
        }
    }
}
