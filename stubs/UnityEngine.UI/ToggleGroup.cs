// Stand-in for Unity UI's ToggleGroup: keeps its registered toggles so that at most one is on; unless allowSwitchOff
// is set, the last one on stays on.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> m_Toggles = new List<Toggle>();
        bool m_AllowSwitchOff;

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
            {
                m_Toggles.Add(toggle);
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        /// <summary>
        /// Turns off every other registered toggle, each raising its onValueChanged.
        /// </summary>
        internal void NotifyToggleOn(Toggle toggle)
        {
            // Unlike Unity, which throws an ArgumentException when the toggle is not registered in
            // this group, this stub accepts any toggle and still turns every registered other off.
            foreach (Toggle other in m_Toggles.ToArray())
            {
                if (other != toggle && other != null)
                {
                    other.SetFromGroup(false);
                }
            }
        }

        internal bool AnyOtherToggleOn(Toggle toggle)
        {
            foreach (Toggle other in m_Toggles)
            {
                if (other != toggle && other != null && other.isOn)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetAllTogglesOff()
        {
            foreach (Toggle toggle in m_Toggles.ToArray())
            {
                if (toggle != null)
                {
                    toggle.SetFromGroup(false);
                }
            }
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            List<Toggle> active = new List<Toggle>();
            foreach (Toggle toggle in m_Toggles)
            {
                if (toggle != null && toggle.isOn)
                {
                    active.Add(toggle);
                }
            }
            return active;
        }
    }
}
