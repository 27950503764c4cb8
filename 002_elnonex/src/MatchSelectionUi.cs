using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Event;
using ELNONEX.Utils;
using TMPro;
using ELNONEX.HTTPRequests;

/// <summary>
/// Handles the Match Selection UI for the home screen of the game
/// </summary>
public class MatchSelectionUi : MonoBehaviour
{
    public GameObject gridCareer;
    public GameObject gridCreateMatch;
    public GameObject gridQuickPlay;

    [SerializeField]
    private Transform m_mainGrid;

	[SerializeField]
	private Transform m_grid;
	
	[SerializeField]
	private Transform m_pageGrid;
	
	[SerializeField]
	private Color m_focusColor = Color.white;
	
	[SerializeField]
	private Color m_unfocusColor = Color.gray;

	[SerializeField]
	private GameObject m_pageItem;
	
	[SerializeField]
	public MatchDetailsUi m_detailsUi;

    [SerializeField]
    public TrainingSelectionUI m_trainingSelectionUi;
	
	[SerializeField]
	private TextMeshProUGUI m_requireFriendsText;

    [SerializeField]
    private ReplayListUI m_replayListUi;

    [SerializeField]
    private CareerModeUI m_careerModelUI;

    [SerializeField]
    private ScrollRect m_scrollRect;

    /// <summary>
    /// The tick shown on rank choose
    /// </summary>
    [SerializeField]
    private GameObject m_rankTick;
    /// <summary>
    /// The player's rank
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI m_playerRank;
    /// <summary>
    /// Other players' rank
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI m_otherPlayersRank;
    private RectTransform m_otherPlayersRankRect;
    /// <summary>
    /// The class declares this constant and s_localPotDisplayed but never reads them.
    /// </summary>
    const bool m_checkPotFromLocal = true;
    static bool s_localPotDisplayed = false;
    GameEventListener m_eventListener;
    ELNONEX.UI.ChatUI m_chatUI = null;
    FtueMatchTrainingController m_ftueController = null;

    /// <summary>
    /// Back up of the post response data from the rank
    /// </summary>
    LeaderboardListDataRoot m_leaderboardListData;
    LeaderboardRankerDataRoot m_rankersDataRoot;

    private void Awake()
    {
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.RefreshMiniChat();

        m_eventListener = new GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.Game_UpdateOwner_FriendsData, OnFriendUpdate);
        m_eventListener.ListenForEvent(EGameEvents.Game_SocialUIEnabled, OnSocialUIEnable);
        // The leaderboard list reply triggers the top-players request. That reply then fills and
        // scrolls the rank ticker.
        m_eventListener.ListenForEvent(EGameEvents.Leaderboard_SendLeaderboardsList, OnGetRankersData, 0);
        m_eventListener.ListenForEvent(EGameEvents.Leaderboard_SendTopPlayers, OnGetRankersDataComplete, 0);
        m_eventListener.ListenForEvent(EGameEvents.Network_UserNameChanged, ResetTick, 0);

