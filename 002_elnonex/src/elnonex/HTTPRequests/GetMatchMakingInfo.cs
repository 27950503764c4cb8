/*
 * Fetches matchmaking server info from the game backend and delivers it both to an optional
 * callback stored on the instance and through GOT_MATCHMAKE_INFO. On failure it changes the engine
 * state to a new PreloadLobbyState.
 */
using Tools;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class GetMatchMakingInfo
    {
        private System.Action<PvpServerData> OnComplete;

        public int Send(System.Action<PvpServerData> OnComplete = null)
        {
            this.OnComplete = OnComplete;
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.Game, "mm/info", Callback, null, useCache: false);
        }

        void Callback(int id, string data, object userData)
        {
            // Raised on every reply, success or failure, before the error check.
            Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.ERROR_RESPONSE, false);

            PvpServerData serverData;
            if (HttpRequestError.HandleError(id, data, out serverData, OnErrorHandled))
            {
                return;
            }

            // Runs before the event, so the callback sees the data first.
            if (OnComplete != null)
            {
                OnComplete(serverData);
            }

            Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.GOT_MATCHMAKE_INFO, serverData);
        }

        private void OnErrorHandled(object userData)
        {
            RiEngine.Instance.StateMgr.ChangeState(new PreloadLobbyState(RiEngine.Instance.StateMgr));
        }
    }
}
