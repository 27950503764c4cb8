/*
 * Keeps one tab per chat channel by cloning a hidden template into a root object, and tracks the
 * tabs in a list searched by channel id. Adding or clearing tabs resizes the root through the
 * ChatChannelTabsRootSizeHelper on the same object and scrolls back to the top. PressTab
 * highlights the tab whose id matches and releases the rest.
 */
using System.Collections.Generic;
using ELNONEX.Event;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    public class ChatChannelTabsRootUI : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_tabTemplateGameObj;

        [SerializeField]
        private GameObject m_tabsRootGameObj;

        private List<ChatChannelTabUI> m_tabUIs = new List<ChatChannelTabUI>();

        private void Awake()
        {
            if(m_tabTemplateGameObj != null)
            {
                // The template stays inactive so it never shows as a tab itself.
                m_tabTemplateGameObj.SetActive(false);
            }
        }

        public void AddChannel(string id, string name)
        {
            if (m_tabTemplateGameObj != null && m_tabsRootGameObj != null)
            {
                GameObject newTabUIGameObj = GameObject.Instantiate(m_tabTemplateGameObj);

                if(newTabUIGameObj != null)
                {
                    ChatChannelTabUI tabUi = newTabUIGameObj.GetComponent<ChatChannelTabUI>();
                    if(tabUi != null)
					{
						string tabName = name;
						// Init runs while the clone is still inactive, so the tab has its id
						// before its Start reads it; the label is upper-cased.
						tabUi.Init(id, tabName.ToUpper(), false);
						m_tabUIs.Add(tabUi);

						// Passing false keeps the local layout values, so the clone fits the
						// root's grid.
						newTabUIGameObj.transform.SetParent(m_tabsRootGameObj.transform, false);
                        newTabUIGameObj.SetActive(true);
                        // The size helper must be on this object. Its height count includes the
                        // new tab because the tab was just activated.
                        gameObject.GetComponent<ChatChannelTabsRootSizeHelper>().CalcAndSetHeight();
                        this.ScrollToTop();
                    }
                }

            }
        }

        public void RemoveChannel(string id)
        {
            // Removes only the first tab with a matching id.
            for (int i = 0; i < m_tabUIs.Count; i++)
            {
                if (m_tabUIs[i].GetId().Equals(id))
                {
                    GameObject.Destroy(m_tabUIs[i].gameObject);
                    m_tabUIs.RemoveAt(i);
                    break;
                }
            }
        }

        public void SetChannelDisplayName(string id, string displayName)
        {
            for (int i = 0; i < m_tabUIs.Count; i++)
            {
                if (m_tabUIs[i].GetId().Equals(id))
                {
                    m_tabUIs[i].SetDisplayName(displayName);
                    break;
                }
            }
        }

        public void RemoveAll()
        {
            for(int i = 0; i < m_tabUIs.Count; i++)
            {
                // Destroy takes effect at the end of the frame, so deactivating first keeps these
                // tabs out of the height count just below.
                m_tabUIs[i].gameObject.SetActive(false);
                GameObject.Destroy(m_tabUIs[i].gameObject);
            }

            m_tabUIs.Clear();
            gameObject.GetComponent<ChatChannelTabsRootSizeHelper>().CalcAndSetHeight();
            this.ScrollToTop();
        }

        public void PressTab(string id)
        {
            for (int i = 0; i < m_tabUIs.Count; i++)
            {
                // Only tabs whose id equals the given one are pressed; an unknown id releases them
                // all.
                m_tabUIs[i].SetPressed(m_tabUIs[i].GetId().CompareTo(id) == 0);
            }
        }

        void ScrollToTop()
        {
            ScrollRect scrollRect = this.GetComponent<ScrollRect>();
            if (scrollRect != null)
            {
                // (0, 1) is the top-left of the scroll area.
                scrollRect.normalizedPosition = new Vector2(0, 1);
            }
        }
    }
}
