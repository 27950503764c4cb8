/*
 * Hosts the group match screen: a horizontally snapping pager with a member-selection page and a
 * rules page. Both page components get a reference back to this object so they can read the team
 * size and quick-match settings. Show wires the event and page callbacks, opens page 0 and
 * refreshes both cost labels, while OnCloseBtnClick restores the bottom bar and the lobby. Rematch
 * setup is deferred by a timer, which toggles and fills the member page before switching to the
 * rules page. While the screen is up, the bottom bar's settings screen hides and re-shows it
 * through two callbacks that are cleared on close or destroy.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using System;
using ELNONEX;

using ELNONEX.UI;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.Networking.Messages;
using ELNONEX.HTTPRequests;
using ELNONEX.Challenge;
using UnityEngine.UI.Extension;
using ri.MainGame;
using ELNONEX.Networking;

public class GroupMatchUi : MonoBehaviour
{
    [SerializeField]
    private GameInviteUI m_gameInviteUi;

    [SerializeField]
    private GroupMatchMemberSelectionUi m_memberSelectionUi;

    [SerializeField]
    private GroupMatchRulesUi m_rulesUi;

    private ScrollRectSnapHorizontal m_scrollRectSnapHorizontal;

    /// <summary>
    /// Read only by DelayToSetRematchSelectedPage, so SetRematchInfo must store it before the timer
    /// fires.
    /// </summary>
    private GamePlayerStats.Data m_gamePlayerData; //To hold rematch data info - done when user has clicked on re-match btn.

    public GameInviteUI     m_GameInviteUI { get{ return m_gameInviteUi; } }
    public GroupMatchMemberSelectionUi m_MemberSelectionUi { get{ return m_memberSelectionUi; } }
    public GroupMatchRulesUi m_RulesUi { get{ return m_rulesUi; } }

    //used to check whether the group match is started from quick match screen or not
    public bool QuickFriendsMatch { get; set; }

    //used to store the quick friends match channel name
    public string QuickFriendsMatchChannelName { get; set; }

    /// <summary>
    /// Listener for the quick-match launch event. OnDestroy destroys it and sets it to null, which
    /// is why Show checks it for null.
    /// </summary>
    private EventListener m_listener = new EventListener();

    public void Show()
    {
        if( m_listener != null )
        {
            m_listener.ListenForEvent( (int)EGameEvents.APPLICATION_LAUNCH_FRIEND_QUICK_MATCH, new EventListener.EventCallback(OnShowLevelUp), 0);
        }

        // Cached here and used later by DelayToSetRematchSelectedPage, so Show must run before a
        // rematch timer fires.
        m_scrollRectSnapHorizontal = GetComponent<ScrollRectSnapHorizontal>();
        // add some callback for specific page, like MemberSelection page
        m_scrollRectSnapHorizontal.SetSelectPageCallback(OnSelectPageCallback);
        // always default to show member selection page
        m_scrollRectSnapHorizontal.SelectPage(0);

        // Both pages get this reference before the cost labels update, because their handlers
        // reach back into this object.
        m_memberSelectionUi.SetGroupMatchUiRef(this);
        m_rulesUi.SetGroupMatchUiRef(this);

        // turn off matchmaking timeout
        Services.Get<EventManager>().SendEvent((int)EGameEvents.MainGame_HideMatchMakingCountDown, false);

        m_memberSelectionUi.UpdateMatchCostText();
        // The rules page cost uses the member count currently selected on the member page.
        m_RulesUi.UpdateMatchCostText( m_memberSelectionUi.GetMatchMemberNum() );

        // move the group match UI to last sibling.
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.transform.SetAsLastSibling();
        // The settings screen hides and re-shows this screen through these callbacks.
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenOpened = this.OnSettingScreenOpenCallback;
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenClosed = this.OnSettingScreenCloseCallback;
    }

    private void OnSelectPageCallback()
    {
        // Refreshes the member page, through its Show, whenever the pager lands on that page.
        // Other pages do nothing.
        if( m_scrollRectSnapHorizontal.GetCurrentPageName().Equals("MemberSelection") )
        {
            // update online status
            var t = m_scrollRectSnapHorizontal.GetPage( "MemberSelection" );
            if( null == t )
            {
               return;
            }
            var ui = t.GetComponent<GroupMatchMemberSelectionUi>();
            if(null != ui)
                ui.Show();
        }
    }

    private void OnSettingScreenOpenCallback()
    {
        gameObject.SetActive( false );
    }

    private void OnSettingScreenCloseCallback()
    {
        gameObject.SetActive( true );
        // After the settings screen closes, the member page refreshes again if it is the current
        // page.
        OnSelectPageCallback();
    }

    void OnDestroy()
    {
        if( m_listener != null )
        {
            m_listener.Destroy();
            m_listener = null;
        }

        // Leaves the bottom bar holding no callbacks into this destroyed screen.
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenOpened = null;
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenClosed = null;
    }

    public void OnCloseBtnClick()
    {
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(false);
        ManagerComponent<MainUiManager>.Instance.ShowBottomBar();
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowCoinBtn(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBillBtn(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowUserProfileBtn(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowUserProfileBtn(true);

        // Clears the rematch flag and re-enables the matchmaking countdown that Show turned off.
        Services.Get<NetworkDataManager>().IsReMatch = false;

        // turn on matchmaking timeout
        Services.Get<EventManager>().SendEvent((int)EGameEvents.MainGame_HideMatchMakingCountDown, true);

        // Restore lobby listener
        ManagerComponent<PopupManager>.Instance.EnableCurrentBasePage();

        // clear background
        ManagerComponent<MainUiManager>.Instance.CloseGroupMatchUI();

        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenOpened = null;
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenClosed = null;
    }

    public int GetTeamSize()
    {
        if( m_memberSelectionUi != null )
        {
            // For example, 4 selected members give a team size of 2; an odd count rounds down.
            return m_memberSelectionUi.GetMatchMemberNum()/2;
        }
        return 2; // default 1v1, please check it in inspector.
    }

    /// <summary>
    /// Forwards the given data as the same notification event that StartGroupMatchImpl sends, then
    /// closes this window. No custom match data is built here.
    /// </summary>
    public void Rematch( GameEventTypes.GroupMatchPlayerData p_data )
    {
        RiDebug.Log("Try to re-match, not implement");
        // make server to handle org: from hostUserId
        Services.Get<EventManager>().SendEvent( (int)EGameEvents.NetworkCmd_SendPushNotificationToFriends, p_data );

        ManagerComponent<PopupManager>.Instance.CloseWindow(gameObject);
    }

    public void AddExtraPlayerAndDefaultTo1v1( GetFriends.FriendListData p_extraPlayer )
    {

        // disable member collection controller
        GetComponent<ScrollRectSnapHorizontal>().SetPageDisable(0);
        // Page 0 is disabled. The player is added with the same false flag that a rematch uses for
        // blue players, and member toggle 0 is chosen.
        m_memberSelectionUi.AddExtraPlayer( p_extraPlayer.user.appDisplayName, p_extraPlayer.user.userId , false );
        m_memberSelectionUi.SetTeamMemberToggle(0);
    }

    public void SetRematchInfo( GamePlayerStats.Data gameData )
    {
        m_gamePlayerData = gameData;
        // Waits 0.3 seconds before applying the rematch in DelayToSetRematchSelectedPage.
        Services.Get<TimerManager>().Schedule(0.3f, DelayToSetRematchSelectedPage, null);
    }

    private void DelayToSetRematchSelectedPage( Timer timer )
    {
        var redLen = m_gamePlayerData.redStats.Length;
        var blueLen = m_gamePlayerData.blueStats.Length;
        // Picks the member-count toggle from the previous match's player total: 2 players select
        // toggle 0, 4 select toggle 1, and any other total selects toggle 2.
        int totalLen = redLen + blueLen;
        if( totalLen == 2 )
            m_memberSelectionUi.SetTeamMemberToggle(0);
        else if(totalLen == 4 )
            m_memberSelectionUi.SetTeamMemberToggle(1);
        else
            m_memberSelectionUi.SetTeamMemberToggle(2);

        // Red players are added with true and blue players with false; the pager then moves to
        // page 1.
        for( int i = 0; i < m_gamePlayerData.redStats.Length; ++i)
        {
            m_memberSelectionUi.AddExtraPlayer(m_gamePlayerData.redStats[i].name, m_gamePlayerData.redStats[i].userID, true);
        }
        for(int i = 0; i < m_gamePlayerData.blueStats.Length; ++i)
        {
            m_memberSelectionUi.AddExtraPlayer(m_gamePlayerData.blueStats[i].name, m_gamePlayerData.blueStats[i].userID, false );
        }

        m_scrollRectSnapHorizontal.SelectPage(1);
    }

    /// <summary>
    /// set the position of group match quick match screen
    /// </summary>
    /// <param name="data"></param>
    private EventResult OnShowLevelUp(object data)
    {
        // Moves this screen to y 2000 in local space when the quick-match launch event arrives,
        // and returns null as its event result.
        RectTransform rectTr = this.gameObject.GetComponent<RectTransform>();
        if (null != rectTr)
        {
            rectTr.localPosition = new Vector3(0f, 2000f);
        }
        return null;
    }
}
