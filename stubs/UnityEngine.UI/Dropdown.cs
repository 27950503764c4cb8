// Stand-in for Unity UI's Dropdown: holds its options and the chosen index; a change of value raises
// onValueChanged. No list is shown.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            string m_Text;

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text
            {
                get { return m_Text; }
            }
        }

        List<OptionData> m_Options = new List<OptionData>();
        int m_Value;
        readonly UnityEvent<int> m_OnValueChanged = new UnityEvent<int>();

        public UnityEvent<int> onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        /// <summary>
        /// Kept within the options; setting the index already chosen does nothing.
        /// </summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                int newValue = m_Options.Count == 0 ? 0 : Mathf.Clamp(value, 0, m_Options.Count - 1);
                if (m_Value == newValue)
                {
                    return;
                }
                m_Value = newValue;
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                m_Options.Add(new OptionData(option));
            }
        }

        /// <summary>
        /// Removes every option; the index goes back to 0 without raising onValueChanged.
        /// </summary>
        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }
    }
}
