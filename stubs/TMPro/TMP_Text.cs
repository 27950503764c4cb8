// Stand-in for TextMesh Pro's TMPro.TMP_Text: the base of the TMP texts; holds the string, size, alignment and colour
// (alpha is the colour's alpha). No mesh is built: sizes are measured as Unity UI's Text stand-in measures them, and
// the rendered size is the preferred size.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        string m_Text = "";
        float m_FontSize = 36f;
        TextAlignmentOptions m_Alignment = TextAlignmentOptions.TopLeft;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public float fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public TextAlignmentOptions alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        public float alpha
        {
            get { return color.a; }
            set
            {
                Color newColor = color;
                newColor.a = value;
                color = newColor;
            }
        }

        public float preferredWidth
        {
            get { return GetPreferredValues().x; }
        }

        public float preferredHeight
        {
            get { return GetPreferredValues().y; }
        }

        public float renderedWidth
        {
            get { return GetRenderedValues().x; }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public Vector2 GetPreferredValues()
        {
            return Text.MeasureText(m_Text, m_FontSize);
        }

        public Vector2 GetRenderedValues()
        {
            return GetPreferredValues();
        }

        /// <summary>
        /// No mesh is kept, so the sizes above are always up to date and there is nothing to rebuild.
        /// </summary>
        public void ForceMeshUpdate()
        {
        }
    }
}
