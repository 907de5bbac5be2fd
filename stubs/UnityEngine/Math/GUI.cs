// Part of the engine stand-in (UnityEngine): the immediate-mode GUI calls; nothing is drawn and no control is ever clicked.
namespace UnityEngine
{
    public static class GUI
    {
        private static GUISkin s_Skin;

        public static GUISkin skin
        {
            get
            {
                if (s_Skin == null)
                {
                    s_Skin = new GUISkin();
                }
                return s_Skin;
            }
            set { s_Skin = value; }
        }

        public static Color color { get; set; } = Color.white;

        public static Color backgroundColor { get; set; } = Color.white;

        public static Color contentColor { get; set; } = Color.white;

        public static bool enabled { get; set; } = true;

        public static bool changed { get; set; }

        public static int depth { get; set; }

        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        public static void Label(Rect position, GUIContent content)
        {
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
        }

        public static void Box(Rect position, string text)
        {
        }

        public static void Box(Rect position, GUIContent content)
        {
        }

        public static bool Button(Rect position, string text)
        {
            return false;
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return false;
        }

        public static bool Button(Rect position, GUIContent content)
        {
            return false;
        }

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            return false;
        }
    }

    public sealed class GUILayoutOption
    {
        internal enum Type
        {
            FixedWidth,
            FixedHeight,
            MinWidth,
            MaxWidth,
            MinHeight,
            MaxHeight,
            StretchWidth,
            StretchHeight
        }

        internal readonly Type type;
        internal readonly object value;

        internal GUILayoutOption(Type type, object value)
        {
            this.type = type;
            this.value = value;
        }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options)
        {
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void Label(GUIContent content, params GUILayoutOption[] options)
        {
        }

        public static void Box(string text, params GUILayoutOption[] options)
        {
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return false;
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return false;
        }

        public static bool Button(GUIContent content, params GUILayoutOption[] options)
        {
            return false;
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption(GUILayoutOption.Type.FixedWidth, width);
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption(GUILayoutOption.Type.FixedHeight, height);
        }

        public static GUILayoutOption MinWidth(float minWidth)
        {
            return new GUILayoutOption(GUILayoutOption.Type.MinWidth, minWidth);
        }

        public static GUILayoutOption MaxWidth(float maxWidth)
        {
            return new GUILayoutOption(GUILayoutOption.Type.MaxWidth, maxWidth);
        }

        public static GUILayoutOption ExpandWidth(bool expand)
        {
            return new GUILayoutOption(GUILayoutOption.Type.StretchWidth, expand ? 1 : 0);
        }

        public static GUILayoutOption ExpandHeight(bool expand)
        {
            return new GUILayoutOption(GUILayoutOption.Type.StretchHeight, expand ? 1 : 0);
        }
    }
}