        m_otherPlayersRankRect = m_otherPlayersRank.GetComponent<RectTransform>();
    }

    public void OnEnable()
    {
        // Main menu scrolling is locked while the training FTUE should run.
        m_scrollRect.enabled = !FtueMatchTrainingController.ShouldStart();

        UpdateFriendsRequiredStatus();

		if (FtueMatchTrainingController.ShouldStart())
		{
            ResumeFtue();
        }
		else
		{   
			
			SetBlockEnterAnyMatch(false);

			// If you return from a normal game then go back to the match selection screen directly
			if (ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode != ELNONEX.GameMode.Normal)
			{
                if(ELNONEX.Utils.Services.Get<ELNONEX.RB.Data.CareerModeService>().IsCareerMode())
                {
                    OnCareerModeClick();
                }
                else
                {
                    OnBackTraining();
                }
			}
		}

        // Hides the ticker and re-requests leaderboard data each time the screen is enabled.
        ResetTick(null);
    }

    /// <summary>
    /// Refresh the rank tick control
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public EventResult ResetTick(object data)
    {
        if (null != m_rankTick)
        {
            m_rankTick.SetActive(false);
        }

        LeaderboardsList.Send();

        return null;
    }

    private void OnDisable()
    {
        if (null != m_rankTick)
        {
            m_rankTick.SetActive(false);
        }
    }

    #region Rank

    /// <summary>
    /// Called upon getting the list of rankers data. Send a request now to get the top rankers.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private EventResult OnGetRankersData(object data)
    {
        m_leaderboardListData = data as LeaderboardListDataRoot;

        if (m_leaderboardListData != null && m_leaderboardListData.data != null)
        {
            // Top players are requested only when the list holds more than one leaderboard.
            if (m_leaderboardListData.data.Length > 1)
            {
                TopPlayers.Send("top-winners", 0, 10, 10, 10);
            }
        }
        else
        {
            RiDebug.LogError("Unable to get leaderboard data");
        }
        return null;
    }

    private EventResult OnGetRankersDataComplete(object data)
    {
        m_rankersDataRoot = (LeaderboardRankerDataRoot)data;

        SetScrollTick();

        return null;
    }

    private void SetScrollTick()
    {
        string rankText = string.Empty;

        // A negative rank means the player is unranked. Ranks arrive zero-based, so rank 0 is
        // shown as 1.
        if (m_rankersDataRoot.data.me.rank < 0)
        {
            rankText = "N/A";
        }
        else
        {
            rankText = (m_rankersDataRoot.data.me.rank + 1).ToString();
        }

        string playerRank = rankText + " " + m_rankersDataRoot.data.me.name;
        string otherRank = string.Empty;
        if (m_rankersDataRoot.data.top != null && m_rankersDataRoot.data.top.Length > 0)
        {
            otherRank = (m_rankersDataRoot.data.top[0].rank + 1).ToString() + " " + m_rankersDataRoot.data.top[0].name;
            for (int i = 1; i < m_rankersDataRoot.data.top.Length; ++i)
            {
                // Entries are joined with two spaces into one line so the ticker scrolls them as a
                // single text.
                otherRank += "  " + (m_rankersDataRoot.data.top[i].rank + 1).ToString() + " " + m_rankersDataRoot.data.top[i].name;
            }
        }

        if (null != m_rankTick)
        {
            m_rankTick.SetActive(true);
        }

        m_playerRank.text = playerRank;
        m_otherPlayersRank.text = otherRank;

        ScrollRank();
    }


    bool isScrolling = false;
    /// <summary>
    /// Move rank from right side of the screen to the left side
    /// </summary>
    private void ScrollRank()
    {
		// The ticker does not scroll while hidden, and the guard flag prevents stacking a second
		// tweener loop.
		if (!m_rankTick.activeInHierarchy)
			return;
		
        if (isScrolling)
            return;

        isScrolling = true;

        // place it to the right side first
        m_otherPlayersRankRect.anchoredPosition = new Vector2(490, m_otherPlayersRankRect.anchoredPosition.y);

        // Moves the text from x=490 until its full rendered width has left on the left side. The
        // completion callback clears the flag and restarts, so the ticker loops while it stays
        // active.
        new ELNONEX.Utils.RiLinearTweener(490, -m_otherPlayersRank.renderedWidth, 20, 0,
            (float p_val) =>
            {
                // The callback keeps running after the tween starts, so it checks the rect before
                // use.
                if (m_otherPlayersRankRect != null)
                {
                    m_otherPlayersRankRect.anchoredPosition = new Vector2(p_val, m_otherPlayersRankRect.anchoredPosition.y);
                }
            },
            0.03f, () =>
            {
                isScrolling = false;
                ScrollRank();
            }
        );
    }

    #endregion Rank


	public void ResumeFtue() {
        if (m_ftueController == null) {
            m_ftueController = new FtueMatchTrainingController(this);
        }
        m_ftueController.ShowHavePlayedBeforePopup();
    }
	
    /// <summary>
    /// called when the back button in the TrainingSelectionUi is clicked,
    /// to show the TrainingMenu again
    /// </summary>
    public void OnBackTraining()
    {
        // During the FTUE, leaving training is ignored and GameMode stays as it is.
        if (!FtueMatchTrainingController.ShouldStart())
        {
            ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(true);
            EnterTrainingMenu();
            ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode = ELNONEX.GameMode.Normal;
        }
    }

    /// <summary>
    /// The loop assumes m_grid has at least as many children as there are stadiums. GetChild throws
    /// on an index past the child count.
    /// </summary>
    private EventResult OnNetworkDebugUIChanged(object data)
	{
		int rowCount = ELNONEX.Utils.Services.Get<ri.StadiumDataService>().stadiumData.stadiums.Length;
		for (int i = 0; i < rowCount; ++i)
		{
			SingleMatchItem item = null;
			item = m_grid.GetChild(i).GetComponent<SingleMatchItem>();
			if (item != null)
			{
				item.RefreshUi();
			}
		}

		return null;
	}

	private void OnDestroy()
	{
        if(null != m_rankTick)
        {
            m_rankTick.SetActive(false);
        }

        if (m_eventListener != null)
		{
			m_eventListener.Destroy();
			m_eventListener = null;
		}
	}

    /// <summary>
    /// Determines whether player is in the middle of a popup.
    /// </summary>
    /// <returns><c>true</c> if player is in a popup; otherwise, <c>false</c>.</returns>
    bool IsPopup()
    {
        if (string.IsNullOrEmpty(ManagerComponent<PopupManager>.Instance.GetCurrentPopupName()))
            return false;
        else
            return true;
    }
    
    /// <summary>
    /// Used to determine if a certain UI can be clicked. If the UI is being displayed, means
    /// it cannot be clicked for furtherevents.
    /// </summary>
    /// <returns><c>true</c>, if UI is not covered by the popUp, <c>false</c> otherwise.</returns>
    public bool IsClickAvailable()
    {
        return !IsPopup();
    }

    private void ResizeGrid(int p_itemCount)
	{
		GridLayoutGroup grid = m_grid.GetComponent<GridLayoutGroup>();
		RectTransform rTransGrid = m_grid.GetComponent<RectTransform>();
		if (null != grid && null != rTransGrid)
		{
			RectTransform rTrans = this.gameObject.transform.parent.GetComponent<RectTransform>();
			// Width is the padding plus n cells plus (n - 1) gaps, minus the parent's width. With
			// 5 cells of 300, spacing 20 and padding 0 against a 1000 parent, that gives 1580 -
			// 1000 = 580.
			rTransGrid.sizeDelta = new Vector2(
				grid.padding.left + grid.cellSize.x * p_itemCount + grid.spacing.x * (p_itemCount - 1) + grid.padding.right - rTrans.sizeDelta.x,
				rTransGrid.sizeDelta.y);
		}
	}

	/// <summary>
	/// Determines whether this match selection is movable ( Visible and has stadium data).
	/// </summary>
	/// <returns><c>true</c> if this instance is movable; otherwise, <c>false</c>.</returns>
	public bool IsMovable()
	{
		return ELNONEX.Utils.Services.Get<ri.StadiumDataService>().stadiumData != null && m_grid.gameObject.activeSelf;
	}

	/// <summary>
	/// Sets the dot status of the page item regarding the current scroll view position.
	/// </summary>
	/// <param name="p_index">The current position of the scrollview.</param>
	private void SetDotStatus(int p_index)
	{
		for (int i = 0; i < m_pageGrid.childCount; ++i)
		{
			GameObject go = m_pageGrid.GetChild(i).gameObject;
			Image img = go.GetComponent<Image>();
			if (i == p_index)
				img.color = m_focusColor;
			else
				img.color = m_unfocusColor;
		}
	}

    static int pageRecord = 0;
    /// <summary>
    /// Called upon switching of pages. Updates the dot status too.
    /// </summary>
    /// <param name="origin"></param>
    /// <param name="target"></param>
    public void OnPageSwitch(int origin, int target)
    {
        // attempt to fix the error when you click to vs
        if (ELNONEX.Utils.Services.Get<ri.StadiumDataService>().stadiumData != null)
        {
            SetPageItemColor(origin, m_unfocusColor);
            SetPageItemColor(target, m_focusColor);
            pageRecord = target;
        }
    }

    private void SetPageItemColor(int index, Color c)
    {
        GameObject go = m_pageGrid.GetChild(index).gameObject;
        var img = go.GetComponent<Image>();
        img.color = c;
    }

	/// <summary>
	/// Controls the scroll rect component that lets the stadium icon scroll.
	/// </summary>
	/// <param name="p_enable">If set to <c>true</c> the icons will scroll.</param>
	public void EnableScrollRect(bool p_enable)
	{
		if (null != this.gameObject)
		{
			ScrollRect scrollRect = this.gameObject.GetComponent<ScrollRect>();
			if (null != scrollRect)
				scrollRect.enabled = p_enable;
		}
	}

	/// <summary>
	/// Controls the vertical or horizontal scroll rect during SP Training instructions.
	/// </summary>
	/// <param name="p_enable">If set to <c>true</c> then scroll rect will be enabled.</param>
	public void EnableTrainingScrollRect(bool p_enable)
	{
		m_trainingSelectionUi.EnableTrainingScrollRect(p_enable);
    }

	/// <summary>
	/// Refreshs all single match item in the match selection page.  This is generally called when
	/// the stadium data is updated and needed refreshment.
	/// </summary>
	public void RefreshAllSingleMatchItem()
	{
		var siItems = m_grid.GetComponentsInChildren<SingleMatchItem>();
		if (siItems != null)
		{
			for (int i = 0; i < siItems.Length; i++)
				siItems[i].RefreshUi();
		}
	}

	
	/// <summary>
	/// This is called when you switch singleMatchItems.  Main grid should scroll to the left.
	/// </summary>
	public void ScrollMainSelectionToLeft()
	{
		// Toggling the layout group off and on forces it to rebuild before the position is set.
		m_mainGrid.transform.GetComponent<GridLayoutGroup>().enabled = false;
		m_mainGrid.transform.GetComponent<GridLayoutGroup>().enabled = true;
        // auto determine width of the screen
        RectTransform rTrans = m_mainGrid.transform.GetComponent<RectTransform>();
        // Aspect ratios below 1.4, such as 4:3 screens, need a larger offset. Wider screens use
        // the smaller one.
        if ((float)Screen.width/(float)Screen.height < 1.4f)
            rTrans.anchoredPosition = new Vector3(-1920f, rTrans.anchoredPosition.y);
        else
            rTrans.anchoredPosition = new Vector3(-1250.0f, rTrans.anchoredPosition.y);
	}

	
	/// <summary>
	/// This is called when you go back to main menu.  Main grid should scroll to the center.
	/// </summary>
	public void ScrollMainSelectionToCenter()
	{
		m_mainGrid.transform.GetComponent<GridLayoutGroup>().enabled = false;
		m_mainGrid.transform.GetComponent<GridLayoutGroup>().enabled = true;
        RectTransform rTrans = m_mainGrid.transform.GetComponent<RectTransform>();
        if ((float)Screen.width / (float)Screen.height < 1.4f)
            rTrans.anchoredPosition = new Vector3(-620f, rTrans.anchoredPosition.y);
        else
            rTrans.anchoredPosition = new Vector3(-280.0f, rTrans.anchoredPosition.y);
	}

	/// <summary>
	/// This is called when you are going to car select, main grid should scroll to the right
	/// </summary>
	public void ScrollMainSelectionToRight()
	{
		m_mainGrid.transform.GetComponent<GridLayoutGroup>().enabled = false;
		m_mainGrid.transform.GetComponent<GridLayoutGroup>().enabled = true;
		RectTransform rTrans = m_mainGrid.transform.GetComponent<RectTransform>();
		rTrans.anchoredPosition = new Vector3(0, rTrans.anchoredPosition.y);
	}

	#region  Event Processing

    /// <summary>
    /// Determines if it is a group match; sets the instance to the tab; displays a loading instance.
    /// </summary>
	public void OnFriendsMatchClick()
	{
		if (m_blockEnter)
		{
            RiDebug.Log("Block entering friend match");
            return;
		}
		ManagerComponent<PopupManager>.Instance.DisableCurrentBasePage();
		ShowGroupMatchUi();
		ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(true);
		
		ManagerComponent<SoundManager>.Instance.PlaySfx (SoundManager.SFX_DEFINE.SFX_UI_3);
	}

	/// <summary>
	/// Opens the garage and its gacha tab; records analytic data.
	/// </summary>
	public void ProcessGachaClicked(System.Action openCallback = null)
	{
		if (m_blockEnter)
        {
            RiDebug.Log("Block entering gacha");
            return;
		}
		ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
		
		ELNONEX.Utils.Services.Get<AnalyticsManager>().RecordGachaFromGarage(false);

		ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnGarageToggle();
		// The garage toggle is expected to make GarageUi the current base page. The gacha tab
		// opens only if a car is active.
		var garageMode = ManagerComponent<PopupManager>.Instance.GetCurrentBasePage().GetComponent<GarageUi>();
        if (garageMode.GetCurrentCarActive())
        {
			ManagerComponent<PopupManager>.Instance.GetCurrentBasePage().GetComponent<GarageUi>().m_RightSideBar.SetOpenCallback(openCallback);
			ManagerComponent<PopupManager>.Instance.GetCurrentBasePage().GetComponent<GarageUi>().m_RightSideBar.OnOpenGachaTab();
        }
    }

    public void ShowGroupMatchUi()
    {
        ManagerComponent<MainUiManager>.Instance.ShowBottomBar();
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowCoinBtn(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBillBtn(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowUserProfileBtn(true);
        ManagerComponent<MainUiManager>.Instance.OpenGroupMatchUI();
    }

    public void OnCareerModeClick()
    {
        if (m_blockEnter)
        {
            RiDebug.Log("Block entering quick play");
            return;
        }

        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(true);
        
        m_careerModelUI.gameObject.SetActive(true);
        m_careerModelUI.Show();
        transform.SetAsLastSibling();

        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);

        // The setting screen hooks are reassigned for each submenu, so closing the settings screen
        // reopens whichever submenu was entered last.
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenOpened = OnCareerSettingScreenOpened;
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenClosed = OnCareerSettingScreenClosed;
    }

    private void OnCareerSettingScreenOpened()
    {
        m_careerModelUI.gameObject.SetActive(false);
    }

    private void OnCareerSettingScreenClosed()
    {
        gameObject.SetActive(true);
        m_careerModelUI.gameObject.SetActive(true);
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// Displays the match detail for quick play.
    /// This is called upon one clicks QuickPlay.
    /// </summary>
    public void OnQuickPlayClick()
    {
        if (m_blockEnter)
        {
            RiDebug.Log("Block entering quick play");
            return;
        }

        m_detailsUi.gameObject.SetActive(true);
        m_detailsUi.Show(ELNONEX.Utils.Services.Get<ri.StadiumDataService>().stadiumData);
        transform.SetAsLastSibling();
        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);

        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.transform.SetAsLastSibling();
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(true);

        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenOpened = OnQuickPlaySettingScreenOpened;
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenClosed = OnQuickPlaySettingScreenClosed;
    }

    private void OnQuickPlaySettingScreenOpened()
    {
        if (this.gameObject != null)
        {
            this.gameObject.SetActive(false);
        }
    }

    private void OnQuickPlaySettingScreenClosed()
    {
        if (this.gameObject != null && m_detailsUi != null)
        {
            this.gameObject.SetActive(true);
            m_detailsUi.gameObject.SetActive(true);
            m_detailsUi.Show(ELNONEX.Utils.Services.Get<ri.StadiumDataService>().stadiumData);
        }
    }

    /// <summary>
    /// Called upon player clicking on the Training Button.
    /// </summary>
    public void OnTrainingClick()
	{
		if (m_blockEnter)
        {
            RiDebug.Log("Block entering traning");
            return;
		}

		// A second tap while training is already shown does nothing.
		if (m_trainingSelectionUi.gameObject.activeSelf)
			return;


        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(true);

        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
		EnterTrainingMenu();
    }

    public void OnLeaderboardsClick()
    {
		if (m_blockEnter)
        {
            RiDebug.Log("Block entering leaderboards");
            return;
		}

        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnLeaderboardToggle();
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(true);
            
		ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
    }

    /// <summary>
    /// Called upon player clicking on the Replay button.
    /// </summary>
    public void OnReplayListClick()
    {
		if (m_blockEnter)
        {
            RiDebug.Log("Block entering traning");
            return;
		}

		ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
        m_replayListUi.gameObject.SetActive(true);
        m_replayListUi.Show();
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// Sets the gameobject of the training selection UI, and shows it and sets it as
    /// the last sibiling.
    /// </summary>
    public void EnterTrainingMenu()
    {
        // Shows the loading window. This method does not hide it.
        ManagerComponent<MainUiManager>.Instance.ShowLoadingWindow(true);
        m_trainingSelectionUi.gameObject.SetActive(true);
        m_trainingSelectionUi.SetMatchSelectionUi(this);
        m_trainingSelectionUi.Show(-1);
        this.transform.SetAsLastSibling();
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.transform.SetAsLastSibling();

        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenOpened = OnTrainingSettingScreenOpened;
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenClosed = OnTrainingSettingScreenClosed;
    }

    private void OnTrainingSettingScreenOpened()
    {
        this.gameObject.SetActive(false);
    }

    private void OnTrainingSettingScreenClosed()
    {
        this.gameObject.SetActive(true);
        m_trainingSelectionUi.gameObject.SetActive(true);
        m_trainingSelectionUi.SetMatchSelectionUi(this);
        m_trainingSelectionUi.Show(-1);
    }

	/// <summary>
	/// Called upon update of friends.
	/// </summary>
	/// <param name="p_arg">P_arg.</param>
	EventResult OnFriendUpdate(object p_arg)
    {
		UpdateFriendsRequiredStatus();
		return null;
	}

    EventResult OnSocialUIEnable(object data)
    {
        if ((bool) data)
        {
            ResetMatchSelectionUi();
        }
        return null;
    }

    public void ResetMatchSelectionUi()
    {
        m_mainGrid.gameObject.SetActive(true);
        m_detailsUi.gameObject.SetActive(false);
        m_trainingSelectionUi.gameObject.SetActive(false);
        m_careerModelUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// Asks GroupMatchMaker to call if the match will require a rematch.
    /// </summary>
    public void ReMatch(GameEventTypes.GroupMatchPlayerData p_data)
    {
        if (ManagerComponent<MainUiManager>.Instance.GroupMatchUI == null)
        {
            RiDebug.LogError("group math ui is null");
            return;
        }
        ManagerComponent<MainUiManager>.Instance.GroupMatchUI.Rematch(p_data);
    }

    /// <summary>
    /// Determines is the player has enough friends to initiate a match.
    /// </summary>
	private void UpdateFriendsRequiredStatus()
	{
		m_friendUpdated = true;
		var friendsList = ELNONEX.Utils.Services.Get<FriendsService>().GetFriendsList();
        // At least three friends are needed. With one friend the text reads "2 Friends Required",
        // and a null list counts as zero.
        if (friendsList != null && friendsList.Count >= 3)// the min number of friends should be 3
			m_requireFriendsText.text = string.Empty;
		else
			m_requireFriendsText.text = (3 - (friendsList != null ? friendsList.Count : 0)) + " Friends Required";
	}
	#endregion //Event Processing

    public bool IsInMainMenu()
    {
        return m_mainGrid.gameObject.activeSelf && this.gameObject.activeSelf;
    }

	public void SetBlockEnteringSingleTraining (bool p_block) 
    {
		m_trainingSelectionUi.SetBlockEntering(p_block);
	}

	public void SetBlockEnterAnyMatch(bool p_block) {
		m_blockEnter = p_block;
	}

	/// <summary>
	/// Starts blocked, so every entry button does nothing until SetBlockEnterAnyMatch(false) is
	/// called. OnEnable does this whenever the FTUE should not start.
	/// </summary>
	bool m_blockEnter = true; // block all match entering, allow entering until tutorial is finished
    private bool m_friendUpdated;
}
