/*
 * Asks the general backend for the online and in-match state of one or more users and turns each
 * returned entry into a UserStatusChanged event. Send joins the ids into a comma-separated query.
 * Callback computes each user's status with CalculateStatus and trims the matchmaking region at
 * its first dash. It then decides whether the user can be challenged, raises one event per user,
 * and finishes with GetOnlineStatusCompleted carrying true. Empty input and handled errors both
 * end with GetOnlineStatusCompleted carrying null, so listeners should read null as "no result".
 */
using EventManager = ELNONEX.Event.EventManager;

namespace ELNONEX.HTTPRequests
{
    public class GetOnlineStatus
    {
        [System.Serializable]
        public class ResponseRoot
        {
            public int code;
            public UserAccessTimeData[] data;
        }

        [System.Serializable]
        public class UserAccessTimeData
        {
            public long userId;

            public string appDisplayName;

            public bool online;

            public InMatchData data;

            /// <summary>
            /// Set by CalculateStatus before Callback copies it into the event.
            /// </summary>
            public ELNONEX.Service.OnlineStatusChecker.UserStatus status;

            /// <summary>
            /// In-match wins over online, so a user with both online and in_match true is InMatch.
            /// A null data object with online false gives Offline.
            /// </summary>
            public void CalculateStatus()
            {
                if (data != null && data.in_match)
                {
                    status = ELNONEX.Service.OnlineStatusChecker.UserStatus.InMatch;
                }
                else if (online)
                {
                    status = ELNONEX.Service.OnlineStatusChecker.UserStatus.Online;
                }
                else
                {
                    status = ELNONEX.Service.OnlineStatusChecker.UserStatus.Offline;
                }
            }
        }

        [System.Serializable]
        public class InMatchData
        {
            public bool in_match;

            /// <summary>
            /// Starts out as the string "false". Callback compares it with "true" in any letter
            /// case.
            /// </summary>
            public string disable_challenges = "false";

            public string matchmaking_region;

            public bool m_DisableChallenges;

            /// <summary>
            /// Parses disable_challenges into m_DisableChallenges, which stays false if parsing
            /// fails. It then strips quotes from the region and cuts everything from the first
            /// dash, so a quoted eu-west becomes eu. A null or empty region becomes the empty
            /// string.
            /// </summary>
            public void PostProcess()
            {
                System.Boolean.TryParse(disable_challenges, out m_DisableChallenges);

                if (!string.IsNullOrEmpty(matchmaking_region))
                {
                    matchmaking_region = matchmaking_region.Replace("\"", string.Empty);
                    int dashIndex = matchmaking_region.IndexOf("-");
                    if (dashIndex >= 0)
                    {
                        matchmaking_region = matchmaking_region.Remove(dashIndex);
                    }
                }
                else
                {
                    matchmaking_region = string.Empty;
                }
            }
        }

        public static int Send(long playerId)
        {
            return Send(new System.Collections.Generic.List<long>() { playerId });
        }

        public static int Send(System.Collections.Generic.List<long> playerIDs)
        {
            // A null or empty list raises the completed event with null and returns -1 without
            // sending a request.
            if (playerIDs == null || playerIDs.Count == 0)
            {
                RiDebug.LogError("Trying to get online status of 0 players, aborting");
                ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetOnlineStatusCompleted, null);
                return -1;
            }
            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            builder.Append("profiles/users?ids=");
            builder.Append(playerIDs[0]);
            // The first id is written without a comma and each later id with a leading comma, so
            // [12, 34] gives ids=12,34.
            for (int i = 1; i < playerIDs.Count; ++i)
            {
                builder.AppendFormat(",{0}", playerIDs[i]);
            }
            builder.Append("&fields=in_match,disable_challenges,matchmaking_region");

            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General,
                builder.ToString(), Callback);
        }

        private static void Callback(int id, string data, object userData)
        {
            ResponseRoot responseData;
            if (HttpRequestError.HandleError<ResponseRoot>(id, data, out responseData, OnErrorHandled)) { return; }

            ELNONEX.Event.EventManager eventMgr = ELNONEX.Utils.Services.Get<EventManager>();

            // Each entry yields its own UserStatusChanged event before the single completion event
            // below.
            for (int i = 0; i < responseData.data.Length; ++i)
            {
                UserAccessTimeData accessTimeData = responseData.data[i];
                accessTimeData.CalculateStatus();

                GameEventTypes.UserStatusChanged statusChangeData = new GameEventTypes.UserStatusChanged();
                statusChangeData.userId = accessTimeData.userId;
                statusChangeData.status = accessTimeData.status;
                if (!string.IsNullOrEmpty(accessTimeData.data.matchmaking_region))
                {
                    int dashIndex = accessTimeData.data.matchmaking_region.IndexOf("-");
                    // Unlike PostProcess, this check leaves a dash at index 0 in place. A region
                    // of us-east still becomes us.
                    if (dashIndex > 0)
                    {
                        accessTimeData.data.matchmaking_region = accessTimeData.data.matchmaking_region.Remove(dashIndex);
                    }
                }
                statusChangeData.matchmakingRegion = accessTimeData.data.matchmaking_region;
                // Friends are always challengeable. For anyone else, only a disable_challenges
                // value equal to "true" in any letter case, such as "True", blocks challenges.
                if (ELNONEX.Utils.Services.Get<FriendsService>().IsFriend(accessTimeData.userId))
                {
                    statusChangeData.canBeChallenged = true;
                }
                else
                {
                    statusChangeData.canBeChallenged = accessTimeData.data.disable_challenges.ToLower() != "true";
                }
                eventMgr.SendEvent(EGameEvents.UserStatusChanged, statusChangeData);
            }

            // The payload true marks success, as opposed to the null sent on empty input or after
            // an error.
            eventMgr.SendEvent(EGameEvents.GetOnlineStatusCompleted, true);
        }

        private static void OnErrorHandled(object userData)
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetOnlineStatusCompleted, null);
        }
    }
}
