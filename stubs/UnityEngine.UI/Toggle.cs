// Stand-in for Unity UI's Toggle: isOn raises onValueChanged when it changes; in a ToggleGroup, turning one on turns
// the others off, and the last one on stays on unless the group allows all off. A click flips it.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        ToggleGroup m_Group;
        bool m_IsOn;
        readonly UnityEvent<bool> m_OnValueChanged = new UnityEvent<bool>();

        public UnityEvent<bool> onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value); }
        }

        /// <summary>
        /// Moves the toggle to another group (or none); a toggle that is on turns the others of its new group off.
        /// </summary>
        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                {
                    m_Group.UnregisterToggle(this);
                }
                m_Group = value;
                if (m_Group != null && IsActive())
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn)
                    {
                        m_Group.NotifyToggleOn(this);
                    }
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null)
            {
                m_Group.RegisterToggle(this);
                if (m_IsOn)
                {
                    m_Group.NotifyToggleOn(this);
                }
            }
        }

        protected override void OnDisable()
        {
            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
            }
            base.OnDisable();
        }

        void Set(bool value)
        {
            if (m_IsOn == value)
            {
                return;
            }

            if (m_Group != null && IsActive())
            {
                if (value)
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                else if (!m_Group.allowSwitchOff && !m_Group.AnyOtherToggleOn(this))
                {
                    // The last toggle on in a group that needs one on stays on.
                    return;
                }
                else
                {
                    m_IsOn = false;
                }
            }
            else
            {
                m_IsOn = value;
            }

            m_OnValueChanged.Invoke(m_IsOn);
        }

        /// <summary>
        /// Sets the value as the group asks, raising onValueChanged without the group's rules.
        /// </summary>
        internal void SetFromGroup(bool value)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            m_OnValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }
}
