// Stand-in for Unity UI's Scrollbar: holds its value (the scroll position) and the handle's size, each 0..1.
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        float m_Value;
        float m_Size = 0.2f;

        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp01(value); }
        }

        public float size
        {
            get { return m_Size; }
            set { m_Size = Mathf.Clamp01(value); }
        }
    }
}
