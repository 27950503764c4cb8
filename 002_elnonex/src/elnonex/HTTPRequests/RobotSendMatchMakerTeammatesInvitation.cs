/*
 * Sends a team invitation for a robot client to the Game backend's mm/team/invite path, choosing
 * the request body by matchmaking type. QUICK and WAGER send a "quick" body that carries a wager.
 * EVENT sends a "ranked" body that carries the current tournament id and no wager. Both use a
 * fixed location string. Callback logs the reply and reports true to the stored callback.
 */
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    /// <summary>
    /// 选队友阶段
    /// </summary>
    public class RobotSendMatchMakerTeammatesInvitation
    {
        /// <summary>
        /// Body used for QUICK and WAGER; it has a wager and no eventId.
        /// </summary>
        [System.Serializable]
        public class RequestParamsQuick
        {
            public string location;
            public string matchType;
            public int teamSize;
            public long[] teammates;
            public int wager;
            public ri.Data.MatchPlayerData playerData;
        }

        /// <summary>
        /// Body used for EVENT; eventId takes the place of wager.
        /// </summary>
        [System.Serializable]
        public class RequestParamsRank
        {
            public int eventId;
            public string location;
            public string matchType;
            public int teamSize;
            public long[] teammates;
            public ri.Data.MatchPlayerData playerData;
        }


        private System.Action<bool> m_finishCb;
        public int Send(HttpRequestManager requestMgr, NetworkDataManager.MatchMakingType type,
            long[] teammates,
            ri.Data.MatchPlayerData playerData,
            int teamSize = 3, int wager = 0, 
            System.Action<bool> finishCallBack = null)
        {
            m_finishCb = finishCallBack;

            // WAGER shares the quick body, so its stake travels only in wager, which defaults to 0
            // unless the caller passes a value.
            if (type == NetworkDataManager.MatchMakingType.QUICK || type == NetworkDataManager.MatchMakingType.WAGER)
            {
                RequestParamsQuick jsonParams = new RequestParamsQuick();
                jsonParams.location = "nam-1";
                jsonParams.matchType = "quick";
                jsonParams.teamSize = teamSize;
                jsonParams.teammates = teammates;
                jsonParams.wager = wager;
                jsonParams.playerData = playerData;            

                return requestMgr.SendPost(HttpRequestManager.ServerBackend.Game,
                        "mm/team/invite", jsonParams, this.Callback);
            }
            else if(type == NetworkDataManager.MatchMakingType.EVENT )
            {
                RequestParamsRank jsonParams = new RequestParamsRank();
                // The event id is read from TournamentService at send time, not taken from the
                // caller.
                jsonParams.eventId = Services.Get<TournamentService>().GetCurrentId();
                jsonParams.location = "nam-1";
                jsonParams.matchType = "ranked";
                jsonParams.teamSize = teamSize;
                jsonParams.teammates = teammates;
                jsonParams.playerData = playerData;

                return requestMgr.SendPost(HttpRequestManager.ServerBackend.Game,
                        "mm/team/invite", jsonParams, this.Callback);
            }

            // Any other type sends nothing and returns -1, and the stored callback then never
            // fires.
            return -1;
        }

        private void Callback(int id, string data, object userData)
        {
            RiDebug.LogErrorFormat("[RobotMatchClient] RobotSendMatchMakerTeammatesInvitation data = {0}", data);


            // True is reported for every reply, because the reply is only logged.
            if (m_finishCb != null)
            {
                m_finishCb(true);
            }
        }
    }
}
