/*
 * Fetches matchmaking server info for a robot client with a GET to the Game backend's mm/info
 * path. It logs the raw reply and passes the parsed PvpServerData to the callback stored by Send.
 */
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class RobotGetMatchMakingInfo
    {
        private System.Action<PvpServerData> m_finishCb;
        public int Send(HttpRequestManager httpsMgr, System.Action<PvpServerData> finishCb)
        {
            m_finishCb = finishCb;
            return httpsMgr.SendGet(HttpRequestManager.ServerBackend.Game, "mm/info", this.Callback, null);
        }

        private void Callback(int id, string data, object userData)
        {
            RiDebug.LogError("[RobotClient] RobotGetMatchMakingInfo data = " + data);
            PvpServerData backData;
            // When HandleError returns true, the stored callback is never called, and
            // OnErrorHandled is empty.
            if (HttpRequestError.HandleError(id, data, out backData, OnErrorHandled))
            {           
                return;
            }

            if (m_finishCb != null)
            {
                m_finishCb(backData);
            }  
        }

        private void OnErrorHandled(object userData)
        {          
            
        }
    }
}
