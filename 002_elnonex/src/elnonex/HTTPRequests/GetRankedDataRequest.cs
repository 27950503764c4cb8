/*
 * Requests leaderboard entries for one event from the game backend for a set of users, leaving the
 * local player out of the query. Results are reported with GetRankedDataCompleted. Send validates
 * the event id and the list first. A non-positive id, an empty list, or a list holding only the
 * local player ends at once: the completed event carries null and Send returns 0. Callback
 * forwards the RankedPlayers payload, and handled errors also produce null.
 */
using EventManager = ELNONEX.Event.EventManager;

namespace ELNONEX.HTTPRequests
{
    public class GetRankedDataRequest
    {
        [System.Serializable]
        public class RankedResult
        {
            public int code;

            public RankedPlayers data;
        }

        [System.Serializable]
        public class RankedPlayers
        {
            public RankedPlayerItem[] players;
        }

        [System.Serializable]
        public class RankedPlayerItem
        {
            public long userid;

            public string tier;

            public int rank;

            public int won;
        }

        public static int Send(int eventid, long userid)
        {
            System.Collections.Generic.List<long> uses = new System.Collections.Generic.List<long>();
            uses.Add(userid);
            return Send(eventid, uses);
        }

        public static int Send(int eventid, System.Collections.Generic.List<long> userIds)
        {
            if (eventid <= 0)
            {
                RiDebug.LogError("[GetRankedDataRequest] Illegal Event id = " + eventid);
                ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetRankedDataCompleted, null);
                // Returns 0 rather than a request id. Callers learn the outcome from the null
                // event.
                return 0;
            }

            if (userIds == null || userIds.Count <= 0)
            {
                ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetRankedDataCompleted, null);
                return 0;
            }

            // The first id in the query must not be the local player, so when userIds[0] is local,
            // the second entry takes its place.
            long localUserId = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayerUserID();
            long anotherUserId = userIds[0];
            if (anotherUserId == localUserId)
            {
                if (userIds.Count <= 1)
                {
                    ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetRankedDataCompleted, null);
                    return 0;
                }
                else
                {
                    anotherUserId = userIds[1];
                }
            }

            System.Text.StringBuilder stb = new System.Text.StringBuilder();
            // Example: event 3, local user 5 and userIds [7, 5, 9] build
            // leaderboards/players/event/3?users=7,9.
            stb.AppendFormat("leaderboards/players/event/{0}?users={1}", eventid, anotherUserId);
            // Appends entries from index 1 onward and skips the local player wherever it appears.
            for (int i = 1; i < userIds.Count; ++i)
            {
                if (userIds[i] == localUserId)
                {
                    continue;
                }
                stb.AppendFormat(",{0}", userIds[i]);
            }

            // This request goes to the Game backend, while the other requests here use General.
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.Game, stb.ToString(),
                Callback);
        }

        private static void Callback(int id, string data, object userData)
        {
            RankedResult responseData;
            if (HttpRequestError.HandleError<RankedResult>(id, data, out responseData, OnErrorHandled)) { return; }

            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetRankedDataCompleted, responseData.data);
        }

        private static void OnErrorHandled(object userData)
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetRankedDataCompleted, null);
        }
    }
}
