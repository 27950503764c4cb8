// Stand-in for Unity UI's InputField: holds its text, shows it on its text component and shows the placeholder
// while it is empty; a change raises onValueChanged, and losing the selection after being selected raises onEndEdit.
// No keyboard is read.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        Text m_TextComponent;
        Graphic m_Placeholder;
        string m_Text = "";
        bool m_Selected;
        readonly OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        readonly UnityEvent<string> m_OnEndEdit = new UnityEvent<string>();

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public UnityEvent<string> onEndEdit
        {
            get { return m_OnEndEdit; }
        }

        public Text textComponent
        {
            get
            {
                if (m_TextComponent == null)
                {
                    m_TextComponent = PlaceholderPart<Text>("Text");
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
                    m_Placeholder = PlaceholderPart<Text>("Placeholder");
                }
                return m_Placeholder;
            }
        }

        /// <summary>
        /// The engine's default, 0 (no limit): the limit a prefab would give is not known.
        /// </summary>
        public int characterLimit
        {
            get { return 0; }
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
                Text shownText = textComponent;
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

        /// <summary>
        /// No caret is shown or kept, so there is nothing to move.
        /// </summary>
        public void MoveTextEnd(bool shift)
        {
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            m_Selected = true;
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            if (m_Selected)
            {
                m_Selected = false;
                m_OnEndEdit.Invoke(m_Text);
            }
            base.OnDeselect(eventData);
        }
    }
}
