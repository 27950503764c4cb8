// Stand-in for TextMesh Pro's TMPro.TMP_InputField: holds its text, shows it on its text component and shows the
// placeholder while it is empty; a change raises onValueChanged. No keyboard is read.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// No keyboard or caret is handled, so text changes only through its setter, which stores the
    /// string as given, without the character limit or content-type checks TMP_InputField applies.
    /// </summary>
    public class TMP_InputField : Selectable
    {
        TMP_Text m_TextComponent;
        Graphic m_Placeholder;
        string m_Text = "";
        readonly UnityEvent<string> m_OnValueChanged = new UnityEvent<string>();

        public UnityEvent<string> onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public TMP_Text textComponent
        {
            get
            {
                if (m_TextComponent == null)
                {
                    m_TextComponent = PlaceholderPart<TextMeshProUGUI>("Text");
                }
                return m_TextComponent;
            }
        }

        public Graphic placeholder
        {
            get
            {
                if (m_Placeholder == null)
                {
                    m_Placeholder = PlaceholderPart<TextMeshProUGUI>("Placeholder");
                }
                return m_Placeholder;
            }
        }

        public string text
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
                TMP_Text shownText = textComponent;
                if (shownText != null)
                {
                    shownText.text = m_Text;
                }
                Graphic emptyText = placeholder;
                if (emptyText != null)
                {
                    emptyText.enabled = m_Text.Length == 0;
                }
                m_OnValueChanged.Invoke(m_Text);
            }
        }
    }
}
