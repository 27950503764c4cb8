/*
 * Drives the rankings screen by turning UI events from a RankingsView into leaderboard or
 * tournament queries and filling the view with the results. A tab press picks a RankerMode,
 * registers a listener for the matching network event and starts the request. The handler then
 * unsubscribes, caches or reads the data and passes it to one of the two ShowTab overloads.
 * ShowTab clears the list and requests any uncached profiles, so OnGotOthersProfilesDone can patch
 * levels later, then adds each ranker and updates the local player's pinned row. Row actions
 * (friend, unfriend, profile, head icon) locate the row by user id and remember it in
 * m_currentOperateIndex, while the global spinner is raised when a request starts and lowered once
 * its result is shown.
 */
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using static ELNONEX.HTTPRequests.GetProfile;
using ELNONEX.Service;
using ELNONEX.StateManagement;
using ELNONEX.UI;
using ELNONEX.UI.Controls;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using System.Collections.Generic;
using UnityEngine;
using ri.Data;
using static ri.Data.TournamentResponseData;

namespace ELNONEX.Tasks
{
	public class RankingsUITask : Task
	{
		#region Public Enumerations

		public enum MainMode
		{
			None = -1,
			TournamentMode = 0,
			SliverWinMode = 1,
		}

		/// <summary>
		/// These values arrive as ints in UI_RANKINGS_TabsPressed and are passed back to
		/// SetTabEnable as tab indexes.
		/// </summary>
		public enum RankerMode
		{
            None = -1,
            RankMode = 0,
			SliverMode = 1,
			WinningMode = 2,
        }

		/// <summary>
		/// These values double as sub-tab indexes; OnTabsPressed pairs the Tournament values with
		/// sub-tab group 0 and the SliverWin values with group 1.
		/// </summary>
		public enum SubRankMode
		{
			None = -1,
            TournamentGlobalSubRank = 0,
			TournamentFriendsSubRank = 1,
			SliverWinGlobalSubRank = 2,
			SliverWinFriendsSubRank = 3,
		}

		#endregion Public Enumerations

		#region Private Fields

		RankingsView m_view;

		/// <summary>
		/// Last global top-players result. OnSubTabsPressed reuses it when returning to the global
		/// sub-tab, and the friends sub-tab does nothing until it is non-null.
		/// </summary>
		LeaderboardRankerDataRoot m_rankersDataRoot;
		/// <summary>
		/// Last friends leaderboard result; Show(false) sets it back to null.
		/// </summary>
		LeaderboardRankerDataRoot m_frinedRankersDataRoot;

		/// <summary>
		/// Fixed vertical offset that OnHeadIconPressed adds when placing the popup.
		/// </summary>
		const float deltaPosY = -340;
		/// <summary>
		/// Row index of the player currently being acted on. Each row action overwrites it, and
		/// later callbacks and popups read whatever value it holds by then.
		/// </summary>
		int m_currentOperateIndex = -1;

