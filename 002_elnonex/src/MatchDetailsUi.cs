/*
 * Fills a grid with one SingleMatchDetailsUi per stadium that charges an entry fee, and may slide
 * the grid toward the last paid stadium the player's coins qualify for. Show builds the items
 * once, then sets each one up with its stadium and its position among the paid stadiums. Closing
 * the panel or opening the garage hides it and restores the grid select view, and the main UI
 * scroll event is toggled around it.
 */
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls the MatchDetailsUI.
/// </summary>
public class MatchDetailsUi : MonoBehaviour
{
    [SerializeField]
    private GameObject m_gridSelect;
    
    [SerializeField]
    private Transform m_grid;

    [SerializeField]
    private GameObject m_singleMatchDetailsUiTemplate;

    private const int NUM_MATCH_DETAILS_UI = 3;
    private SingleMatchDetailsUi[] m_matchDetails;
    private StadiumResDataRoot m_data;
    private RectTransform gridRectTrans;
    /// <summary>
    /// Set while closing so repeated clicks return early; cleared when the panel is hidden.
    /// </summary>
    private bool m_isClosing;

    private void Awake()
    {
        gridRectTrans = m_grid.GetComponent<RectTransform>();
    }

    // Use this for initialization
    public void Start()
    {

    }

    public void Show(StadiumResDataRoot p_data)
    {
        m_data = p_data;

        int paidMatchesCount = 0;
        int lockedMatchesCount = 0;
        // Counts paid stadiums (entry_fee > 0) and records the position, among them, of the last
        // one whose fee is below entry_percentage times the player's coins, with entry_percentage
        // under 1. For example, with 1000 coins, percentage 0.5 and fees 100, 300 and 700,
        // positions 0 and 1 qualify, so lockedMatchesCount is 1.
        for (int i = 0; i < m_data.m_StadiumDataRoot.data.Length; ++i)
        {
            if (m_data.stadiums[i].m_serverData.data.entry_fee > 0)
            {
                if (m_data.stadiums[i].m_serverData.data.entry_fee < m_data.stadiums[i].m_serverData.data.entry_percentage * Services.Get<PlayerManager>().GetLocalPlayer(false).Coin
                && m_data.stadiums[i].m_serverData.data.entry_percentage < 1)
                    lockedMatchesCount = paidMatchesCount;

                paidMatchesCount++;
            }
        }

        // Only a position above 1 slides the grid, moving its anchored x from 0 to (count + 1) ×
        // -800; position 2 goes to -2400.
        if (lockedMatchesCount > 1)
        {
            new RiLinearTweener(
                0, (lockedMatchesCount + 1) * -800, 0.3f, 0, delegate (float p_val)
            {
                gridRectTrans.anchoredPosition = new Vector2(p_val, gridRectTrans.anchoredPosition.y);
            }
            );
        }


        // Items are built on the first Show only, sized by that call's paid count, and reused
        // afterwards.
        if (null == m_matchDetails)
            CreateMatchDetailsUis(paidMatchesCount);

        int index = 0;
        // index advances only on paid stadiums, so it follows the order of the items built above.
        for (int i = 0; i < m_data.m_StadiumDataRoot.data.Length; ++i)
        {
            if (m_data.m_StadiumDataRoot.data[i].data.entry_fee > 0)
            {
                m_matchDetails[index].Setup(p_data.stadiums[i], index);
                ++index;
            }
        }

        m_gridSelect.SetActive(false);

        EnableMatchDetailsScrollRect(true);

        Services.Get<EventManager>().SendEvent(EGameEvents.EVENT_MAIN_UI_SCROLL_RECT, false);
    }

    public void OnCloseBtnClick()
    {
        if (m_isClosing)
            return;
        
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(false);
        m_isClosing = true;
        // Hides the panel at once through the same method that ends the close animation, and that
        // call clears m_isClosing again.
        OnMatchConfirmCloseAnimFinished();

        Services.Get<EventManager>().SendEvent(EGameEvents.EVENT_MAIN_UI_SCROLL_RECT, true);
        if (ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenOpened != null)
            ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenOpened = null;
        if (ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenClosed != null)
            ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenClosed = null;
    }

	public void OnOpenGarageScreen()
	{
        m_isClosing = false;
        this.gameObject.SetActive(false);
        ManagerComponent<MainUiManager>.Instance.ShowBottomBar();
        m_gridSelect.SetActive(true);

        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnGarageToggle();
	}

    public void OnMatchConfirmCloseAnimFinished()
    {
        m_isClosing = false;
        this.gameObject.SetActive(false);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowMiniChat(true);
        m_gridSelect.SetActive(true);
    }

    public EventResult HandleMatchDetailsScrollRectReceived(object eventData)
    {
        // eventData must be a boxed bool, because the cast throws on anything else. No result is
        // returned.
        bool isEnable = (bool)eventData;
        EnableMatchDetailsScrollRect(isEnable);
        return null;
    }

    public void EnableMatchDetailsScrollRect(bool p_enable)
    {
        // Does nothing if this object has no ScrollRect.
        ScrollRect scrollView = this.gameObject.GetComponent<ScrollRect>();
        if (null != scrollView)
            scrollView.enabled = p_enable;
    }

    private void CreateMatchDetailsUis(int amount)
    {
        // Without a template nothing is built, and m_matchDetails stays null.
        if (null != m_singleMatchDetailsUiTemplate)
        {
            m_matchDetails = new SingleMatchDetailsUi[amount];

            GameObject newMatchDetails = null;
            for (int i = 0; i < amount; ++i)
            {
                newMatchDetails = GameObject.Instantiate(m_singleMatchDetailsUiTemplate);
                if (null != newMatchDetails)
                {
                    // Parented with worldPositionStays false so each copy keeps its local layout
                    // under the grid. Copies are activated explicitly, and the template is then
                    // hidden so it does not show in the grid.
                    newMatchDetails.transform.SetParent(m_grid, false);
                    newMatchDetails.SetActive(true);
                    m_matchDetails[i] = newMatchDetails.GetComponent<SingleMatchDetailsUi>();
                }
            }

            m_singleMatchDetailsUiTemplate.SetActive(false);
        }
    }
}
