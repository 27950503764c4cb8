/*
 * Drives the rankings screen: it opens and preloads the rankings view, turns tab and sub-tab
 * clicks into server requests, and fills the view with ranker rows when the answers arrive as game
 * events. Each data request is paired with a listener that unsubscribes itself on first delivery,
 * and the same listeners are dropped on a tab switch or hide so that only the most recent request
 * updates the screen. Tournament data comes from TournamentService, while the coin and winner
 * boards come from TopPlayers and LeaderboardsListFriends requests. Row and popup actions send
 * friend requests, unfriend players or open profiles, using m_currentOperateIndex to reach the
 * affected row. A global loading overlay is raised before each request and lowered on every
 * completion or error path.
 */
using UnityEngine;
using ELNONEX.UI.Views;
using static ELNONEX.HTTPRequests.GetProfile;
using ELNONEX.Service;
using ELNONEX.Utils;
using ELNONEX.Event;

using System.Collections.Generic;

namespace ELNONEX.UI.Tasks
{
    public class RankingsUITask : ELNONEX.StateManagement.Task
    {
	    /// <summary>
	    /// The integer values double as main tab indices passed to the view's OnToggle: RankMode 0,
	    /// SliverMode 1, WinningMode 2. None (-1) means no tab has loaded yet, so the next tab
	    /// press always fetches.
	    /// </summary>
	    public enum RankerMode
	    {
		    None = -1,
		    RankMode,
		    SliverMode,
		    WinningMode,
	    }

        /// <summary>
        /// Selects which sub-tab group the view enables. RankMode uses TournamentMode, while
        /// SliverMode and WinningMode both use SliverWinMode.
        /// </summary>
        public enum MainMode
        {
            None = -1,
            TournamentMode,
            SliverWinMode,
        }

        /// <summary>
        /// The integer values 0 to 3 are sent to SetSubTabEnable and compared directly with the int
        /// payload of UI_RANKINGS_SubTabsPressed.
        /// </summary>
        public enum SubRankMode
        {
            None = -1,
            TournamentGlobalSubRank,
            TournamentFriendsSubRank,
            SliverWinGlobalSubRank,
            SliverWinFriendsSubRank,
        }

	    public const string UI_PREFAB_PATH = "converted/RankingsUi.prefab";

	    private RankingsView m_view;
	    /// <summary>
	    /// The last global top-players result, kept so the global sub-tab can be redrawn without a
	    /// new request. Hiding the screen does not clear it.
	    /// </summary>
	    private LeaderboardRankerDataRoot	m_rankersDataRoot = null;
        /// <summary>
        /// The cached friends leaderboard. Show(false) resets it to null.
        /// </summary>
        private LeaderboardRankerDataRoot   m_frinedRankersDataRoot = null;
	    /// <summary>
	    /// Row index of the player most recently acted on, looked up by user ID. Later dialog
	    /// callbacks read it to find the name and buttons of that row.
	    /// </summary>
	    private int	m_currentOperateIndex = -1;

	    private RankerMode	m_rankerMode = RankerMode.None;
        private SubRankMode m_subRankMode = SubRankMode.None;

        /// <summary>
        /// User IDs whose profiles were requested for the current list. OnGotOthersProfilesDone
        /// reads it to fill in levels once the profiles arrive.
        /// </summary>
        private List<long> m_tempUserListForUpdateLevel = new List<long>();

        /// <summary>
        /// Vertical offset added when positioning the head-icon popup in OnHeadIconPressed.
        /// </summary>
        const float deltaPosY = 60f;

        public RankingsUITask()
	    {
		    // The view is created and preloaded here, but it only appears when Show(true) runs.
		    m_view = MainUiManager.Instance.GetView<RankingsView>(UI_PREFAB_PATH);
            m_view.Preload();

		    // The view reports when it is loaded and when it is destroyed. OnRankingsChanged
		    // stores the new view reference or null, which is why Show checks m_view for null.
		    ListenForEvent(EGameEvents.UI_RANKINGS_Loaded, OnRankingsChanged, true);
		    ListenForEvent(EGameEvents.UI_RANKINGS_Destroyed, OnRankingsChanged, true);
		    ListenForEvent(EGameEvents.UI_RANKINGS_BackPressed, OnBackPressed);
		    ListenForEvent(EGameEvents.UI_RANKINGS_FriendRequestPressed, OnFriendRequestPressed);
		    ListenForEvent(EGameEvents.UI_RANKINGS_UnFriendRequestPressed, OnUnFriendRequestPressed);
		    ListenForEvent(EGameEvents.UI_RANKINGS_ViewProfilePressed, OnViewProfilePressed);
		    ListenForEvent(EGameEvents.UI_RANKINGS_RANKS_TAB_CLICK, OnRanksTabClick);
		    ListenForEvent(EGameEvents.UI_RANKINGS_SLIVERS_TAB_CLICK, OnSliversTabClick);
		    ListenForEvent(EGameEvents.UI_RANKINGS_WINS_TAB_CLICK, OnWinsTabClick);
            ListenForEvent(EGameEvents.UI_RANKINGS_SubTabsPressed, OnSubTabsPressed);

            ListenForEvent(EGameEvents.UI_RANKINGS_HeadIconPressed, OnHeadIconPressed);
            ListenForEvent(EGameEvents.UI_RANKINGS_ClosePopupClicked, OnClosePopupClicked);

            ListenForEvent(EGameEvents.Leaderboard_ShowErrorPopup, OnShowErrorPopup);
        }

