// Stand-in for Unity UI's Slider: value raises onValueChanged when it changes. The range a prefab would give is not
// known, so the value is held as set, and minValue/maxValue are the engine's defaults (0 and 1).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        float m_Value;
        readonly UnityEvent<float> m_OnValueChanged = new UnityEvent<float>();

        public UnityEvent<float> onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public float minValue
        {
            get { return 0f; }
        }

        public float maxValue
        {
            get { return 1f; }
        }

        public virtual float value
        {
            get { return m_Value; }
            set
            {
                if (m_Value == value)
                {
                    return;
                }
                m_Value = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }
}
