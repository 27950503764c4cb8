/*
 * Tells the Game backend's mm/ready path that the robot client is ready for the given match, then
 * reports true to the stored callback.
 */
using System;
using ELNONEX.Utils;
using ELNONEX.Event;

namespace ELNONEX.HTTPRequests
{
    public class RobotSendMatchMakingReady
    {
        [Serializable]
        public class ResponseRoot
        {
            public bool valid;
        }

        [Serializable]
        public class RequestParams
        {
            public string matchId;
        }

        /// <summary>
        /// Holds the callback of the latest Send; a new Send on this instance replaces it.
        /// </summary>
        private System.Action<bool> m_requestFinishCb;
        public int Send(HttpRequestManager httsMgr, string matchId, System.Action<bool> requestFinish)
        {
            m_requestFinishCb = requestFinish;

            RequestParams jsonParams = new RequestParams();
            jsonParams.matchId = matchId;

            return httsMgr.SendPost(HttpRequestManager.ServerBackend.Game, 
                "mm/ready", jsonParams, this.Callback, false);
            
        }

        private void Callback(int id, string data, object userData)
        {
            // The reply text is never read, so true is passed for any response.
            if (m_requestFinishCb != null)
            {
                m_requestFinishCb(true);
            }
        }
    }
}
