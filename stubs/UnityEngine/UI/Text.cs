// Engine stand-in (UI part): a text label; its preferred size is estimated from the text, nothing is drawn.
using System.Globalization;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        static readonly Regex sRichTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

        string mText = "";
        Font mFont;
        int mFontSize = 14;
        TextAnchor mAlignment = TextAnchor.UpperLeft;
        bool mRichText = true;
        bool mBestFit;
        float mLineSpacing = 1f;

        public Text() { }

        /// <summary>The shown text; null is kept as an empty string.</summary>
        public virtual string text
        {
            get { return mText; }
            set { mText = value ?? ""; }
        }

        public Font font { get { return mFont; } set { mFont = value; } }
        public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
        public TextAnchor alignment { get { return mAlignment; } set { mAlignment = value; } }
        public bool supportRichText { get { return mRichText; } set { mRichText = value; } }
        public bool resizeTextForBestFit { get { return mBestFit; } set { mBestFit = value; } }
        public float lineSpacing { get { return mLineSpacing; } set { mLineSpacing = value; } }

        /// <summary>The text as shown: rich-text tags removed when rich text is on.</summary>
        string Visible()
        {
            return mRichText ? sRichTag.Replace(mText, "") : mText;
        }

        /// <summary>Estimated width of one line: about half the font size for narrow (Latin) characters, the full size for wide ones, none for combining marks.</summary>
        float LineWidth(string line)
        {
            float w = 0f;
            foreach (char c in line)
            {
                UnicodeCategory cat = char.GetUnicodeCategory(c);
                if (cat == UnicodeCategory.NonSpacingMark || cat == UnicodeCategory.EnclosingMark || cat == UnicodeCategory.Format || c == '\r') continue;
                w += c < 0x0370 ? 0.55f : (c >= 0x0E00 && c <= 0x0E7F ? 0.6f : 1f);
            }
            return w * mFontSize;
        }

        /// <summary>Estimated width of the longest line, unwrapped.</summary>
        public virtual float preferredWidth
        {
            get
            {
                float max = 0f;
                foreach (string line in Visible().Split('\n'))
                {
                    float w = LineWidth(line);
                    if (w > max) max = w;
                }
                return max;
            }
        }

        /// <summary>Estimated height: the line count, with lines wrapped at the element's width, times the line height.</summary>
        public virtual float preferredHeight
        {
            get
            {
                if (mText.Length == 0) return 0f;
                float width = gameObject != null ? rectTransform.rect.width : 0f;
                int lines = 0;
                foreach (string line in Visible().Split('\n'))
                {
                    float w = LineWidth(line);
                    lines += width > 0f && w > width ? (int)System.Math.Ceiling(w / width) : 1;
                }
                return lines * mFontSize * 1.15f * mLineSpacing;
            }
        }
    }
}
