
namespace ELNONEX.HTTPRequests
{
    /// <summary>
    /// Request leaderboard for the event id. The result contains the leaderboard items, which are filtered in the request.
    /// </summary>
    public class GetEventLeaderBoardByPlayers
    {
        /// <summary>
        /// Requests the leaderboard based on the provided event id.
        /// </summary>
        /// <param name="eventId">The ID of the event.</param>
        /// <param name="players">The array of player ids that should be returned.</param>
        /// <returns>Web Request ID.</returns>
        public static int Send(int eventId, long[] players)
        {
            // Non-positive ids return 0 without sending, so 0 means no request was made.
            if (eventId <= 0)
            {
                RiDebug.LogError("[GetEventLeaderBoardByPlayers] Illegal Event id = " + eventId);
                return 0;
            }

            string url = string.Format("leaderboards/players/event/{0}?users={1}", eventId, GetPlayersFormatByComma(players));

            return Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.Game, url, OnGetDataCompleted);
        }

        private static void OnGetDataCompleted(int id, string data, object userData)
        {
            LeaderboardByPlayersRoot leaderboardData;
            if (HttpRequestError.HandleError(id, data, out leaderboardData, OnErrorHandled))
            {
                return;
            }

            Utils.Services.Get<Event.EventManager>().SendEvent((int)EGameEvents.GOT_PLAYER_BOARD, leaderboardData.data);
        }

        private static void OnErrorHandled(object userData)
        {
            Utils.Services.Get<Event.EventManager>().SendEvent((int)EGameEvents.GOT_PLAYER_BOARD, null);
        }

        /// <summary>
        /// Joins ids with commas and no trailing comma, e.g. {5, 9, 12} gives "5,9,12"; an empty
        /// array gives "".
        /// </summary>
        private static string GetPlayersFormatByComma(long[] players)
        {
            string format = string.Empty;
            // A null players array throws here.
            for(int index = 0; index < players.Length; ++index)
            {
                format += players[index].ToString();
                if (index < players.Length - 1 )
                {
                    format += ",";
                }
            }

            return format;
        }
    }
}
