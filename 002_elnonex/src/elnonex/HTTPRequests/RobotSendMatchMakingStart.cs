/*
 * Starts matchmaking for a robot client. Send fills in a location, builds a quick or ranked body
 * by matchmaking type, and posts it to the Game backend's mm/quick or mm/ranked path. QUICK and
 * WAGER use the quick body with a wager. EVENT uses the ranked body with the current tournament
 * id. Callback logs the reply and calls the stored callback.
 */
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class RobotSendMatchMakingStart
    {
        [System.Serializable]
        public class RequestParamsQuick
        {
            public string location;
            public int teamSize;
            public long[] teammates;
            public int wager;
            public ri.Data.MatchPlayerData hostData;
        }

        [System.Serializable]
        public class RequestParamsRank
        {
            public int eventId;
            public string location;
            public int teamSize;
            public long[] teammates;
            public ri.Data.MatchPlayerData hostData;
        }


        private System.Action m_finishCb;
        public int Send(HttpRequestManager httpsMgr, 
            NetworkDataManager.MatchMakingType type, 
            ri.Data.MatchPlayerData hostData,            
            long[] teammates,
            string location = "",
            int teamSize = 2,
            int wager = 0,
            System.Action finishCb = null)
        {
            m_finishCb = finishCb;
            // Only an exact empty string triggers the fallback. The default "" takes PvpServer
            // from the game settings, while null is sent as it is.
            if(location == string.Empty)
            {
                location = ServiceLocator<GameSettingsService>.Instance.Data.PvpServer;
            }

            // Unlike the invitation bodies, these carry hostData and no matchType; only the path
            // tells quick from ranked.
            if(type == NetworkDataManager.MatchMakingType.QUICK || type == NetworkDataManager.MatchMakingType.WAGER )
            {
                RequestParamsQuick jsonParams = new RequestParamsQuick();
                jsonParams.location = location;
                jsonParams.teamSize = teamSize;
                jsonParams.teammates = teammates;
                jsonParams.wager = wager;
                jsonParams.hostData = hostData;

                return httpsMgr.SendPost(HttpRequestManager.ServerBackend.Game,
                        "mm/quick", jsonParams, this.Callback);
            }
            else if(type == NetworkDataManager.MatchMakingType.EVENT )
            {
                RequestParamsRank jsonParams = new RequestParamsRank();
                // The event id is read from TournamentService at send time.
                jsonParams.eventId = Services.Get<TournamentService>().GetCurrentId();
                jsonParams.location = location;
                jsonParams.teamSize = teamSize;
                jsonParams.teammates = teammates;
                jsonParams.hostData = hostData;

                return httpsMgr.SendPost(HttpRequestManager.ServerBackend.Game,
                        "mm/ranked", jsonParams, this.Callback);
            }

            // Other types send nothing and return -1, and the callback never fires.
            return -1;
        }

        private void Callback(int id, string data, object userData)
        {
            RiDebug.LogError("[RobotClient] RobotSendMatchMakingStart data = " + data);

            if(m_finishCb != null)
            {
                m_finishCb();
            }
        }
    }
}
