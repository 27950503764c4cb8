// Stand-in for Unity UI's ScrollRect: holds its content, whether it scrolls horizontally and its normalized scroll
// position, raising onValueChanged when the position changes. Nothing is laid out or moved, so the content keeps
// its place and there is no movement for StopMovement to stop.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        RectTransform m_Content;
        bool m_Horizontal = true;
        Vector2 m_NormalizedPosition;
        readonly UnityEvent<Vector2> m_OnValueChanged = new UnityEvent<Vector2>();

        public RectTransform content
        {
            get
            {
                if (m_Content == null)
                {
                    m_Content = PlaceholderPart<RectTransform>("Content");
                }
                return m_Content;
            }
        }

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public UnityEvent<Vector2> onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set
            {
                if (m_NormalizedPosition == value)
                {
                    return;
                }
                m_NormalizedPosition = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        }

        public void StopMovement()
        {
        }
    }
}
