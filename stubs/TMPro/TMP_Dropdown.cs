// Stand-in for TextMesh Pro's TMPro.TMP_Dropdown: a click opens its list (onShow) or closes it (onHide); choosing
// another index sets value, which raises onValueChanged and closes the list. No list is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Setting value also closes the list here, while TMP_Dropdown keeps it open and does not hide
    /// on a value set; value is not clamped to any options, since none are held.
    /// </summary>
    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        int m_Value;
        bool m_Shown;
        readonly UnityEvent<int> m_OnValueChanged = new UnityEvent<int>();
        readonly UnityEvent m_OnShow = new UnityEvent();
        readonly UnityEvent m_OnHide = new UnityEvent();

        public UnityEvent<int> onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public UnityEvent onShow
        {
            get { return m_OnShow; }
        }

        public UnityEvent onHide
        {
            get { return m_OnHide; }
        }

        public int value
        {
            get { return m_Value; }
            set
            {
                if (m_Value == value)
                {
                    return;
                }
                m_Value = value;
                m_OnValueChanged.Invoke(m_Value);
                Hide();
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            if (m_Shown)
            {
                Hide();
            }
            else
            {
                m_Shown = true;
                m_OnShow.Invoke();
            }
        }

        void Hide()
        {
            if (m_Shown)
            {
                m_Shown = false;
                m_OnHide.Invoke();
            }
        }
    }
}
