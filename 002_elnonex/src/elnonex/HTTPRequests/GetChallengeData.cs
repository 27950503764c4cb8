/*
 * Fetches one matchmaker challenge by id from the game backend without caching, marks which
 * invitees are on the blue team, and broadcasts the Data through GOT_CHALLENGE. Errors raise the
 * same GOT_CHALLENGE event with a null payload, so listeners tell success from failure by checking
 * for null. DetermineTeams is internal so other code holding a Data can apply the same team
 * marking.
 */
using System;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class GetChallengeData
    {
        [Serializable]
        public class PlayerData
        {
            public long userId;
            public string displayname;
            public string team;
            public bool isOnBlue; // Not part of but derived from the JSON data
        }

        [Serializable]
        public class Data
        {
            public long id;
            public int arenaId;
            public PlayerData creator;
            public long created;
            public long started;
            public long canceled;
            public PlayerData[] invitees;
            public ExtraData data;
            public string key;
            public string location;
        }

        [Serializable]
        public class ExtraData
        {
            public string host;
            public int port;
            public string matchKey;
            public bool isOpenChallenge;
            public int teamSize = 2; // 2 is default value used to maintain old data
            public string quickFriendsMatchChannelName = string.Empty;
            public string quickFriendsMatchTeamSizeText = string.Empty;
        }

        [Serializable]
        internal class ResponseData
        {
            public int code;
            public Data data;
        }

        public static int Send(long challengeId)
        {
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.Game, string.Format("matchmaker/challenges/{0}", challengeId), Callback, null, useCache: false);
        }

        private static void Callback(int id, string data, object userData)
        {
            ResponseData responseData;
            if (HttpRequestError.HandleError(id, data, out responseData, OnErrorHandled))
            {
                return;
            }

            DetermineTeams(responseData.data);

            ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.GOT_CHALLENGE, responseData.data);
        }

        /// <summary>
        /// Only invitees are marked, and creator is not touched. A null data or a null invitees
        /// array makes this a no-op.
        /// </summary>
        internal static void DetermineTeams(Data data)
        {
            if (data != null && data.invitees != null)
            {
                for (int i = 0; i < data.invitees.Length; ++i)
                {
                    DetermineTeam(data.invitees[i]);
                }
            }
        }

        /// <summary>
        /// Team is compared as a string: "1" gives true, while "0", "2", null or any other value
        /// gives false.
        /// </summary>
        private static void DetermineTeam(PlayerData pd)
        {
            pd.isOnBlue = pd.team == "1";
        }

        private static void OnErrorHandled(object userData)
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.GOT_CHALLENGE, null);
        }
    }
}
