/*
 * Runs the leaderboard bar under the lobby. It gets MainRankView at construction and fills up to
 * MAX_LEARDERBOARD_NUMBER profile slots from two sources: HTTP top-player results and the
 * tournament service's Global rank list. Show(true) transitions in only when that Global list
 * exists and is non-empty. ResetTick asks the lobby state for its current task and re-queries
 * ranks unless a tournament screen is active. Pause and Resume both go through Show.
 */
using System;
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.RB.Data;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.UI.Tasks
{
    public class MainRankTask : Task
    {
        public const string UI_PREFAB_PATH = "converted/MainRankBar.prefab";
        private MainRankView m_view;
        /// <summary>
        /// Caps how many profile slots are filled and is also passed as the last two counts of the
        /// top-players request.
        /// </summary>
        private int MAX_LEARDERBOARD_NUMBER = 10;

        /// <summary>
        /// 比賽大廳主UI的底部排行榜基本操作
        /// </summary>
        public MainRankTask()
        {
            m_view = MainUiManager.Instance.GetView<MainRankView>(UI_PREFAB_PATH);
            m_view.Preload();

            ListenForEvent(EGameEvents.UI_Lobby_LeaderboardsClicked, OnLeaderboardsClick);
            ListenForEvent(EGameEvents.Leaderboard_SendLeaderboardsList, OnGotLeaderboardData);
            ListenForEvent(EGameEvents.Leaderboard_SendTopPlayers, OnGotTopPlayersComplete);
            ListenForEvent(EGameEvents.Network_UserNameChanged, ResetTick);
            ListenForEvent(EGameEvents.Network_GotEventsTopRank, OnGotTopEventRank);
            ListenForEvent(EGameEvents.UI_Lobby_ResetRankBar, OnResetRankBar);
            ListenForEvent(EGameEvents.UI_Lobby_MoveRankBarToRankUI, OnMoveToRankUI);
            ListenForEvent(EGameEvents.ChestAnimation_PodiumRotateStart, OnPodiumRotateStart);
        }

        /// <summary>
        /// 摧毀任務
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
        /// 暫停
        /// </summary>
        public override void Pause()
        {
            Show(false);
        }

        /// <summary>
        /// 取消暫停 (恢復)
        /// </summary>
        public override void Resume()
        {
            Show(true);
        }

        /// <summary>
        /// 顯示UI
        /// </summary>
        /// <param name="show"></param>
        public override void Show(bool show)
        {
            if (show)
            {
                // A null Global list leaves the view untouched; an empty one triggers a rank query
                // without transitioning in, and the bar can appear later when OnGotTopEventRank
                // sees a non-empty list.
                var data = Services.Get<TournamentService>().GetPlayerDataByRankType(TournamentService.RankType.Global);
                if (data == null)
                {
                    return;
                }
                else
                {
                    if (data.Count <= 0)
                    {
                        ResetTick(null);
                        return;
                    }
                }

                m_view.TransitionIn();
                ResetTick(null);

            }
            else
            {
                m_view.TransitionOut();
            }
        }

        /// <summary>
        /// 進行內部計算與更新數值
        /// </summary>
        /// <param name="deltaTime"></param>
        public override void Update(float deltaTime)
        {
            // Turns the rank-1 effect off once the grid is scrolled more than 120 units up, so it
            // does not linger. The else branch turns it back on once the grid is back within
            // that limit.
            if (m_view.GetRank1VFXActive())
            {
                if (m_view.GetGridRectTransform().anchoredPosition.y > 120)
                {
                    m_view.SetRank1VFXActive(false);
                }
            }
            else
            {
                if (m_view.GetGridRectTransform().anchoredPosition.y <= 120)
                {
                    m_view.SetRank1VFXActive(true);
                }
            }
        }

        /// <summary>
        /// Also handles user-name changes. REQUEST_LOBBY_TASK_STATE returns the current lobby task
        /// as its response; with no answer nothing is queried, and a response that is not an ETask
        /// throws at the cast.
        /// </summary>
        public Event.EventResult ResetTick(object data)
        {
            EventResult result = Services.Get<EventManager>().SendEvent(EGameEvents.REQUEST_LOBBY_TASK_STATE);

            if (result != null)
            {
                var state = (StateManagement.LobbyState.ETask)result.Response;
                if (state != StateManagement.LobbyState.ETask.TOURNAMENT && state != StateManagement.LobbyState.ETask.TOURNAMENT_LEVEL_UP)
                {
                    Services.Get<TournamentService>().QueryRankList(() => { });
                }
            }
            return null;
        }

        #region Event Counsumers

        // 觀察 Lobby UI 按鍵事件
        ELNONEX.Event.EventResult OnLeaderboardsClick(object evtData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_SHOW_LEADERBOARD_UI);
            return null;
        }

        ELNONEX.Event.EventResult OnGotLeaderboardData(object data)
        {
            LeaderboardListDataRoot leaderboardListDataRoot = data as LeaderboardListDataRoot;
            if (null != leaderboardListDataRoot && null != leaderboardListDataRoot.data)
            {
                // Top players are requested only when the leaderboard list holds more than one
                // entry.
                if (leaderboardListDataRoot.data.Length > 1)
                {
                    HTTPRequests.TopPlayers.Send("top-winners", 0, 20, MAX_LEARDERBOARD_NUMBER, MAX_LEARDERBOARD_NUMBER);
                }
            }
            else
            {
                RiDebug.LogError("Unable to get leaderboard data");
            }
            return null;
        }
        ELNONEX.Event.EventResult OnGotTopPlayersComplete(object data)
        {
            // A payload of another type throws InvalidCastException; null passes through to the
            // null check below.
            SetRankDataWithSortedData((LeaderboardRankerDataRoot)data);
            return null;
        }

        void SetRankDataWithSortedData(LeaderboardRankerDataRoot data)
        {
            if (data == null)
            {
                RiDebug.LogError("Get Leaderboard Data Error");
                return;
            }
            // The list is sorted on the client by the leaderboard's own RankType.
            List<LeaderboardSingleRankerData> list = HTTPRequests.TopPlayers.GetClientSortedRankList(data.data, data.data.leaderboard.RankType);
            if (list == null)
            {
                RiDebug.LogError("Sorted Leaderboard Data Error");
                return;
            }
            // Example: 14 sorted entries fill slots 0–9; 6 entries fill slots 0–5 and leave slots
            // 6–9 as they were, since this overload does not hide unused slots.
            int num = (list.Count > MAX_LEARDERBOARD_NUMBER) ? MAX_LEARDERBOARD_NUMBER : list.Count;
            for (int i = 0; i < num; i++)
            {
                m_view.SetProfileImage(i, list[i].userid);
            }
        }

        ELNONEX.Event.EventResult OnGotTopEventRank(object eventData)
        {
            SetRankDataWithSortedData();
            return null;
        }
        /// <summary>
        /// Fills the bar from the tournament service's Global list and transitions in only when at
        /// least one entry exists.
        /// </summary>
        void SetRankDataWithSortedData()
        {
            List<TournamentService.PlayerRankData> list = Services.Get<TournamentService>().GetPlayerDataByRankType(TournamentService.RankType.Global);
            if (list == null)
            {
                RiDebug.LogError("Get Leaderboard Data Error");
                return;
            }
            int num = (list.Count > MAX_LEARDERBOARD_NUMBER) ? MAX_LEARDERBOARD_NUMBER : list.Count;
            if (num > 0)
            {
                m_view.TransitionIn();
            }
            for (int i = 0; i < num; i++)
            {
                m_view.SetProfileImage(i, list[i].UserId);
            }

            // Slots past the filled count are hidden so stale profiles from an earlier, longer
            // list do not remain.
            for (int i = num; i < MAX_LEARDERBOARD_NUMBER; i++)
            {
                m_view.ShowProfile(i, false);
            }

            // Height is 200 per shown entry with a floor of 1000: 3 entries give max(1000, 600) =
            // 1000, 10 entries give 2000.
            m_view.SetLayoutHeight(Mathf.Max(1000, 200 * num));
        }

        ELNONEX.Event.EventResult OnResetRankBar(object eventData)
        {
            m_view.ResetTransform();
            return null;
        }

        ELNONEX.Event.EventResult OnMoveToRankUI(object eventData)
        {
            m_view.AdjustInRank();
            return null;
        }

        ELNONEX.Event.EventResult OnPodiumRotateStart(object eventData)
        {
            Show(false);
            return null;
        }
        #endregion
    }
}
