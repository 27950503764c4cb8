/*
 * Runs the post-match results screen as a state task. The constructor loads the screen prefab from
 * an asset bundle and subscribes to game and UI events; m_view stays null until the load callback
 * fires, which is why the lifecycle overrides check it. When the match result event arrives,
 * OnSetScore records win and loss statistics, fills in the title and scores, and builds one stats
 * row per player for each team. Rows and their player data go into two parallel lists, and the
 * shared index becomes the row's button action id, which the friend request handler uses to find
 * the player. The share and friend request flows go out to the server and come back as separate
 * events.
 */
using ELNONEX;
using ELNONEX.Card;
using ELNONEX.Chest;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using static ELNONEX.ResourceManager;
using ELNONEX.Service;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using ELNONEX.Networking.Messages;
using ELNONEX.RB.Data;
using ri.MainGame;
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace ELNONEX.UI.Tasks
{
    public class GameResultTask : ELNONEX.StateManagement.Task
    {
        /// <summary>
        /// Payload of the victory result event, cast from object in OnSetScore.
        /// </summary>
        public class GameResultData
        {
            public int redScore;
            public int blueScore;
            public int leaderboardScore;
        }
        const string UI_PREFAB_PATH = "converted/GameResultScreen.prefab";
        const int AI_LEVEL = 4;
        const int AI_TIER = 7;
        QuickPlayStreakView m_view;
        /// <summary>
        /// m_statsViews and m_playerDatas are appended together, one entry per created row, so the
        /// same index finds both a row and its player.
        /// </summary>
        List<StreakStatsView> m_statsViews = new List<StreakStatsView>();
        List<GamePlayerStats.PlayerData> m_playerDatas = new List<GamePlayerStats.PlayerData>();
        /// <summary>
        /// Maps a real player's userID to their row so that ranked data arriving later is drawn on
        /// the right row.
        /// </summary>
        Dictionary<long, StreakStatsView> m_statsViewsDic = new Dictionary<long, StreakStatsView>();
        /// <summary>
        /// Set by the friend request click so the confirmation popup can show the player's name.
        /// </summary>
        ELNONEX.Networking.Messages.GamePlayerStats.PlayerData m_curSelectPlayerData;

        public GameResultTask()
        {
            // The view becomes usable only after both the bundle load and its own preload
            // complete; OnPreloadFinished then shows the buttons and the share reward.
            Services.Get<ResourceManager>().LoadUIFromBundle<QuickPlayStreakView>(UI_PREFAB_PATH, MainUiManager.Instance.UiCanvas, null, (QuickPlayStreakView result) => {
                m_view = result;
                m_view.Preload(OnPreloadFinished);
            }, "ui_gameresult");

            ListenForEvent(EGameEvents.MainGame_SetVictoryResultUI, OnSetScore, true);
            ListenForEvent(EGameEvents.UI_QuickPlayStreak_ContinueButtonClicked, OnNormalContinueClicked, false);
            ListenForEvent(EGameEvents.UI_QuickPlayStreak_FriendRequestClicked, OnFriendRequestClicked, false);
            ListenForEvent(EGameEvents.UI_QuickPlayStreak_RecordModeButtonClicked, OnShareButtonClicked, false);
            ListenForEvent(EGameEvents.Network_SentFriendRequest, OnSentFriendRequest, false);
            ListenForEvent(EGameEvents.Network_GetShareStatus, OnCheckShareStatus, false);
            ListenForEvent(EGameEvents.UI_QuickPlayStreak_BackButtonClicked, OnBackButtonClicked, false);
        }

        private void OnPreloadFinished()
        {
            m_view.SetStatsContentsActive(true);
            m_view.SetNormalQuitButtonActive(true);
            m_view.SetHighlightButtonActive(true);
            m_view.SetShareButtonActive(true);
            m_view.SetShareReward(Services.Get<MainGameDataManager>().GetShareRewardAmount());
        }

        /// <summary>
        /// Tears down the base task state first, then the view if it has loaded.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            if ( m_view != null )
            {
                m_view.Destroy();
            }
        }

        /// <summary>
        /// Pause and Resume move the view out and back in, and do nothing before the view has
        /// loaded.
        /// </summary>
        public override void Pause()
        {
            if ( m_view != null )
            {
                m_view.TransitionOut();
            }
        }

        public override void Resume()
        {
            if ( m_view != null )
            {
                m_view.TransitionIn();
            }
        }

        public override void Show(bool show)
        {

        }

        public override void Update(float deltaTime)
        {

        }

        /// <summary>
        /// Besides deciding the result, this updates the local player's counters, so every call
        /// counts the match once more. A disconnect flag counts as a win before any score check. In
        /// career mode the played count always rises, a draw counts as a loss, and stats are sent
        /// in both cases.
        /// </summary>
        bool IsOwnPlayerWin(int redScore, int blueScore)
        {
            TeamType myTeam = Services.Get<MainGameDataManager>().MyBulletCar.TeamType;
            if (Services.Get<MainGameDataManager>().IsPlayerDisconnect)
            {
                Services.Get<PlayerManager>().GetLocalPlayer().TimesWon += 1;
                return true;
            }
            if (Services.Get<CareerModeService>().IsCareerMode())
            {
                Services.Get<PlayerManager>().GetLocalPlayer().CareerModePlayedTimes++;
                if ((blueScore > redScore && myTeam == TeamType.Blue) || (redScore > blueScore && myTeam == TeamType.Red))
                {
                    Services.Get<PlayerManager>().GetLocalPlayer().TimesCareerWon++;
                    Services.Get<PlayerManager>().GetLocalPlayer().SendStats();
                    UpdateCareerModeXP.Send();
                    return true;
                }
                else
                {
                    Services.Get<PlayerManager>().GetLocalPlayer().SendStats();
                    return false;
                }
            }

            // Outside career mode a draw matches neither branch, so neither team is counted as
            // winning it.
            if (blueScore > redScore)
            {
                switch (myTeam)
                {
                    case TeamType.Red:
                        Services.Get<PlayerManager>().GetLocalPlayer().TimesLost += 1;
                        return false;
                    case TeamType.Blue:
                        Services.Get<PlayerManager>().GetLocalPlayer().TimesWon += 1;
                        return true;
                }
            }
            else if (redScore > blueScore)
            {
                switch (myTeam)
                {
                    case TeamType.Red:
                        Services.Get<PlayerManager>().GetLocalPlayer().TimesWon += 1;
                        return true;
                    case TeamType.Blue:
                        Services.Get<PlayerManager>().GetLocalPlayer().TimesLost += 1;
                        return false;
                }
            }
            // Reached on a draw, or when the local team is neither Red nor Blue; no counter
            // changes in that case.
            return false;
        }

        /// <summary>
        /// Writes to m_view directly, so the view must have loaded before this event arrives.
        /// </summary>
        EventResult OnSetScore(object eventData)
        {
            GameResultData data = (GameResultData)eventData;

            Services.Get<PlayerManager>().GetLocalPlayer().m_LeaderboardScore = data.leaderboardScore;
            bool win = IsOwnPlayerWin(data.redScore, data.blueScore);
            // On a draw, the draw string replaces whichever title the win check chose.
            string titleText = win ? LocalizationManager.Localize(816) : LocalizationManager.Localize(817);
            if (data.redScore == data.blueScore)
            {
                titleText = LocalizationManager.Localize(994);
            }

            m_view.SetTitleText(titleText);
            m_view.SetRedScoreText(data.redScore.ToString());
            m_view.SetBlueScoreText(data.blueScore.ToString());
            m_view.SetBlueWin((data.blueScore > data.redScore));

            MainGameDataManager mainGameDataMgr = Services.Get<MainGameDataManager>();
            // Only the userID lookup is cleared here. Red rows are created before blue ones, so
            // with 3 players per team the red rows get action ids 0 to 2 and the blue rows 3 to 5.
            m_statsViewsDic.Clear();
            CreateStreakStats(m_view.GetRedStatsRoot(), mainGameDataMgr.PlayerStatsResult.redStats,false,(data.blueScore < data.redScore));
            CreateStreakStats(m_view.GetBlueStatsRoot(), mainGameDataMgr.PlayerStatsResult.blueStats,true,(data.blueScore > data.redScore));

            UpdateFriendMatchCount(mainGameDataMgr.PlayerStatsResult);

            // The announcement goes to the chat channel only when the local player won and the
            // first entry of each team has a playerId below 10, the same playerId test that gates
            // friend requests.
            if (win && ELNONEX.Utils.Services.Get<MainGameDataManager>().PlayerStatsResult.redStats.Length > 0 && ELNONEX.Utils.Services.Get<MainGameDataManager>().PlayerStatsResult.blueStats.Length > 0 &&
                ELNONEX.Utils.Services.Get<MainGameDataManager>().PlayerStatsResult.redStats[0].playerId < 10 && ELNONEX.Utils.Services.Get<MainGameDataManager>().PlayerStatsResult.blueStats[0].playerId < 10) 
            {
                RichMsgMatchResultAnnouncement msgObject = new RichMsgMatchResultAnnouncement();
                msgObject.player1_name = ELNONEX.Utils.Services.Get<MainGameDataManager>().PlayerStatsResult.redStats[0].name;
                msgObject.player2_name = ELNONEX.Utils.Services.Get<MainGameDataManager>().PlayerStatsResult.blueStats[0].name;
                msgObject.score1 = data.redScore.ToString();
                msgObject.score2 = data.blueScore.ToString();
                msgObject.player1_ID = ELNONEX.Utils.Services.Get<MainGameDataManager>().PlayerStatsResult.redStats[0].userID;
                msgObject.player2_ID = ELNONEX.Utils.Services.Get<MainGameDataManager>().PlayerStatsResult.blueStats[0].userID;
                Services.Get<Ri.Social.IChatService>().SendMessage("Live_Sys", Tools.Json.ToJson(msgObject), null);
            }
            // Requests the inventory after the results are drawn.
            GetInventory.Send();
            return null;
        }

        /// <summary>
        /// Builds one row under root for each entry in playerData. A team's MVP is every player
        /// whose score equals the team's highest, so ties give several MVPs; because highestScore
        /// starts at 0, a team where everyone scored 0 marks every player. isTeamWin picks the win
        /// or lose MVP badge.
        /// </summary>
        void CreateStreakStats(Transform root, GamePlayerStats.PlayerData[] playerData, bool isBlueteam, bool isTeamWin)
        {
            if (playerData == null || playerData.Length == 0) return;
            StreakStatsView statsView = null;
            var data = playerData[0];
            bool isLocalPlayer = false;

            int highestScore = 0;
            for (int i = 0; i < playerData.Length; ++i)
            {
                if (playerData[i].score > highestScore) highestScore = playerData[i].score;
            }

            for ( int i = 0; i < playerData.Length; ++i )
            {
                data = playerData[i];
                statsView = m_view.CreateStreakStatsView();
                statsView.transform.SetParent(root);
                statsView.transform.localScale = Vector3.one;
                statsView.gameObject.SetActive(true);

                // The local player is recognised by display name. If their entry has userID 0, it
                // is given the local user ID so that it gets a dictionary entry and a usable
                // ranked-data lookup.
                isLocalPlayer = data.name == Services.Get<PlayerManager>().GetLocalPlayer().Name;
                if ( isLocalPlayer && data.userID == 0 )
                {
                    data.userID = Services.Get<PlayerManager>().GetLocalPlayerUserID();
                }
                statsView.SetTeamBackground(isBlueteam);
                statsView.SetHighlightBackgroundActive(isLocalPlayer);
                statsView.SetNameText(data.name);
                // Rows without a positive userID are treated as AI: they get a fixed tier image
                // and no stars, and they are left out of the dictionary.
                if (data.userID > 0)
                {
                    m_statsViewsDic[data.userID] = statsView;
                    statsView.SetTierActive(false);
                }
                else
                {
                    //AI
                    statsView.SetTierActive(true);
                    statsView.LoadTierImage(AI_TIER);
                    statsView.SetStarNumber(0);
                }
                //Ranked Data
                Services.Get<PlayerManager>().GetPlayerRankedData(data.userID, SetRankedData);

                statsView.SetScoreText(data.score.ToString());
                statsView.SetGoalText(data.goals.ToString());
                statsView.SetAssistText(data.assists.ToString());
                statsView.SetSaveText(data.saves.ToString());
                statsView.SetShotText(data.shots.ToString());
                statsView.SetProfileImage(data.userID);
                // The action id is the row's index in m_statsViews, taken before the Add below.
                statsView.SetRIButtonActionID(m_statsViews.Count);
                if (isTeamWin)
                {
                    statsView.SetWinMVP(highestScore == data.score);
                }
                else
                {
                    statsView.SetLoseMVP(highestScore == data.score);
                }
                // The button appears only for a nonzero userID that is neither the local player
                // nor already a friend, and whose playerId is below 10.
                bool showFriendRequest = !Services.Get<FriendsService>().IsFriend(data.userID)
                                                                        && Services.Get<PlayerManager>().GetLocalPlayerUserID() != data.userID && data.userID != 0 && data.playerId < 10;
                statsView.SetFriendRequestButtonActive(showFriendRequest);

                m_playerDatas.Add(data);
                m_statsViews.Add(statsView);
            }
        }

        /// <summary>
        /// Swaps the hidden or AI tier for the tier image the tournament service derives from the
        /// server's tier string, and shows won as the star count. Replies with an empty tier are
        /// ignored.
        /// </summary>
        void SetRankedData(ELNONEX.HTTPRequests.GetRankedDataRequest.RankedPlayerItem tempRankedData)
        {
            if (tempRankedData != null && !string.IsNullOrEmpty(tempRankedData.tier) && m_statsViewsDic.ContainsKey(tempRankedData.userid))
            {
                StreakStatsView statsView = m_statsViewsDic[tempRankedData.userid];
                statsView.SetTierActive(true);
                int num = ELNONEX.Utils.Services.Get<TournamentService>().GetTierNumByServerFormat(tempRankedData.tier);
                statsView.LoadTierImage(num);
                statsView.SetStarNumber(tempRankedData.won);
            }
            
        }

        /// <summary>
        /// The back button handler below does the same two steps: it clears the in-match status on
        /// the server, then tells the game to leave the results.
        /// </summary>
        EventResult OnNormalContinueClicked(object eventData)
        {
            SetInMatchStatus.Send(false);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_GameResult_Continue, null);
            return null;
        }

        /// <summary>
        /// eventData is the row index set by SetRIButtonActionID. The button is disabled at once so
        /// that this screen cannot send the same player a second request.
        /// </summary>
        EventResult OnFriendRequestClicked(object eventData)
        {
            int playerPos = (int)eventData;
            StreakStatsView statsView = m_statsViews[playerPos];
            m_curSelectPlayerData = m_playerDatas[playerPos];
            statsView.SetFriendRequestButtonInteractable(false);
            //Track
            Services.Get<CountlyService>().SendFriendRequest("Results");
            //Track
            SendFriendRequest.Send(m_curSelectPlayerData.userID);
            return null;
        }

        /// <summary>
        /// The popup appears only when the result is a boxed true; any other value shows nothing.
        /// </summary>
        EventResult OnSentFriendRequest(object eventData)
        {
            if (eventData != null && (bool)eventData)
            {
                //Popup
                PopupManager.Instance.LoadDialoguePopup((p_popup) =>
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize(184));
                    p_popup.SetBodyText(string.Format(LocalizationManager.Localize(185), m_curSelectPlayerData.name));
                });
                //Popup
            }
            return null;
        }

        EventResult OnGotProfile(object evtData)
        {
            StopListeningForEvent(EGameEvents.Network_GotOthersProfile);
            GetProfile.ProfileDataRoot profileData = (GetProfile.ProfileDataRoot)evtData;
            if (profileData != null)
            {
                m_view.TransitionOut();
                PopupManager.Instance.ShowPlayerProfile(profileData);
            }
            return null;
        }

        /// <summary>
        /// Only asks the server for the current share count. The answer arrives as
        /// Network_GetShareStatus and is handled by OnCheckShareStatus.
        /// </summary>
        EventResult OnShareButtonClicked(object eventData)
        {
            ShareVideoRequest.GetStatus();
            return null;
        }

        /// <summary>
        /// Below the daily limit, sharing is allowed straight away. Example: with a limit of 3, 2
        /// shares pass; 3 shares set HasShard and open a two-button popup whose right button still
        /// sends the pass event, and no callback is attached to the left button.
        /// </summary>
        EventResult OnCheckShareStatus(object eventData)
        {
            var stat = (ShareVideoRequest.ReplaysData)eventData;
            var dailyLimit = stat.daily_limit;
            var currentNumber = stat.total_shared;
            if (currentNumber < dailyLimit)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_QuickPlayStreak_RecordModeButtonClicked_Server_Pass, null);
            }
            else
            {
                var tracker = Services.Get<MainGameDataManager>();
                tracker.HasShard = true;

                PopupManager.Instance.LoadDialoguePopup((p_popup) =>
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize(915));
                    p_popup.SetBodyText(LocalizationManager.Localize(916));
                    p_popup.SetButtonCount(2);
                    p_popup.SetRightButtonText(LocalizationManager.Localize(905));
                    p_popup.SetLeftButtonText(LocalizationManager.Localize(139));																						 
					p_popup.SetRightButtonCallback(()=>{
                        Services.Get<EventManager>().SendEvent(EGameEvents.UI_QuickPlayStreak_RecordModeButtonClicked_Server_Pass, null);
					});
                });
            }
            return null;
        }

        EventResult OnBackButtonClicked(object eventData)
        {
            SetInMatchStatus.Send(false);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_GameResult_Continue, null);
            return null;

        }

        /// <summary>
        /// Searches the blue team and then the red team for any friend of the local player,
        /// stopping at the first one found.
        /// </summary>
        void UpdateFriendMatchCount(ELNONEX.Networking.Messages.GamePlayerStats.Data scoreboardInfo)
        {
            if (Services.Get<PlayerManager>().GetLocalPlayer() != null && scoreboardInfo.redStats != null && scoreboardInfo.blueStats != null)
            {
                bool playerIsMyfriend = false;
                for (int i = 0; i < scoreboardInfo.blueStats.Length; ++i)
                {
                    if (Services.Get<FriendsService>().IsFriend(scoreboardInfo.blueStats[i].userID))
                    {
                        playerIsMyfriend = true;
                        break;
                    }
                }
                if (!playerIsMyfriend)
                {
                    for (int i = 0; i < scoreboardInfo.redStats.Length; ++i)
                    {
                        if (Services.Get<FriendsService>().IsFriend(scoreboardInfo.redStats[i].userID))
                        {
                            playerIsMyfriend = true;
                            break;
                        }
                    }

                }
                if (playerIsMyfriend)
                {

                }
            }
        }
    }
}
