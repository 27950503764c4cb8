/*
 * Asks the game backend to start a match between two teams and reports the new match id through a
 * callback. Send fills RequestParams with the arena, the event, the host user, the configured host
 * name and PvP port, and each team's players and bot count. It stores the callback on the instance
 * and posts to server/matches/start. Callback reads the reply as loose JSON, takes data.id only
 * when code is 0, and passes either that id or -1 to the stored callback.
 */
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace ELNONEX.HTTPRequests
{
   
    [System.Serializable]
    public class BeginMatchPlayerData
    {
        public int carUnitId;
        public long userId;
    }
    [System.Serializable]
    public class RequestParams
    {
        public int eventId;
        public long hostUser;
        public int port;
        public string hostname;
        public int arenaId;
        public TeamData team1;
        public TeamData team2;
    }
    
    [System.Serializable]
    public class TeamData
    {
        public int botsCount;
        public BeginMatchPlayerData[] players;
    }

    public class BeginMatch
    {
        public delegate void OnRequestBeginMatchCb(long matchId);

        /// <summary>
        /// Each Send overwrites this, so an instance keeps only the callback of its latest request.
        /// </summary>
        private OnRequestBeginMatchCb m_cb = null;

        public void Send(int arena, List<BeginMatchPlayerData> redTeamPlayers, int redBotCount, List<BeginMatchPlayerData> blueTeamPlayers, int blueBotCount, long hostUserId = 0, int eventId = 0, OnRequestBeginMatchCb callback = null)
        {
            m_cb = callback;
            var data = new RequestParams();
            data.eventId = eventId;
            data.arenaId = arena;
            data.hostname = HttpRequestManager.SERVER_HOST_NAME;
            data.port = HttpRequestManager.SERVER_PVP_PORT;
            data.hostUser = hostUserId;

            var team1 = new TeamData();
            team1.botsCount = redBotCount;
            team1.players = redTeamPlayers.ToArray();
            data.team1 = team1;

            var team2 = new TeamData();
            team2.botsCount = blueBotCount;
            team2.players = blueTeamPlayers.ToArray();
            data.team2 = team2;

            RiDebug.LogWarning("begin data = " + Tools.Json.ToJson(data));

            Utils.Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, "server/matches/start", data, Callback);
        }

        private void Callback(int id, string data, object userData)
        {
            var serverData = Json.Deserialize(data) as Dictionary<string, object>;

            long realDataId = -1;
            // MiniJSON yields whole numbers as long, so code is unboxed as long before being
            // narrowed to int. A missing or nonzero code leaves realDataId at -1.
            if (serverData != null && serverData.ContainsKey("code") && (int)(long)serverData["code"] == 0)
            {
                if (serverData.ContainsKey("data"))
                {
                    serverData = serverData["data"] as Dictionary<string, object>;
                    if (serverData != null && serverData.ContainsKey("id"))
                    {
                        realDataId = (long)serverData["id"];
                    }
                }
            }

            if(realDataId == -1)
            {
                RiDebug.LogError("BeginMatch result error, got:" + data);
            }
            else
            {
                RiDebug.Log("Begining Match:" + realDataId);
            }

            // The callback also runs on failure and then receives -1, so callers must check for
            // that value.
            if (m_cb != null)
            {
                m_cb(realDataId);
            }
        }
    }
}
