/*
 * Builds the team invite list. Each time the panel is enabled, it destroys the rows it created
 * before. It then instantiates one row from m_teamTemplate under m_grid for every cached chat
 * channel except the one whose URL is "Live", and sizes the grid to fit. Rows are kept in two
 * lists: m_notDefaultItems lets the next rebuild destroy them, and m_listInviteWithTeamUI lets
 * SetInviteWithTeamUIChecked find them by URL. The nearby option is shown only while location
 * services are enabled and running.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extension;
using System.Collections.Generic;

public class GameInviteUI : MonoBehaviour
{
    [SerializeField]
    private ScBtnEffect m_btnEffect;
    [SerializeField]
    private RectTransform m_grid;
    [SerializeField]
    private GameObject m_teamTemplate;
    [SerializeField]
    private GameObject m_nearbyOption;
    private List<GameObject> m_notDefaultItems = new List<GameObject>();
    private List<GameInviteWithTeamUI> m_listInviteWithTeamUI = new List<GameInviteWithTeamUI>();
    static UIEventListener.VoidDelegate atm;
    public RectTransform Grid
    {
        get{ return m_grid;}
    }

    void OnEnable()
    {
        m_grid.localPosition = new Vector3 (0, -10000f, 0);
        UpdateSelections ();
    }
    void DeleteNotDefaultItems()
    {
        if (this.m_notDefaultItems != null && this.m_notDefaultItems.Count > 0)
        {
            for (int i = 0; i < this.m_notDefaultItems.Count; i++)
            {
                // Detaching before Destroy matters because Destroy only takes effect at the end of
                // the frame. Without it, the old rows would still count in m_grid.childCount when
                // the height is computed below.
                this.m_notDefaultItems[i].transform.SetParent(null);
                Destroy(this.m_notDefaultItems[i]);
            }
            this.m_notDefaultItems.Clear();
        }

    }
    void UpdateSelections()
    {
        if (m_nearbyOption != null)
        {
            m_nearbyOption.SetActive(Input.location.isEnabledByUser && Input.location.status == LocationServiceStatus.Running);
        }

        DeleteNotDefaultItems();
        Dictionary<string, SendbirdChat.CachedChannel> dicTm = SendbirdChat.GetCachedChannels();
        SendbirdChat.CachedChannel cachedChannel = null;
        SendBird.BaseChannel channel = null;
        GameObject item = null;
        int iIndex = 0;
        GameInviteWithTeamUI tmpUI = null;
        m_listInviteWithTeamUI.Clear();
        foreach (KeyValuePair<string, SendbirdChat.CachedChannel> pair in dicTm)
        {
            cachedChannel = pair.Value;
            channel = cachedChannel.channel;
            // The Live channel gets no row and does not advance iIndex, so default names stay
            // consecutive.
            if (channel.Url.Equals("Live"))
            {
                continue;
            }
            item = GameObject.Instantiate<GameObject>(this.m_teamTemplate);
            item.transform.SetParent(this.m_grid.transform);
            item.transform.localEulerAngles = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.SetActive(true);
            this.m_notDefaultItems.Add(item);
            iIndex++;
            tmpUI = item.GetComponent<GameInviteWithTeamUI>();
            m_listInviteWithTeamUI.Add(tmpUI);
            string sName = cachedChannel.GetDisplayName();
            if (string.IsNullOrEmpty(sName))
            {
                // The fallback name uses the count of rows made so far, so an unnamed third row
                // becomes "TEAM 3".
                sName = string.Format("{0} {1}", "team", iIndex).ToUpper();
            }
            tmpUI.SetTeamName(sName);       
            tmpUI.SetUrl(channel.Url);
        }
        Vector2 cellSize = this.m_grid.GetComponent<GridLayoutGroup>().cellSize;
        Vector2 space = this.m_grid.GetComponent<GridLayoutGroup>().spacing;
        Vector2 v = this.m_grid.sizeDelta;
        // The height fits all grid children in one column: 3 children, cell height 100 and spacing
        // 10 give 3*100 + 2*10 = 320. It counts every child of the grid, not only the rows created
        // here.
        v.y = m_grid.childCount * cellSize.y + (m_grid.childCount - 1) * space.y;
        this.m_grid.sizeDelta = v;

    }

    public void OnNextPageClicked()
    {
        if (null == m_btnEffect)
        {
            ManagerComponent<MainUiManager>.Instance.GroupMatchUI.GetComponent<ScrollRectSnapHorizontal>().OnRightButtonClicked();
            return;
        }
        // While the effect is already showing, the click is ignored. Otherwise the page advance
        // runs as the effect's registered callback rather than at once.
        if (!m_btnEffect.m_IsShowing)
        {
            m_btnEffect.RegisterCb(delegate ()
            {
                ManagerComponent<MainUiManager>.Instance.GroupMatchUI.GetComponent<ScrollRectSnapHorizontal>().OnRightButtonClicked();
            });
            m_btnEffect.ShowEffect();
        }
    }
    /// <summary>
    /// Toggles rather than sets the check on every row whose URL matches, so a matching row flips
    /// state on each call.
    /// </summary>
    public void SetInviteWithTeamUIChecked(string url, bool on)
    {
        for (int i = 0; i < m_listInviteWithTeamUI.Count; i++)
        {
            if (url == m_listInviteWithTeamUI[i].Url)
            {
                m_listInviteWithTeamUI[i].OnButtonCheckClicked();
            }
        }
    }
}