		/// <summary>
		/// Starting at None, and being reset to None on hide, keeps the next tab press from
		/// matching the current mode and being ignored.
		/// </summary>
		RankerMode m_rankerMode = RankerMode.None;
		MainMode m_serverMode = MainMode.None;
		SubRankMode m_subRankMode = SubRankMode.None;
		/// <summary>
		/// User ids whose profiles ShowTab requested; OnGotOthersProfilesDone reads and then
		/// empties it.
		/// </summary>
		List<long> m_tempUserListForUpdateLevel = new List<long>();
		#endregion Private Fields

		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the RankingsUITask class.
		/// </summary>
		public RankingsUITask()
		{
			// The view is created and preloaded up front, so Show only has to transition it in or
			// out.
			this.m_view = new RankingsView();
			this.m_view.Preload(null);

			// Both load and destroy route here, so m_view always follows the view instance carried
			// by the latest event.
			this.ListenForEvent(EGameEvents.UI_RANKINGS_Loaded, this.OnRankingsChanged);
			this.ListenForEvent(EGameEvents.UI_RANKINGS_Destroyed, this.OnRankingsChanged);
			this.ListenForEvent(EGameEvents.UI_RANKINGS_BackPressed, this.OnBackPressed, false);
			this.ListenForEvent(EGameEvents.UI_RANKINGS_FriendRequestPressed, this.OnFriendRequestPressed, false);
			this.ListenForEvent(EGameEvents.UI_RANKINGS_UnFriendRequestPressed, this.OnUnFriendRequestPressed, false);
			this.ListenForEvent(EGameEvents.UI_RANKINGS_ViewProfilePressed, this.OnViewProfilePressed, false);
			this.ListenForEvent(EGameEvents.UI_RANKINGS_TabsPressed, this.OnTabsPressed, false);
			this.ListenForEvent(EGameEvents.UI_RANKINGS_SubTabsPressed, this.OnSubTabsPressed, false);
			this.ListenForEvent(EGameEvents.UI_RANKINGS_HeadIconPressed, this.OnHeadIconPressed, false);
			this.ListenForEvent(EGameEvents.UI_RANKINGS_ClosePopupClicked, this.OnClosePopupClicked, false);
			this.ListenForEvent(EGameEvents.Leaderboard_ShowErrorPopup, this.OnShowErrorPopup, false);
		}

		#endregion Public Constructors

		#region Public Methods

		public override void Destroy()
		{
			base.Destroy();

			if (this.m_view != null)
			{
				this.m_view.Destroy();
			}
		}

		/// <summary>
		/// Pause and Resume simply hide or show the screen through Show.
		/// </summary>
		public override void Pause()
		{
			this.Show(false);
		}

		public override void Resume()
		{
			this.Show(true);
		}

