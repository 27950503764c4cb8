// Stand-in for Unity UI's Text: holds its string, font, size and alignment. No font is rasterised, so the
// preferred size is worked out as if every character took half the font size in width and one line took the font
// size in height (rich-text tags take no room).
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        static readonly Regex s_RichTextTag = new Regex("<[^>]*>");

        Font m_Font;
        string m_Text = "";
        int m_FontSize = 14;
        TextAnchor m_Alignment = TextAnchor.UpperLeft;
        int m_ResizeTextMaxSize = 40;

        /// <summary>
        /// A new string marks the vertices dirty, as the engine does, so a subclass can react to it.
        /// </summary>
        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? "";
                if (m_Text == newText)
                {
                    return;
                }
                m_Text = newText;
                SetVerticesDirty();
            }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        public int resizeTextMaxSize
        {
            get { return m_ResizeTextMaxSize; }
            set { m_ResizeTextMaxSize = value; }
        }

        public virtual float preferredWidth
        {
            get { return MeasureText(m_Text, m_FontSize).x; }
        }

        public virtual float preferredHeight
        {
            get { return MeasureText(m_Text, m_FontSize).y; }
        }

        /// <summary>
        /// The size a string takes at a font size: the longest line's characters at half the font size each, and one
        /// font size a line. TextMeshPro's stand-in measures the same way.
        /// </summary>
        internal static Vector2 MeasureText(string value, float size)
        {
            if (string.IsNullOrEmpty(value))
            {
                return Vector2.zero;
            }

            string[] lines = s_RichTextTag.Replace(value, "").Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Mathf.Max(longest, line.Length);
            }
            return new Vector2(longest * size * 0.5f, lines.Length * size);
        }
    }
}
