/*
 * Fetches a named leaderboard from the game backend and broadcasts it. Send builds a query with
 * paging and window sizes around the player. Callback runs PostProcess on the parsed data before
 * raising EVENT_HTTP_WORLD_RANKS_SUCCESS, and raises EVENT_HTTP_WORLD_RANKS_FAILED on a handled
 * error. GetClientSortedRankList orders ranker data on the client. For modes other than
 * WeeklyWonCoins it also gives the server's rank numbers within each tie on wins to the players
 * with fewer losses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class TopPlayers
    {
        #region attached functions

        static WebRequest.OnComplete mOnSuccess = Callback;
        static HttpRequestError.ErrorCallback mOnFriendsLoadError = OnErrorHandled;

        #endregion

        #region public functions

        /// <summary>
        /// Example: Send("weekly") requests
        /// "leaderboards/weekly?topOffset=0&amp;topMax=20&amp;maxBeforeMe=10&amp;maxAfterMe=10";
        /// the name fills placeholder {4} in the path, not the query. The request id from SendGet
        /// is discarded.
        /// </summary>
        public static void Send(string name, int topOffset = 0, int topMax = 20, int maxBeforeMe = 10, int maxAfterMe = 10)
        {
            string url = string.Format("leaderboards/{4}?topOffset={0}&topMax={1}&maxBeforeMe={2}&maxAfterMe={3}", topOffset, topMax, maxBeforeMe, maxAfterMe,name);
            Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.Game, url, mOnSuccess);
        }

        #endregion

        #region private functions

        static void Callback(int id, string data, object userData)
        {
            LeaderboardRankerDataRoot retData = null;
            if (HttpRequestError.HandleError(id, data, out retData, mOnFriendsLoadError, null))
            {
                return;
            }
            // PostProcess runs before the event, so listeners receive data that has already been
            // processed.
            retData.data.PostProcess();
            EventManager em = Services.Get<EventManager>();
            em.SendEvent((int)EGameEvents.EVENT_HTTP_WORLD_RANKS_SUCCESS, retData);
        }

        static void OnErrorHandled(object userData)
        {
            EventManager em = Services.Get<EventManager>();
            em.SendEvent((int)EGameEvents.EVENT_HTTP_WORLD_RANKS_FAILED, null);
        }
        #endregion
        /// <summary>
        /// Returns a new list of the entries in p_data.m_Rankers. The entries themselves are not
        /// copied, so the rank reassignment below changes the objects that p_data still holds.
        /// </summary>
        public static List<LeaderboardSingleRankerData> GetClientSortedRankList(LeaderboardRankerData p_data, RankMode leaderboardid = RankMode.WeeklyWonCoins)
        {
            // 기본 리스트를 만든다.
            List<LeaderboardSingleRankerData> rankerDataList = new List<LeaderboardSingleRankerData>();
            foreach (var item in p_data.m_Rankers)
            {
                rankerDataList.Add(item.Value);
            }

            // Non-weekly modes sort by wins descending and then losses ascending. LINQ ordering is
            // stable, so full ties keep the m_Rankers enumeration order.
            if (leaderboardid != RankMode.WeeklyWonCoins)
            {
                rankerDataList =
                    rankerDataList
                    .OrderByDescending(x => x.won)
                    .ThenBy(x => x.lost)
                    .ToList();
            }
            else
            {
                // WeeklyWonCoins sorts only by value descending and returns at once, leaving every
                // rank as the server sent it.
                rankerDataList = rankerDataList
                    .OrderByDescending(x => x.value)
                    .ToList();

                return rankerDataList;
            }



            Dictionary<int, List<int>> RankGroup = new Dictionary<int, List<int>>();
            Dictionary<int, List<LeaderboardSingleRankerData>> sortedList = new Dictionary<int, List<LeaderboardSingleRankerData>>();

            for (int i = 0; i < rankerDataList.Count; ++i)
            {
                // Entries with a null or empty name stay in the returned list but keep their
                // original rank, and their rank numbers are not shared out within the group.
                if (string.IsNullOrEmpty(rankerDataList[i].name))
                    continue;

                if (false == RankGroup.ContainsKey(rankerDataList[i].won))
                {
                    RankGroup[rankerDataList[i].won] = new List<int>();
                }
                // rankerDataList[i] 순서대로 넣는다.
                RankGroup[rankerDataList[i].won].Add(rankerDataList[i].rank);


                if (false == sortedList.ContainsKey(rankerDataList[i].won))
                {
                    sortedList[rankerDataList[i].won] = new List<LeaderboardSingleRankerData>();
                }
                // rankerDataList[i] 순서대로 넣는다.
                sortedList[rankerDataList[i].won].Add(rankerDataList[i]);
            }


            // Each group collects the server ranks of all players with the same win count. The
            // ranks are sorted ascending and handed out in the list's sorted order. Example: A
            // (won 5, lost 3, rank 4) and B (won 5, lost 1, rank 7) sort as B, A, and ranks [7,4]
            // become [4,7], so B gets 4 and A gets 7.
            foreach (KeyValuePair<int, List<int>> kvp in RankGroup)
            {
                // 그룹을 오른차순 정렬한다.
                kvp.Value.Sort((a, b) => a.CompareTo(b));

                if (sortedList.ContainsKey(kvp.Key))
                {
                    List<LeaderboardSingleRankerData> singlelist = sortedList[kvp.Key];

                    // On a count mismatch the error is logged and that group's ranks are left
                    // untouched.
                    if ((singlelist.Count != kvp.Value.Count()))
                    {
                        RiDebug.LogError("Ranking number error!!!");
                        continue;
                    }

                    for (int i = 0; i < singlelist.Count; ++i)
                    {
                        singlelist[i].rank = kvp.Value[i];
                    }
                }
            }

            return rankerDataList;
        }
    }
}