		public override void Show(bool show)
		{
			if (this.m_view == null)
				return;

			if (show)
			{
				this.m_view.TransitionIn(null);
				// While visible, swipe-up is ignored, the game menu presents the RANKING box, and
				// the in-game resume button is not persisted.
				ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_IGNORE_SWIPE_UP, true);
				ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_GAMEMENU_PRESENT, PresentationBoxTypes.RANKING);
				ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_IN_GAME_RESUME_BUTTON_PERSIST, false);
				// OnTabsPressed reads this int as a RankerMode, so 0 opens RankMode, the
				// tournament tab.
				OnTabsPressed((int)MainMode.TournamentMode);
            }
			else
			{
				// Clearing m_rankerMode to None matters: without it, the next Show(true) would
				// call OnTabsPressed(0), hit the same-mode early return whenever RankMode was last
				// open, and load nothing.
				this.m_view.ClearRankingPlayers();
                this.m_rankerMode = RankerMode.None;
				this.m_frinedRankersDataRoot = null;
				// Dropping these listeners stops a late response from filling the hidden view.
				this.StopListeningForEvent(EGameEvents.Leaderboard_SendTopPlayers);
				this.StopListeningForEvent(EGameEvents.Leaderboard_SendFriendsLeaderboardsList);
				this.StopListeningForEvent(EGameEvents.Network_GotEventsTopRank);
				this.StopListeningForEvent(EGameEvents.Network_GotOthersProfilesDone);
				this.m_view.ClosePopup();
				this.m_view.TransitionOut(null);
			}
		}

		public override void Update(float deltaTime)
		{
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// One-shot handler for the request started by OnViewProfilePressed. It unsubscribes,
		/// lowers the spinner and opens the profile popup only for non-null data.
		/// </summary>
		private EventResult OnGotOthersProfile(object evtData)
		{
			this.StopListeningForEvent(EGameEvents.Network_GotOthersProfile);
			ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SPINNER_PERSIST, false);

			ProfileDataRoot data = (ProfileDataRoot)evtData;
			if (data != null)
			{
				PopupManager.Instance.ShowPlayerProfile(data);
			}

			return null;
		}

		private EventResult OnRankingsChanged(object evtData)
		{
			// The as-cast leaves m_view null for any payload that is not a RankingsView, and Show
			// returns early in that case.
			this.m_view = evtData as RankingsView;
			return null;
		}

		private EventResult OnBackPressed(object evtData)
		{
			ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SPINNER_PERSIST, false);
			ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_MENU_BACK, null);
			
			return null;
		}

		private EventResult OnFriendRequestPressed(object evtData)
		{
			// Only a long user id is acted on; any other payload is ignored.
			if (evtData is long)
			{
				long userId = (long)evtData;
				// The row's button is disabled and shows the sending text before the request goes
				// out. The popup copy is updated the same way and then closed.
				m_currentOperateIndex = m_view.GetRankingPlayerIndex(userId);
				m_view.SetFriendRequestButtonInterable(m_currentOperateIndex, false);
				m_view.SetFriendRequestButtonText(m_currentOperateIndex, TextId.SENDING_FRIEND_REQUEST_TITLE);
				if (m_view.IsPopupActive())
				{
					m_view.SetPopupFriendRequestButtonInterable(false);
					m_view.SetPopupFriendRequestButtonText(TextId.SENDING_FRIEND_REQUEST_TITLE);
					m_view.ClosePopup();
				}
				SendFriendRequest.Send(userId);
				ELNONEX.Utils.Services.Get<CountlyService>().SendFriendRequest("LB");
				// The reply arrives as Network_SentFriendRequest and is handled once by
				// OnFriendRequestCallBack.
				ListenForEvent(EGameEvents.Network_SentFriendRequest, OnFriendRequestCallBack);

            }
			return null;
		}

		private EventResult OnUnFriendRequestPressed(object evtData)
		{
			if (evtData is long)
			{
				long userId = (long)evtData;
				m_currentOperateIndex = m_view.GetRankingPlayerIndex(userId);
				// Nothing is removed here. RemoveFriend and the reset of the row's friend button
				// run only in the dialog's right-button callback.
				PopupManager.Instance.LoadDialoguePopup((p_popup) =>
				{
					p_popup.transform.SetAsLastSibling();
					p_popup.SetTitleText(LocalizationManager.Localize(TextId.UNFRIEND_PLAYER_TITLE));
					// The player name is looked up through m_currentOperateIndex when the dialog
					// loads, not when the button was pressed.
					p_popup.SetBodyText(string.Format(LocalizationManager.Localize(TextId.UNFRIEND_PLAYER_BODY), m_view.GetOperateUserName(this.m_currentOperateIndex)));
					p_popup.SetButtonCount(2);
					p_popup.SetRightButtonCallback(delegate
					{
						ELNONEX.Utils.Services.Get<ELNONEX.Service.FriendsService>().RemoveFriend(userId);
						m_view.SetFriendRequestButtonInterable(m_currentOperateIndex, true);
						m_view.SetFriendRequestButtonText(m_currentOperateIndex, TextId.CLICK_GET_FRIEND_REQUEST_TITLE);
						m_view.ShowFriendButton(m_currentOperateIndex, true);
					});
					m_view.ClosePopup();
				});
			}
			return null;
		}

		private EventResult OnViewProfilePressed(object evtData)
		{
			if (evtData is long)
			{
				long userId = (long)evtData;
				m_currentOperateIndex = m_view.GetRankingPlayerIndex(userId);
				// The spinner goes up and the listener is registered before GetOrUpdateProfile is
				// called. The result then arrives as Network_GotOthersProfile and goes to
				// OnGotOthersProfile.
				ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SPINNER_PERSIST, true);
				ListenForEvent(EGameEvents.Network_GotOthersProfile, OnGotOthersProfile);
				ELNONEX.Utils.Services.Get<PlayerManager>().GetOrUpdateProfile(userId);
			}

			return null;
		}

		private EventResult OnTabsPressed(object evtData)
		{
			if (evtData is int)
			{

				// For example, a payload of 2 becomes WinningMode. Pressing the tab that is
				// already active returns without any request.
				RankerMode mode = (RankerMode)(int)evtData;
				if (mode == m_rankerMode)
					return null;
				else
				{
					ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SPINNER_PERSIST, true);
					m_rankerMode = mode;
					// Both mode listeners are removed so that only the handler for the newly
					// chosen mode stays active.
					StopListeningForEvent(EGameEvents.Leaderboard_SendTopPlayers);
					StopListeningForEvent(EGameEvents.Network_GotEventsTopRank);
					m_view.SetTabEnable((int)m_rankerMode);

					LocalPlayerCtrl player = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer();
					// The local player's pinned row is reset to rank -1 and value -1 until the new
					// data is shown.
					m_view.SetMyRankerPlayer(player.UserId, player.GetProfile().appDisplayName, -1, -1, player.GetProfile().data.level, 0, 0);
					
					switch (m_rankerMode)
					{
						case RankerMode.RankMode:
							ListenForEvent(EGameEvents.Network_GotEventsTopRank, OnGotTopEventRank);
							m_view.SetSubTabGroupEnable(0);
							m_subRankMode = SubRankMode.TournamentGlobalSubRank;
							m_view.SetSubTabEnable((int)m_subRankMode);
							// The callback only handles the case where there is neither a current
							// nor a last event, showing the no-data message and lowering the
							// spinner. Otherwise the results arrive as Network_GotEventsTopRank.
							ELNONEX.Utils.Services.Get<TournamentService>().QueryRankList(delegate
							{
								if (ELNONEX.Utils.Services.Get<TournamentService>().CurrentEvent == null && ELNONEX.Utils.Services.Get<TournamentService>().LastEvent == null)
								{
									m_view.ClearRankingPlayers();
									m_view.ShowNoDataMessage(true);
									ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SPINNER_PERSIST, false);
								}
							});
							break;
						case RankerMode.SliverMode:
							// SliverMode and WinningMode share sub-tab group 1, the global
							// sub-rank and OnGetRankersDataComplete. They differ only in the
							// leaderboard name sent to TopPlayers.
							ListenForEvent(EGameEvents.Leaderboard_SendTopPlayers, OnGetRankersDataComplete);
							m_view.SetSubTabGroupEnable(1);
							m_subRankMode = SubRankMode.SliverWinGlobalSubRank;
							m_view.SetSubTabEnable((int)m_subRankMode);
							TopPlayers.Send("weekly-won-coins", 0, 20, 10, 10);
							break;
						case RankerMode.WinningMode:
							ListenForEvent(EGameEvents.Leaderboard_SendTopPlayers, OnGetRankersDataComplete);
							m_view.SetSubTabGroupEnable(1);
							m_subRankMode = SubRankMode.SliverWinGlobalSubRank;
							m_view.SetSubTabEnable((int)m_subRankMode);
							TopPlayers.Send("top-winners", 0, 20, 10, 10);
							break;
					}
				}
			}
			return null;
		}

		private EventResult OnSubTabsPressed(object evtData)
		{
			if (evtData is int)
			{
				// Reselecting the active sub-tab does nothing.
				if (m_subRankMode == (SubRankMode)(int)evtData)
					return null;
				else
				{
					m_subRankMode = (SubRankMode)(int)evtData;
					m_view.SetSubTabEnable((int)m_subRankMode);
					// Tournament sub-tabs make no new request. They read cached data from
					// TournamentService by rank type and show it only when it is non-null.
					if (m_rankerMode == RankerMode.RankMode)
					{
						List<TournamentService.PlayerRankData> data = null;
						if (m_subRankMode == SubRankMode.TournamentGlobalSubRank)
						{
							data = ELNONEX.Utils.Services.Get<TournamentService>().GetPlayerDataByRankType(TournamentService.RankType.Global);

						}
						else if (m_subRankMode == SubRankMode.TournamentFriendsSubRank)
						{
							data = ELNONEX.Utils.Services.Get<TournamentService>().GetPlayerDataByRankType(TournamentService.RankType.Friend);

						}
						if (data != null)
							ShowTab(data);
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
								// The friends sub-tab always sends LeaderboardsListFriends,
								// passing true for SliverMode and false for WinningMode. The
								// result is handled by OnGetFriendRankersData.
								ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SPINNER_PERSIST, true);
								if (m_frinedRankersDataRoot == null)
								{
									ListenForEvent(EGameEvents.Leaderboard_SendFriendsLeaderboardsList, OnGetFriendRankersData);
									LeaderboardsListFriends.Send(m_rankerMode == RankerMode.SliverMode);
								}
								else
								{
									ListenForEvent(EGameEvents.Leaderboard_SendFriendsLeaderboardsList, OnGetFriendRankersData);
									LeaderboardsListFriends.Send(m_rankerMode == RankerMode.SliverMode);
								}
							}
						}
					}
				}
			}
			return null;
		}

		private EventResult OnFriendRequestCallBack(object evtData)
		{
			this.StopListeningForEvent(EGameEvents.Network_SentFriendRequest);
			// A dialog appears only when the payload is true; null or false just ends the
			// listening.
			if (evtData != null && (bool)evtData)
			{
				PopupManager.Instance.LoadDialoguePopup((p_popup) =>
				{
					p_popup.transform.SetAsLastSibling();
					p_popup.SetTitleText(LocalizationManager.Localize(TextId.SENDING_FRIEND_REQUEST_TITLE));
					p_popup.SetBodyText(string.Format(LocalizationManager.Localize(TextId.SEND_FRIEND_REQUEST_BODY), m_view.GetOperateUserName(this.m_currentOperateIndex)));
				});
			}
			return null;
		}

		private EventResult OnShowErrorPopup(object p_errorCode)
		{
			// -1 marks a missing code. For example, a null payload shows the generic
			// GAME_SCORE_ERROR text, while 503 is formatted into GAME_SCORE_ERROR_FORMAT.
			int errorCode = -1;
			if (p_errorCode != null)
			{
				errorCode = (int)p_errorCode;
            }
            PopupManager.Instance.LoadDialoguePopup((p_popup) =>
            {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize(TextId.ERROR));
				if (errorCode == -1)
				{
                    p_popup.SetBodyText(LocalizationManager.Localize(TextId.GAME_SCORE_ERROR));
                }
				else
				{
                    p_popup.SetBodyText(LocalizationManager.LocalizeFormat(TextId.GAME_SCORE_ERROR_FORMAT, errorCode));
                }
                p_popup.SetRightButtonText(LocalizationManager.Localize(TextId.OK));
            });
			ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SPINNER_PERSIST, false);
            return null;
		}

		private EventResult OnGetFriendRankersData(object p_data)
		{
			this.StopListeningForEvent(EGameEvents.Leaderboard_SendFriendsLeaderboardsList);
			// PostProcess runs on the data before it is shown. The spinner is lowered whether or
			// not the payload was a LeaderboardRankerDataRoot.
			this.m_frinedRankersDataRoot = p_data as LeaderboardRankerDataRoot;
			if (this.m_frinedRankersDataRoot != null)
			{
				this.m_frinedRankersDataRoot.data.PostProcess();
				this.ShowTab(this.m_frinedRankersDataRoot.data);
			}
			ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SPINNER_PERSIST, false);
			return null;
		}

		private EventResult OnGetRankersDataComplete(object data)
		{
			this.StopListeningForEvent(EGameEvents.Leaderboard_SendTopPlayers);
			// A null result never reaches ShowTab, so the spinner is lowered here instead.
			this.m_rankersDataRoot = data as LeaderboardRankerDataRoot;
			if (this.m_rankersDataRoot != null)
			{
				this.m_rankersDataRoot.data.PostProcess();
				this.ShowTab(this.m_rankersDataRoot.data);
			}
			else
			{
				ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SPINNER_PERSIST, false);
			}
			return null;
		}

		/// <summary>
		/// Fills the list from a top-players or friends leaderboard. A null or empty ranker list
		/// only shows the no-data message.
		/// </summary>
		private void ShowTab(LeaderboardRankerData p_data)
		{
			this.m_view.ClearRankingPlayers();
			if (p_data != null && p_data.m_Rankers.Count > 0)
			{
				this.m_view.ShowNoDataMessage(false);
				List<LeaderboardSingleRankerData> tempRankerList = null;
				// Rows are added in the order returned by TopPlayers.GetClientSortedRankList. A
				// null result is logged, and the method returns before any rows are added.
				tempRankerList = TopPlayers.GetClientSortedRankList(p_data, p_data.leaderboard.RankType);
				if (tempRankerList == null)
				{
					RiDebug.LogError("Sorted Leaderboard Data Error");
					return;
				}
				m_tempUserListForUpdateLevel.Clear();
				// Uncached ids are requested in one batch. Their rows are still added right away
				// with level 0, and OnGotOthersProfilesDone fills in the real levels later.
				m_tempUserListForUpdateLevel = CheckAskForUserProfile(tempRankerList);
				if (m_tempUserListForUpdateLevel.Count > 0)
				{
					ELNONEX.Utils.Services.Get<PlayerManager>().UpdateProfile(m_tempUserListForUpdateLevel);
					this.ListenForEvent(EGameEvents.Network_GotOthersProfilesDone, this.OnGotOthersProfilesDone);
				}
				this.AddRanker(tempRankerList);
			}
			else
			{
				this.m_view.ShowNoDataMessage(true);
			}
			ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SPINNER_PERSIST, false);
		}

		private EventResult OnGotTopEventRank(object eventData)
		{
			// The rows are read from TournamentService's global rank data; the payload is only
			// checked for null.
			ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SPINNER_PERSIST, true);
			StopListeningForEvent(EGameEvents.Network_GotEventsTopRank);
			EventsRankData_Server eventData2 = (EventsRankData_Server)eventData;
			if (eventData2 == null)
			{
				ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SPINNER_PERSIST, false);
				return null;
			}
			List<TournamentService.PlayerRankData> data = ELNONEX.Utils.Services.Get<TournamentService>().GetPlayerDataByRankType(TournamentService.RankType.Global);
			if (data != null)
			{
				ShowTab(data);
			}
			else
			{
				ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SPINNER_PERSIST, false);
			}
			return null;
		}

		/// <summary>
		/// Patches the level of each pending user whose profile is now cached. Ids still without a
		/// profile keep level 0, and the list is emptied and the listener removed either way.
		/// </summary>
		private EventResult OnGotOthersProfilesDone(object evtData)
		{
			if (m_tempUserListForUpdateLevel != null && m_tempUserListForUpdateLevel.Count > 0)
			{
				for (int i = 0; i < m_tempUserListForUpdateLevel.Count; i++)
				{
					ProfileDataRoot profile = ELNONEX.Utils.Services.Get<PlayerManager>().GetProfile(m_tempUserListForUpdateLevel[i]);
					if (profile != null)
					{
						m_view.SetUserLevel(m_tempUserListForUpdateLevel[i], profile.data.level);
					}
				}
				m_tempUserListForUpdateLevel.Clear();
			}
			StopListeningForEvent(EGameEvents.Network_GotOthersProfilesDone);
			ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SPINNER_PERSIST, false);
			return null;
		}

		private EventResult OnHeadIconPressed(object evtData)
		{
			if (evtData is long)
			{
				long userID = (long)evtData;
				// Tapping your own head icon opens no popup.
				if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayerUserID() == userID)
				{
					return null;
				}
				m_currentOperateIndex = m_view.GetRankingPlayerIndex(userID);
				// The popup Y is the grid's Y plus the icon's Y plus deltaPosY. For example, a
				// grid at 100 and an icon at -200 give 100 - 200 - 340 = -440.
				float pickedPosY = m_view.GetPlayerListGridObjectPosY() + m_view.GetCurrentPickedHeadIconPosY(userID) + deltaPosY;
				m_view.SetPopupPosition(pickedPosY);

				GetProfile.ProfileDataRoot data = ELNONEX.Utils.Services.Get<PlayerManager>().GetProfile(userID);
				// The popup is filled only when the profile is already cached and the row exists;
				// otherwise only its position changes.
				if (data != null)
				{
					var operatePlayer = m_view.GetOperateRankerPlayer(m_currentOperateIndex);
					if(operatePlayer != null)
					{
						m_view.SetupPopup(userID, operatePlayer.GetUserName(), data.data.matchmaking_region, operatePlayer.GetUserValue(),
						ELNONEX.Utils.Services.Get<OnlineStatusChecker>().GetUserStatus(userID),
						   ELNONEX.Utils.Services.Get<FriendsService>().IsFriend(userID),
						   ELNONEX.Utils.Services.Get<FriendsService>().HasSentRequest(userID),
						   operatePlayer.TournamentTier,
                            operatePlayer.TournamentStar);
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

		private void ShowTab(List<TournamentService.PlayerRankData> playersData)
		{
			this.m_view.ClearRankingPlayers();
			if (playersData != null && playersData.Count > 0)
			{
				this.m_view.ShowNoDataMessage(false);
				m_tempUserListForUpdateLevel.Clear();
				m_tempUserListForUpdateLevel = CheckAskForUserProfile(playersData);
				if (m_tempUserListForUpdateLevel.Count > 0)
				{
					ELNONEX.Utils.Services.Get<PlayerManager>().UpdateProfile(m_tempUserListForUpdateLevel);
					this.ListenForEvent(EGameEvents.Network_GotOthersProfilesDone, this.OnGotOthersProfilesDone);
				}
				this.AddRanker(playersData);
			}
			else
			{
				this.m_view.ShowNoDataMessage(true);
			}
			ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SPINNER_PERSIST, false);
		}

		private List<long> CheckAskForUserProfile(List<LeaderboardSingleRankerData> rankerList)
		{
			// Returns the ids whose profiles PlayerManager has not loaded. An empty list means
			// everything is cached, and ShowTab then skips the request.
			List<long> tempRankerList = new List<long>();
			for (int i = 0; i < rankerList.Count; i++)
			{
				bool hasProfile = ELNONEX.Utils.Services.Get<PlayerManager>().HasLoadedUserProfile(rankerList[i].userid);
				if (hasProfile == false)
				{
					tempRankerList.Add(rankerList[i].userid);
				}
			}
			return tempRankerList;
		}

		private List<long> CheckAskForUserProfile(List<TournamentService.PlayerRankData> rankerList)
		{
			List<long> tempRankerList = new List<long>();
			for (int i = 0; i < rankerList.Count; i++)
			{
				bool hasProfile = ELNONEX.Utils.Services.Get<PlayerManager>().HasLoadedUserProfile(rankerList[i].UserId);
				if (hasProfile == false)
				{
					tempRankerList.Add(rankerList[i].UserId);
				}
			}
			return tempRankerList;
		}

		/// <summary>
		/// Rows with an empty name are skipped but still use up an index. On the friends sub-tab
		/// the rank is that zero-based index, so for three entries with the middle one unnamed, the
		/// shown ranks are 0 and 2.
		/// </summary>
		private void AddRanker(List<LeaderboardSingleRankerData> rankerList)
		{
			for (int i = 0; i < rankerList.Count; i++)
			{
				if (string.IsNullOrEmpty(rankerList[i].name))
				{
					continue;
				}
				int tempRank = rankerList[i].rank;
				// The value column is won by default and value in SliverMode.
				int tempValue = rankerList[i].won;
				switch (m_rankerMode)
				{
					case RankerMode.SliverMode:
						tempValue = rankerList[i].value;
						break;
				}
				if (m_subRankMode == SubRankMode.SliverWinFriendsSubRank)
				{
					tempRank = i;
				}
				AddRanker(rankerList[i].userid, rankerList[i].name, tempRank, tempValue);
				// The local player's row also updates the pinned row at the top with the same
				// rank.
				if (rankerList[i].userid == ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().UserId)
				{
					SetMyRankerPlayer(rankerList[i], tempRank);
				}
			}
		}

		/// <summary>
		/// Tournament rows show value 0 and carry tier and star. On the friends sub-tab the
		/// zero-based index replaces RankNum as the rank.
		/// </summary>
		private void AddRanker(List<TournamentService.PlayerRankData> rankerList)
		{
			for (int i = 0; i < rankerList.Count; i++)
			{
				if (string.IsNullOrEmpty(rankerList[i].PlayerName))
				{
					continue;
				}
				int tempRank = rankerList[i].RankNum;
				if (m_subRankMode == SubRankMode.TournamentFriendsSubRank)
				{
					tempRank = i;
				}
				AddRanker(rankerList[i].UserId, rankerList[i].PlayerName, tempRank, 0, rankerList[i].TierNum, rankerList[i].StarNum);
				if (rankerList[i].UserId == ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().UserId)
				{
					SetMyRankerPlayer(rankerList[i], tempRank);
				}
			}

		}

		/// <summary>
		/// Someone need use rank not an index, default is index.
		/// </summary>
		/// <param name="userID"></param>
		/// <param name="name"></param>
		/// <param name="rank"></param>
		/// <param name="value"></param>
		/// <param name="tier"></param>
		/// <param name="star"></param>
		private void AddRanker(long userID, string name, int rank, int value, int tier = 0, int star = 0)
		{
			// Level is 0 when the profile is not cached yet, and a later SetUserLevel call may
			// replace it.
			GetProfile.ProfileDataRoot data = ELNONEX.Utils.Services.Get<PlayerManager>().GetProfile(userID);
			if (data != null)
			{
				m_view.AddRankerPlayer(userID, name, rank, value, data.data.level, tier, star);
            }
			else
			{
				m_view.AddRankerPlayer(userID, name, rank, value, 0, tier, star);
			}
        }

		private void UpdateRankerLevel(long userID,int level)
		{
			m_view.SetUserLevel(userID, level);
		}

		private void SetMyRankerPlayer(TournamentService.PlayerRankData player, int rank = -1)
		{
			// A RankNum at int.MaxValue forces rank to -1. This only shows on the friends sub-tab,
			// since the other sub-tab uses RankNum directly.
			if (player.RankNum >= int.MaxValue)
				rank = -1;
			var cachedLocalPlayer = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false);
			if (player != null)
			{
				// The pinned row takes its name and level from the cached local player, and its
				// rank, tier and star from the tournament entry.
				int tournamentRank = m_subRankMode == SubRankMode.TournamentFriendsSubRank ? rank : player.RankNum;
				m_view.SetMyRankerPlayer(player.UserId, cachedLocalPlayer.GetProfile().appDisplayName, tournamentRank, 0, cachedLocalPlayer.GetProfile().data.level, player.TierNum, player.StarNum);
			}
			else
			{
				m_view.SetMyRankerPlayer(cachedLocalPlayer.UserId, cachedLocalPlayer.GetProfile().appDisplayName, -1, -1, cachedLocalPlayer.GetProfile().data.level);
			}	
		}

		private void SetMyRankerPlayer(LeaderboardSingleRankerData player, int rank = -1)
		{
			var cachedLocalPlayer = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false);
			if (player != null)
			{
				// WinningMode shows won and every other mode shows value. The friends sub-tab uses
				// the index rank passed in rather than player.rank.
				int tempValue = m_rankerMode == RankerMode.WinningMode? player.won : player.value;
				int myRank = m_subRankMode == SubRankMode.SliverWinFriendsSubRank ? rank : player.rank;
				m_view.SetMyRankerPlayer(player.userid, cachedLocalPlayer.GetProfile().appDisplayName, myRank, tempValue, cachedLocalPlayer.GetProfile().data.level);
			}
			else
			{
				m_view.SetMyRankerPlayer(cachedLocalPlayer.UserId, cachedLocalPlayer.GetProfile().appDisplayName, -1, -1, cachedLocalPlayer.GetProfile().data.level);
			}
		}
		#endregion Private Methods
	}
}
