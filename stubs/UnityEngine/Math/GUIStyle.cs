// Part of the engine stand-in (UnityEngine): immediate-mode GUI styles, skin and content (nothing is drawn).
using System;

namespace UnityEngine
{
    public class GUIContent
    {
        private static readonly GUIContent s_None = new GUIContent("");

        public GUIContent()
        {
            text = "";
            tooltip = "";
        }

        public GUIContent(string text)
        {
            this.text = text ?? "";
            tooltip = "";
        }

        public GUIContent(string text, string tooltip)
        {
            this.text = text ?? "";
            this.tooltip = tooltip ?? "";
        }

        public GUIContent(GUIContent src)
        {
            text = src == null ? "" : src.text;
            tooltip = src == null ? "" : src.tooltip;
        }

        public static GUIContent none { get { return s_None; } }

        public string text { get; set; }

        public string tooltip { get; set; }

        public override string ToString()
        {
            return text ?? "";
        }
    }

    public class GUIStyleState
    {
        public GUIStyleState()
        {
            textColor = Color.black;
        }

        public Color textColor { get; set; }

        internal GUIStyleState Copy()
        {
            GUIStyleState copy = new GUIStyleState();
            copy.textColor = textColor;
            return copy;
        }
    }

    public class GUIStyle
    {
        private const int DefaultFontSize = 13;

        public GUIStyle()
        {
            name = "";
            normal = new GUIStyleState();
            hover = new GUIStyleState();
            active = new GUIStyleState();
            focused = new GUIStyleState();
            alignment = TextAnchor.UpperLeft;
            fontStyle = FontStyle.Normal;
        }

        public GUIStyle(GUIStyle other) : this()
        {
            if (other == null)
            {
                return;
            }
            name = other.name;
            normal = other.normal.Copy();
            hover = other.hover.Copy();
            active = other.active.Copy();
            focused = other.focused.Copy();
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            richText = other.richText;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
        }

        public static GUIStyle none { get { return new GUIStyle(); } }

        public string name { get; set; }

        public GUIStyleState normal { get; set; }

        public GUIStyleState hover { get; set; }

        public GUIStyleState active { get; set; }

        public GUIStyleState focused { get; set; }

        public int fontSize { get; set; }

        public FontStyle fontStyle { get; set; }

        public TextAnchor alignment { get; set; }

        public bool wordWrap { get; set; }

        public bool richText { get; set; }

        public float fixedWidth { get; set; }

        public float fixedHeight { get; set; }

        public float lineHeight
        {
            get { return (float)Math.Round(EffectiveFontSize * 1.15f); }
        }

        private int EffectiveFontSize
        {
            get { return fontSize > 0 ? fontSize : DefaultFontSize; }
        }

        /// <summary>
        /// Unity measures with the font's glyphs, but this stub estimates instead. Width is the
        /// longest line's characters × font size × 0.55, rounded up. Height is lineHeight (font
        /// size × 1.15, rounded) for each line. So "abc\nde" at the default 13 gives 22 wide by 30
        /// high.
        /// </summary>
        public Vector2 CalcSize(GUIContent content)
        {
            string text = content == null ? "" : (content.text ?? "");
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            float width = (float)Math.Ceiling(longest * EffectiveFontSize * 0.55f);
            float height = lineHeight * lines.Length;
            if (fixedWidth > 0f)
            {
                width = fixedWidth;
            }
            if (fixedHeight > 0f)
            {
                height = fixedHeight;
            }
            return new Vector2(width, height);
        }

        /// <summary>
        /// Wrapping is estimated too, unlike Unity's word-by-word layout: the unwrapped height is
        /// multiplied by how many widths the text spans, rounded up, so a size of 44 in a width of
        /// 20 gives 3 × 15 = 45.
        /// </summary>
        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0f)
            {
                return fixedHeight;
            }
            Vector2 size = CalcSize(content);
            if (!wordWrap || width <= 0f || size.x <= width)
            {
                return size.y;
            }
            return (float)Math.Ceiling(size.x / width) * size.y;
        }

        public override string ToString()
        {
            return "GUIStyle '" + name + "'";
        }
    }

    public sealed class GUISkin
    {
        public GUISkin()
        {
            label = CreateStyle("label", true);
            button = CreateStyle("button", false);
            box = CreateStyle("box", false);
            textField = CreateStyle("textfield", false);
            button.alignment = TextAnchor.MiddleCenter;
            box.alignment = TextAnchor.UpperCenter;
        }

        private static GUIStyle CreateStyle(string name, bool wordWrap)
        {
            GUIStyle style = new GUIStyle();
            style.name = name;
            style.wordWrap = wordWrap;
            style.normal.textColor = new Color(0.9f, 0.9f, 0.9f, 1f);
            return style;
        }

        public GUIStyle label { get; set; }

        public GUIStyle button { get; set; }

        public GUIStyle box { get; set; }

        public GUIStyle textField { get; set; }
    }
}
