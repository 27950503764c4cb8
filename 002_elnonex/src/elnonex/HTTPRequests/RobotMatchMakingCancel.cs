/*
 * Cancels a robot client's matchmaking by posting its match domain to the Game backend's mm/cancel
 * path. Callback logs the reply and calls the stored callback without any error check.
 */
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class RobotMatchMakingCancel
    {
        [System.Serializable]
        public class RequestParams
        {
            public string matchDomain;
        }

        private System.Action m_finishCb;
        public int Send(HttpRequestManager httpsMgr, string matchDomain, System.Action finishCb)
        {
            m_finishCb = finishCb;
            
            // The callback is stored before this check, so an empty or null domain returns -1 with
            // no request sent, and that callback never fires.
            if( string.IsNullOrEmpty(matchDomain) )
            {
                RiDebug.LogError("[RobotClient] matchDomain is empty");
                return -1;
            }

            RequestParams jsonParams = new RequestParams();
            jsonParams.matchDomain = matchDomain;

            return httpsMgr.SendPost(HttpRequestManager.ServerBackend.Game, "mm/cancel", jsonParams, this.Callback);
        }

        private void Callback(int id, string data, object userData)
        {
            RiDebug.LogError("[RobotClient] RobotMatchMakingCancel data = " + data);

            if (m_finishCb != null)
            {
                m_finishCb();
            }
        }
    }
}
