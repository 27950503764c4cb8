/*
 * Keeps exactly one child BaseTab switched on. On Awake it gathers every BaseTab below it, points
 * each tab's click at OnToggle and selects the first; after that, a click or an index call turns
 * the chosen tab on and all others off.
 */
using UnityEngine;

public class TabScreen : MonoBehaviour
{
	private BaseTab[] m_tabs;

    private void Awake()
    {
        ResetToggles();
    }

    private void ResetToggles()
	{
		// Needs at least one BaseTab child, otherwise the [0] lookup below throws.
		m_tabs = GetComponentsInChildren<BaseTab>();
        for (int i = 0; i < m_tabs.Length; i++)
        {
            m_tabs[i].SetButtonCallback(OnToggle);
        }
        OnToggle(m_tabs[0].gameObject);
   	}

	/// <summary>
	/// Walks every tab, so the earlier selection is cleared in the same pass that sets the new one.
	/// </summary>
	void OnToggle(GameObject toggle)
	{
	
        for (int i = 0; i < m_tabs.Length; i++)
        {
            if (m_tabs[i].gameObject == toggle)
            {
                m_tabs[i].IsOn = true;
            }
            else
            {
                m_tabs[i].IsOn = false;
            }
        }
	}

    /// <summary>
    /// Index follows child order from GetComponentsInChildren; an index outside the array throws.
    /// </summary>
    public void OnToggle(int index)
    {
        OnToggle(m_tabs[index].gameObject);
    }
}
