// Part of the engine stand-in (UnityEngine): the immediate-mode GUI calls; GUILayout's labels and buttons stand as objects that the screen lists and a click presses, nothing else is drawn.
using System.Collections.Generic;
using UnityEngine.UI;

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

        /// <summary>
        /// Draws nothing here, unlike Unity, which draws the text in the rectangle; every GUI.Label
        /// and GUI.Box overload is empty alike.
        /// </summary>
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

        /// <summary>
        /// Always false here, whereas Unity answers true in the frame the button is clicked, so
        /// click branches never run; all four GUI.Button overloads do this.
        /// </summary>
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
        /// <summary>
        /// The style and layout options are ignored here, unlike Unity, which sizes and styles the
        /// label by them; only the text reaches GUIDrawn.
        /// </summary>
        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUIDrawn.Draw("Label", text);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUIDrawn.Draw("Label", text);
        }

        public static void Label(GUIContent content, params GUILayoutOption[] options)
        {
            GUIDrawn.Draw("Label", content.text);
        }

        /// <summary>
        /// Unlike Unity, no box is drawn or recorded.
        /// </summary>
        public static void Box(string text, params GUILayoutOption[] options)
        {
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUIDrawn.Draw("Button", text);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUIDrawn.Draw("Button", text);
        }

        public static bool Button(GUIContent content, params GUILayoutOption[] options)
        {
            return GUIDrawn.Draw("Button", content.text);
        }

        /// <summary>
        /// Groups and spaces do nothing here, whereas Unity lays out the controls after them, so
        /// the drawn objects stay one flat list.
        /// </summary>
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

    /// <summary>
    /// What the OnGUI calls of a frame drew with GUILayout: Label and Button objects with their texts, in the order
    /// drawn, under a root "OnGUI" (a canvas, so the screen lists it). A click on a Button object makes its
    /// GUILayout.Button call answer true once, on the next OnGUI call.
    /// </summary>
    static class GUIDrawn
    {
        static GameObject sRoot;
        static int sCount;
        static readonly HashSet<GameObject> sPressed = new HashSet<GameObject>();

        internal static void Begin() { sCount = 0; }

        /// <summary>Drops what this frame did not draw again (the root too when nothing was drawn).</summary>
        internal static void End()
        {
            if (sRoot == null) return;
            Trim();
            if (sCount == 0) Object.DestroyImmediate(sRoot);
        }

        static void Trim()
        {
            while (sRoot.transform.childCount > sCount) Object.DestroyImmediate(sRoot.transform.GetChild(sCount).gameObject);
        }

        internal static bool Draw(string kind, string text)
        {
            if (sRoot == null)
            {
                sRoot = new GameObject("OnGUI", typeof(RectTransform));
                sRoot.AddComponent<Canvas>();
            }
            Transform root = sRoot.transform;
            if (sCount < root.childCount && root.GetChild(sCount).name != kind) Trim();
            GameObject go;
            if (sCount < root.childCount) go = root.GetChild(sCount).gameObject;
            else
            {
                go = new GameObject(kind, typeof(RectTransform));
                go.transform.SetParent(root, false);
                go.AddComponent<Text>();
                if (kind == "Button") go.AddComponent<Button>().onClick.AddListener(() => sPressed.Add(go));
            }
            sCount++;
            go.GetComponent<Text>().text = text;
            return sPressed.Remove(go);
        }
    }
}