        /// <summary>
        /// Tears down the task's own state first, then the view, if one still exists.
        /// </summary>
        public override void Destroy()
	    {
		    base.Destroy();
		    if (null != m_view)
		    {
			    m_view.Destroy();
		    }
	    }

	    /// <summary>
	    /// Pausing and resuming simply hide and show the screen. Resuming therefore re-runs the
	    /// full tab reset and fetch.
	    /// </summary>
	    public override void Pause()
	    {
		    Show(false);
	    }
	    public override void Resume()
	    {
		    Show(true);
	    }

	    public override void Show(bool show)
	    {
            if (null == m_view)
		    {
			    return;
		    }

		    if (show)
		    {
                // After the transition starts, the shared top panel is adjusted for this screen,
                // and the first tab is forced. Because hiding resets m_rankerMode to None,
                // OnTabsPressed always refetches here instead of returning early.
                m_view.TransitionIn(null);

                Services.Get<EventManager>().SendEvent(EGameEvents.UI_CURRENCY_HIDE, true);
                Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_TOP_PANEL_SET_INFO_TYPE, 172);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_HOME_TOP_PANEL_DISPLAY_AVATAR, false);

                OnTabsPressed((int)RankerMode.RankMode);
            }
            else
            {
			    // Hiding discards rows and the friends cache, and drops all pending data
			    // listeners. A response that arrives after the screen closes then has no handler
			    // and cannot fill a hidden view.
			    m_view.ClearRankingPlayers();
                m_rankerMode = RankerMode.None;
                m_frinedRankersDataRoot = null;

                StopListeningForEvent(EGameEvents.Leaderboard_SendTopPlayers);
                StopListeningForEvent(EGameEvents.Leaderboard_SendFriendsLeaderboardsList);
                StopListeningForEvent(EGameEvents.Network_GotEventsTopRank);
                StopListeningForEvent(EGameEvents.Network_GotOthersProfilesDone);

                m_view.ClosePopup();
                m_view.TransitionOut(null);
            }
	    }

        /// <summary>
        /// One-shot handler for OnViewProfilePressed. It unsubscribes itself, lowers the loading
        /// overlay, and opens the profile popup only for a non-null profile.
        /// </summary>
        private EventResult OnGotOthersProfile(object evtData)
        {
            StopListeningForEvent(EGameEvents.Network_GotOthersProfile);

			Services.Get<EventManager>().SendEvent( EGameEvents.UI_MAIN_LOADING_DONE, false );
            ProfileDataRoot profile = (ProfileDataRoot)evtData;
            if (profile != null)
            {
                PopupManager.Instance.ShowPlayerProfile(profile);
            }

            return null;
        } 

        /// <summary>
        /// Replaces the view reference with whatever the load or destroy event carries; a null
        /// payload leaves m_view null.
        /// </summary>
        private EventResult OnRankingsChanged(object evtData)
        {
            m_view = (evtData != null) ? (RankingsView)evtData : null;
            return null;
        }

	    /// <summary>
	    /// Lowers any loading overlay before asking the main UI to switch back to home mode.
	    /// </summary>
	    private EventResult OnBackPressed(object evtData)
        {
			Services.Get<EventManager>().SendEvent( EGameEvents.UI_MAIN_LOADING_DONE, false );
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_CHANGE_MODE_HOME);

		    return null;
	    }

	    /// <summary>
	    /// The row is updated before the request is sent: its button is disabled and its label
	    /// changed, and the popup is updated and closed if it is open. The confirmation dialog
	    /// waits for the Network_SentFriendRequest result in OnFriendRequestCallBack.
	    /// </summary>
	    private EventResult OnFriendRequestPressed(object evtData)
        {
		    if(evtData is long)
            {
                long uid = (long)evtData;
                m_currentOperateIndex = m_view.GetRankingPlayerIndex(uid);
                m_view.SetFriendRequestButtonInterable(m_currentOperateIndex, false);
                m_view.SetFriendRequestButtonText(m_currentOperateIndex, 184);  //"Requested"
                if (m_view.IsPopupActive())
                {
                    m_view.SetPopupFriendRequestButtonInterable(false);
                    m_view.SetPopupFriendRequestButtonText(184);
                    m_view.ClosePopup();
                }

			    ELNONEX.HTTPRequests.SendFriendRequest.Send(uid);

				Services.Get<CountlyService>().SendFriendRequest("LB");
                ListenForEvent(EGameEvents.Network_SentFriendRequest, OnFriendRequestCallBack);
            }

		    return null;
	    }

	    /// <summary>
	    /// Nothing is removed until the player confirms with the dialog's right button. The popup
	    /// is closed as soon as the dialog loads, whatever the answer. The confirm callback reads
	    /// m_currentOperateIndex when the button is pressed, so it acts on whichever row that field
	    /// points to at that moment.
	    /// </summary>
	    private EventResult OnUnFriendRequestPressed(object evtData)
	    {
		    if(evtData is long)
            {
                long uId = (long)evtData;
                m_currentOperateIndex = m_view.GetRankingPlayerIndex(uId);

                PopupManager.Instance.LoadDialoguePopup(delegate(DialoguePopup p_popup)
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize(143));    //"Unfriend"
                    p_popup.SetBodyText(string.Format(LocalizationManager.Localize(144), m_view.GetOperateUserName(m_currentOperateIndex)));    //"Are you sure you want to remove {0} as a friend?"
                    p_popup.SetButtonCount(2);
                    p_popup.SetRightButtonCallback(delegate()
                    {
                        ELNONEX.Utils.Services.Get<FriendsService>().RemoveFriend(uId);
                        m_view.SetFriendRequestButtonInterable(m_currentOperateIndex, true);
                        m_view.SetFriendRequestButtonText(m_currentOperateIndex, 242);  //"Profile"
                        m_view.ShowFriendButton(m_currentOperateIndex, true);
                    });
                    m_view.ClosePopup();
                });

            }

		    return null;
	    }

		/// <summary>
		/// Raises the loading overlay and subscribes OnGotOthersProfile before asking PlayerManager
		/// for the profile, so the result is caught even if it is delivered during the call.
		/// </summary>
		private EventResult OnViewProfilePressed(object evtData)
	    {
		    if(evtData is long)
            {
                long uId = (long)evtData;
                m_currentOperateIndex = m_view.GetRankingPlayerIndex(uId);

				Services.Get<EventManager>().SendEvent( EGameEvents.UI_MAIN_LOADING_DONE, true );
                ListenForEvent(EGameEvents.Network_GotOthersProfile, OnGotOthersProfile);
                Services.Get<PlayerManager>().GetOrUpdateProfile(uId); ;
            }
		    return null;
	    }

	    private EventResult OnRanksTabClick(object eventData)
	    {
		    OnTabsPressed((int)RankerMode.RankMode);
		    return null;
	    }

	    private EventResult OnSliversTabClick(object eventData)
        {
		    OnTabsPressed((int)RankerMode.SliverMode);
		    return null;
	    }

	    private EventResult OnWinsTabClick(object eventData)
        {
		    OnTabsPressed((int)RankerMode.WinningMode);
		    return null;
	    }

	    /// <summary>
	    /// The view's toggle state is refreshed on every press, but reselecting the active mode
	    /// returns before any request. Each switch first drops the listeners of all three data
	    /// sources, then subscribes only the one for the new mode. The local player's summary row
	    /// is set with -1 rank and value until data arrives.
	    /// </summary>
	    private void OnTabsPressed(int tab)
	    {
		    m_view.OnToggle(tab);
		    RankerMode rankerModeSelect = (RankerMode)tab;
		    if(rankerModeSelect == m_rankerMode)
            {
                return;
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.UI_MAIN_LOADING_DONE, true);

		    m_rankerMode = rankerModeSelect;
            StopListeningForEvent(EGameEvents.Leaderboard_SendTopPlayers);
            StopListeningForEvent(EGameEvents.Leaderboard_SendFriendsLeaderboardsList);
            StopListeningForEvent(EGameEvents.Network_GotEventsTopRank);
            LocalPlayerCtrl player = Services.Get<PlayerManager>().GetLocalPlayer(false);
            m_view.SetMyRankerPlayer(player.UserId, player.GetProfile().appDisplayName, -1, -1, player.GetProfile().data.level);
            switch (m_rankerMode)
		    {
		        case RankerMode.RankMode:
				// Tournament results arrive through Network_GotEventsTopRank. The completion
				// callback here only handles the case with no current and no last event: it shows
				// the empty message and lowers the overlay.
				ListenForEvent(EGameEvents.Network_GotEventsTopRank, OnGotTopEventRank);

                m_view.SetSubTabGroupEnable((int)MainMode.TournamentMode);
                m_subRankMode = SubRankMode.TournamentGlobalSubRank;
                m_view.SetSubTabEnable((int)m_subRankMode);
                Services.Get<TournamentService>().QueryRankList(delegate() {
                    if (Services.Get<TournamentService>().CurrentEvent == null && Services.Get<TournamentService>().LastEvent == null)
                    {
                        m_view.ClearRankingPlayers();
                        m_view.ShowNoDataMessage(true);
                        Services.Get<EventManager>().SendEvent(EGameEvents.UI_MAIN_LOADING_DONE, false);
                    }
                });
			    break;

		        // The silver and wins tabs differ only in the leaderboard key sent. Both start on
		        // the global sub-tab and are handled by OnGetRankersDataComplete.
		        case RankerMode.SliverMode:
                ListenForEvent(EGameEvents.Leaderboard_SendTopPlayers, OnGetRankersDataComplete);

                m_view.SetSubTabGroupEnable((int)MainMode.SliverWinMode);
                m_subRankMode = SubRankMode.SliverWinGlobalSubRank;
                m_view.SetSubTabEnable((int)m_subRankMode);

                HTTPRequests.TopPlayers.Send("weekly-won-coins", 0, 20, 10, 10);
                break;

		        case RankerMode.WinningMode:
				ListenForEvent(EGameEvents.Leaderboard_SendTopPlayers, OnGetRankersDataComplete);

                m_view.SetSubTabGroupEnable((int)MainMode.SliverWinMode);
                m_subRankMode = SubRankMode.SliverWinGlobalSubRank;
                m_view.SetSubTabEnable((int)m_subRankMode);

                HTTPRequests.TopPlayers.Send("top-winners", 0, 20, 10, 10);
                break;
		    }
	    }

        /// <summary>
        /// Reselecting the current sub-tab does nothing. In tournament mode the list for the chosen
        /// rank type is read from TournamentService without a request. In the other modes, the
        /// global list is redrawn from m_rankersDataRoot, and the friends list is requested on
        /// every selection with the overlay raised. Nothing happens if no global data has been
        /// received yet.
        /// </summary>
        private EventResult OnSubTabsPressed(object evtData)
        {
            if (evtData is int)
            {
                if (((int)m_subRankMode) == (int)evtData)
                {
                    return null;
                }

                m_subRankMode = (SubRankMode)evtData;
                m_view.SetSubTabEnable((int)m_subRankMode);
                if (m_rankerMode == RankerMode.RankMode)
                {
                    List<TournamentService.PlayerRankData> playersData = null;
                    if ((int)m_subRankMode == (int)SubRankMode.TournamentGlobalSubRank)
                    {
                        playersData = Services.Get<TournamentService>().GetPlayerDataByRankType(TournamentService.RankType.Global);
                    }
                    else if (m_subRankMode == SubRankMode.TournamentFriendsSubRank)
                    {
                        playersData = Services.Get<TournamentService>().GetPlayerDataByRankType(TournamentService.RankType.Friend);
                    }

                    if (playersData != null)
                    {
                        ShowTab(playersData);
                    }
                }
                else if (m_rankerMode == RankerMode.SliverMode || m_rankerMode == RankerMode.WinningMode)
                {
                    if (m_rankersDataRoot != null)
                    {
                        if (m_subRankMode == SubRankMode.SliverWinGlobalSubRank)
                        {
                            ShowTab(m_rankersDataRoot.data);
                        }
                        else if (m_subRankMode == SubRankMode.SliverWinFriendsSubRank)
                        {
                            Services.Get<EventManager>().SendEvent(EGameEvents.UI_MAIN_LOADING_DONE, true);

                            if (m_frinedRankersDataRoot == null)
                            {
                                ListenForEvent(EGameEvents.Leaderboard_SendFriendsLeaderboardsList, OnGetFriendRankersData);
                                // The boolean selects the silver board when true and the wins
                                // board otherwise.
                                HTTPRequests.LeaderboardsListFriends.Send(m_rankerMode == RankerMode.SliverMode);
                            }
                            else
                            {
                                ListenForEvent(EGameEvents.Leaderboard_SendFriendsLeaderboardsList, OnGetFriendRankersData);
                                HTTPRequests.LeaderboardsListFriends.Send(m_rankerMode == RankerMode.SliverMode);
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A one-shot callback. The confirmation dialog appears only when the payload is a non-null
        /// true. Otherwise the row stays in the "Requested" state set in OnFriendRequestPressed.
        /// </summary>
        private EventResult OnFriendRequestCallBack(object evtData)
        {
            StopListeningForEvent(EGameEvents.Network_SentFriendRequest);

            if (evtData != null && (bool)evtData)
            {
                PopupManager.Instance.LoadDialoguePopup(delegate(DialoguePopup p_popup)
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize(184));   //, "REQUESTED"
                    p_popup.SetBodyText(string.Format(LocalizationManager.Localize(185), m_view.GetOperateUserName(m_currentOperateIndex)));    // "Friend request to {0} has been sent.", 

                });
            }

            return null;
        }

        /// <summary>
        /// A null payload maps to -1 and shows the generic message. Any other value is cast to int
        /// and shown in a formatted message, for example code 500 formatted into string 695. The
        /// overlay is lowered in both cases.
        /// </summary>
        private EventResult OnShowErrorPopup(object p_errorCode)
        {
            int errorCode = -1;
            if (p_errorCode != null)
            {
                errorCode = (int)p_errorCode;
            }

            PopupManager.Instance.LoadDialoguePopup(delegate(DialoguePopup p_popup)
            {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize(54));   //, "OOPS..."
                if (errorCode == -1)
                {
                    p_popup.SetBodyText(LocalizationManager.Localize(118));    // "Something went wrong, please try again later.",
                }
                else
                {
                    p_popup.SetBodyText(LocalizationManager.LocalizeFormat(695, new object[] { errorCode }));
                }
                p_popup.SetRightButtonText(LocalizationManager.Localize(117));
            });

            Services.Get<EventManager>().SendEvent(EGameEvents.UI_MAIN_LOADING_DONE, false);
            return null;
        }

        /// <summary>
        /// Caches and draws the friends board after PostProcess, and unsubscribes first so a
        /// repeated request gets a fresh listener. The overlay is lowered even when the payload is
        /// not a LeaderboardRankerDataRoot.
        /// </summary>
        private EventResult OnGetFriendRankersData(object p_data)
        {
            StopListeningForEvent(EGameEvents.Leaderboard_SendFriendsLeaderboardsList);
            m_frinedRankersDataRoot = p_data as LeaderboardRankerDataRoot;

            if (m_frinedRankersDataRoot != null)
            {
                m_frinedRankersDataRoot.data.PostProcess();
                ShowTab(m_frinedRankersDataRoot.data);
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.UI_MAIN_LOADING_DONE, false);
            return null;
        }

	    /// <summary>
	    /// On valid data, ShowTab lowers the overlay. The else branch lowers it when the payload is
	    /// null or of another type.
	    /// </summary>
	    private EventResult OnGetRankersDataComplete(object data)
	    {
            StopListeningForEvent(EGameEvents.Leaderboard_SendTopPlayers);
            m_rankersDataRoot = data as LeaderboardRankerDataRoot;

		    if(m_rankersDataRoot != null)
            {

                m_rankersDataRoot.data.PostProcess();
                ShowTab(m_rankersDataRoot.data);
            }
            else
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_MAIN_LOADING_DONE, false);
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the list from scratch. Rankers are sorted on the client by the leaderboard's
        /// rank type. Profiles missing from the cache are requested in the background so their
        /// levels can be filled in later. A null or empty list shows the no-data message instead.
        /// </summary>
        private void ShowTab(LeaderboardRankerData p_data) 
	    {
            m_view.ClearRankingPlayers();

            if (p_data != null && p_data.m_Rankers.Count > 0) 
		    {
                m_view.ShowNoDataMessage(false);

                List<LeaderboardSingleRankerData> rankers = HTTPRequests.TopPlayers.GetClientSortedRankList(p_data, p_data.leaderboard.RankType);

                // A failed sort clears the overlay and returns early.
                if (rankers == null)
                {
                    RiDebug.LogError("Sorted Leaderboard Data Error");
                    Services.Get<EventManager>().SendEvent(EGameEvents.UI_MAIN_LOADING_DONE, false);
                    return;
                }

                m_tempUserListForUpdateLevel.Clear();
                // The Clear affects the previous list object, and then the field is pointed at a
                // new list. OnGotOthersProfilesDone reads whatever list the field holds when it
                // runs.
                m_tempUserListForUpdateLevel = CheckAskForUserProfile(rankers);
                if (m_tempUserListForUpdateLevel.Count > 0)
                {
                    Services.Get<PlayerManager>().UpdateProfile(m_tempUserListForUpdateLevel);
                    ListenForEvent(EGameEvents.Network_GotOthersProfilesDone, OnGotOthersProfilesDone);
                }

			    AddRanker(rankers);
		    } 
            else 
            {
                m_view.ShowNoDataMessage(true);
            }
		    Services.Get<EventManager>().SendEvent(EGameEvents.UI_MAIN_LOADING_DONE, false);
	    }

        #region Tournament
        private EventResult OnGotTopEventRank(object eventData)
	    {
			// Loading is cleared again before the early return when the payload is null.
			Services.Get<EventManager>().SendEvent( EGameEvents.UI_MAIN_LOADING_DONE, true );

            // One-shot: the global tournament list is read from TournamentService rather than from
            // the payload. The payload is only checked for null.
            StopListeningForEvent(EGameEvents.Network_GotEventsTopRank);

            ri.Data.TournamentResponseData.EventsRankData_Server eventsRankDataServer = (ri.Data.TournamentResponseData.EventsRankData_Server)eventData;
        
		    if (eventsRankDataServer == null)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_MAIN_LOADING_DONE, false);
                return null;
            }

            List<TournamentService.PlayerRankData> playersData = Services.Get<TournamentService>().GetPlayerDataByRankType(TournamentService.RankType.Global);
            if (playersData != null)
            {
                ShowTab(playersData);

                // update player tier, star
                UpdatePlayerRankdata(playersData);
            }
            else
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_MAIN_LOADING_DONE, false);
            }

            return null;
        }

        /// <summary>
        /// Applies cached profile levels to the rows of each pending user, skipping profiles still
        /// missing. It then clears the list, unsubscribes, and lowers the overlay.
        /// </summary>
        private EventResult OnGotOthersProfilesDone(object evtData)
        {
            if (m_tempUserListForUpdateLevel != null && m_tempUserListForUpdateLevel.Count > 0)
            {
                for (int i = 0; i < m_tempUserListForUpdateLevel.Count; i++)
                {
                    ProfileDataRoot profile = Services.Get<PlayerManager>().GetProfile(m_tempUserListForUpdateLevel[i]);
                    if (profile != null)
                    {
                        m_view.SetUserLevel(m_tempUserListForUpdateLevel[i], profile.data.level);
                    }
                }
                m_tempUserListForUpdateLevel.Clear();
            }

            StopListeningForEvent(EGameEvents.Network_GotOthersProfilesDone);

            Services.Get<EventManager>().SendEvent(EGameEvents.UI_MAIN_LOADING_DONE, false);
            return null;
        }

        /// <summary>
        /// Taps on the local player's own icon are ignored. The popup is placed at the grid Y plus
        /// the icon Y plus deltaPosY. For example, a grid at 100 and an icon at -300 give -140. It
        /// is filled only when the profile is cached and the row exists.
        /// </summary>
        private EventResult OnHeadIconPressed(object evtData)
        {
            if (evtData is long)
            {
                long uId = (long)evtData;
                if (Services.Get<PlayerManager>().GetLocalPlayerUserID() == uId)
                {
                    return null;
                }

                m_currentOperateIndex = m_view.GetRankingPlayerIndex(uId);

                float setPosY = m_view.GetPlayerListGridObjectPosY() + m_view.GetCurrentPickedHeadIconPosY(uId) + deltaPosY;
                m_view.SetPopupPosition(setPosY);

                ProfileDataRoot profile = Services.Get<PlayerManager>().GetProfile(uId);
                if (profile != null)
                {
                    RankerPlayerView players = m_view.GetOperateRankerPlayer(m_currentOperateIndex);
                    if (null != players)
                    {
                        m_view.SetupPopup(uId, players.GetUserName(), profile.data.matchmaking_region, players.GetUserValue(), 
                            Services.Get<OnlineStatusChecker>().GetUserStatus(uId), Services.Get<FriendsService>().IsFriend(uId), Services.Get<FriendsService>().HasSentRequest(uId), players.TournamentTier, players.TournamentStar);
                    }
                }
            }
            return null;
        }

        private EventResult OnClosePopupClicked(object evtData)
        {
            m_view.ClosePopup();
            return null;
        }

        /// <summary>
        /// Tournament counterpart of the leaderboard ShowTab. It skips client-side sorting and uses
        /// the list order as provided.
        /// </summary>
        private void ShowTab(List<TournamentService.PlayerRankData> playersData)
        {
            m_view.ClearRankingPlayers();

            if (playersData != null && playersData.Count > 0)
            {
                m_view.ShowNoDataMessage(false);

                m_tempUserListForUpdateLevel.Clear();
                m_tempUserListForUpdateLevel = CheckAskForUserProfile(playersData);
                if (m_tempUserListForUpdateLevel.Count > 0)
                {
                    Services.Get<PlayerManager>().UpdateProfile(m_tempUserListForUpdateLevel);
                    ListenForEvent(EGameEvents.Network_GotOthersProfilesDone, OnGotOthersProfilesDone);
                }

                AddRanker(playersData);
            }
            else
            {
                m_view.ShowNoDataMessage(true);
            }
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_MAIN_LOADING_DONE, false);
        }

        
        /// <summary>
        /// Returns the IDs of rankers whose profiles PlayerManager has not loaded, in list order.
        /// An empty input gives an empty list.
        /// </summary>
        private List<long> CheckAskForUserProfile(List<LeaderboardSingleRankerData> rankerList)
        {
            List<long> askForUsers = new List<long>();

            for (int i = 0; i < rankerList.Count; i++)
            {
                bool loaded = Services.Get<PlayerManager>().HasLoadedUserProfile(rankerList[i].userid);

                if (!loaded)
                {
                    askForUsers.Add(rankerList[i].userid);
                }
            }

            return askForUsers;
        }

        private List<long> CheckAskForUserProfile(List<TournamentService.PlayerRankData> rankerList)
        {
            List<long> askForUsers = new List<long>();

            for (int i = 0; i < rankerList.Count; i++)
            {
                bool loaded = Services.Get<PlayerManager>().HasLoadedUserProfile(rankerList[i].UserId);

                if (!loaded)
                {
                    askForUsers.Add(rankerList[i].UserId);
                }
            }

            return askForUsers;
        }

	    /// <summary>
	    /// The value column uses won by default and value in SliverMode. On the friends sub-tab,
	    /// the rank is the list index i. Skipped nameless entries still use up an index, so if
	    /// entry 1 has no name, entry 2 is shown as rank 2. The local player's row also updates the
	    /// summary row.
	    /// </summary>
	    private void AddRanker(List<LeaderboardSingleRankerData> rankerList) 
	    {
		    for (int i = 0; i < rankerList.Count; i++) 
		    {
                if (string.IsNullOrEmpty(rankerList[i].name))
                {
                    continue;
                }

                int rank = rankerList[i].rank;
                int value = rankerList[i].won;

                switch (m_rankerMode)
                {
                    case RankerMode.SliverMode:
                        value = rankerList[i].value;
                        break;
                    default:
                        break;
                }

                if (m_subRankMode == SubRankMode.SliverWinFriendsSubRank)
                {
                    rank = i;
                }

                AddRanker(rankerList[i].userid, rankerList[i].name, rank, value);
                if (rankerList[i].userid == Services.Get<PlayerManager>().GetLocalPlayer(false).UserId)
		        {
                    SetMyRankerPlayer(rankerList[i], rank);
                }
            }
	    }

        /// <summary>
        /// On the tournament friends sub-tab, int.MaxValue ranks become -1, and ranked players are
        /// numbered 0, 1, 2 in order. For example, RankNums 3, MaxValue, 7 become 0, -1, 1. If the
        /// local player is missing or unranked, their ranked data is fetched asynchronously for the
        /// summary row.
        /// </summary>
        private void AddRanker(List<TournamentService.PlayerRankData> rankerList) 
	    {
            bool hasMeInList = false;
            int indexNumber = 0;

            for (int i = 0; i < rankerList.Count; i++) 
		    {
			    if (string.IsNullOrEmpty(rankerList[i].PlayerName)) 
			    {
				    continue;
			    }

                int rank = rankerList[i].RankNum;

                if (m_subRankMode == SubRankMode.TournamentFriendsSubRank)
                {
                    if (rank == int.MaxValue)
                    {
                        rank = -1;
                    }

                    if (rank != -1)
                    {
                        rank = indexNumber;
                        indexNumber++;
                    }
                }

			    AddRanker(rankerList[i].UserId, rankerList[i].PlayerName, rank, 0, rankerList[i].TierNum, rankerList[i].StarNum);
			    if (rankerList[i].UserId == Services.Get<PlayerManager>().GetLocalPlayer(false).UserId) 
			    {
                    SetMyRankerPlayer(rankerList[i], rank);
                    if (rank >= 0)
                    {
                        hasMeInList = true;
                    }
			    }
		    }

            if (!hasMeInList)
            {
                Services.Get<PlayerManager>().GetPlayerRankedData(Services.Get<PlayerManager>().GetLocalPlayer(false).UserId,
                    UpdateMyPlayerRankedDataCallback);
            }
        }

	    /// <summary>
	    /// The view creates the row slot for the given rank, and a RankerPlayerTask fills it. The
	    /// level comes from a cached profile, or is 0 until OnGotOthersProfilesDone updates it.
	    /// </summary>
	    private void AddRanker(long userID, string name, int rank, int value, int tier = 0, int star = 0) 
	    {
		    ProfileDataRoot profile = Services.Get<PlayerManager>().GetProfile(userID);
            RankerPlayerTask rankerTask = new RankerPlayerTask(m_view.AddRankerPlayer(rank));
		    if (profile != null) 
		    {
			    rankerTask.Init(userID, name, rank, value, profile.data.level, tier, star);
		    } 
		    else 
		    {
                rankerTask.Init(userID, name, rank, value, 0, tier, star);
            }
	    }

        private void UpdateRankerLevel(long userID, int level)
        {
            m_view.SetUserLevel(userID, level);
        }

        private void SetMyRankerPlayer(TournamentService.PlayerRankData player, int rank = -1)
        {
            if (player.RankNum >= int.MaxValue)
            {
                rank = -1;
            }

            // 如果玩家沒有比賽紀錄，則將名次等資料顯示空白
            LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(false);
            if (player != null)
            {
                // On the friends sub-tab, the summary shows the recomputed friends index;
                // otherwise it shows the server RankNum.
                int rankValue = (m_subRankMode == SubRankMode.TournamentFriendsSubRank) ? rank : player.RankNum;
                m_view.SetMyRankerPlayer(player.UserId, localPlayer.GetProfile().appDisplayName, rankValue, 0, localPlayer.GetProfile().data.level, player.TierNum, player.StarNum);
            }
            else
            {
                m_view.SetMyRankerPlayer(localPlayer.UserId, localPlayer.GetProfile().appDisplayName, -1, -1, localPlayer.GetProfile().data.level);
            }
        }

        private void SetMyRankerPlayer(LeaderboardSingleRankerData player, int rank = -1)
        {
        

            // 如果玩家沒有比賽紀錄，則將名次等資料顯示空白
            LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(false);
            if (player != null)
            {
                // The value shown is wins on the wins tab and value otherwise. The rank is the
                // list index on the friends sub-tab, matching the row numbering in AddRanker.
                int rankValue = (m_rankerMode == RankerMode.WinningMode) ? player.won : player.value;
                int rankNum = (m_subRankMode == SubRankMode.SliverWinFriendsSubRank) ? rank : player.rank;
                m_view.SetMyRankerPlayer(player.userid, localPlayer.GetProfile().appDisplayName, rankNum, rankValue, localPlayer.GetProfile().data.level);
            }
            else
            {
                m_view.SetMyRankerPlayer(localPlayer.UserId, localPlayer.GetProfile().appDisplayName, -1, -1, localPlayer.GetProfile().data.level);
            }
        }

        /// <summary>
        /// Passes each player's tier, rank and star to PlayerManager. An UpdateRankView event with
        /// the user ID is sent only for entries where PlayerManager reports a change.
        /// </summary>
        private void UpdatePlayerRankdata(List<TournamentService.PlayerRankData> playersData)
        {
            for (int i = 0; i < playersData.Count; i++)
            {
                bool result = Services.Get<PlayerManager>().UpdatePlayerRankData(playersData[i].UserId, playersData[i].TierNum, playersData[i].RankNum, playersData[i].StarNum);
                if (result == true)
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.UpdateRankView, playersData[i].UserId);
                }
            }
        }

        /// <summary>
        /// Ignores null results and results for any user other than the local player. The server
        /// tier is converted with GetTierNumByServerFormat before display.
        /// </summary>
        private void UpdateMyPlayerRankedDataCallback(HTTPRequests.GetRankedDataRequest.RankedPlayerItem rankedData)
        {
            if (rankedData == null)
            {
                return;
            }

            if (rankedData.userid.Equals(Services.Get<PlayerManager>().GetLocalPlayer(false).UserId))
            {
                m_view.ShowMyTierAndStar(rankedData.rank, Services.Get<TournamentService>().GetTierNumByServerFormat(rankedData.tier), rankedData.won);
            }
        }

        #endregion Tournament

        /// <summary>
        /// Runs each frame and toggles the rank-1 effect at a grid Y of 600. For example, an active
        /// effect at 650 is turned off, and an inactive one at 500 is turned on. At 600 it stays
        /// on.
        /// </summary>
        public override void Update(float deltaTime)
        {
            if (m_view.GetRank1VFXActive() && m_view.GetPlayerListGridObjectPosY() > 600)
            {
                m_view.SetRank1VFXActive(false);
            }
            else
            {
                if (!m_view.GetRank1VFXActive() && m_view.GetPlayerListGridObjectPosY() <= 600)
                {
                    m_view.SetRank1VFXActive(true);
                }
            }
        }
    }
}
