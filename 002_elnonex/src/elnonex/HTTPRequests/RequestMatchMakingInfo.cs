/*
 * Gets matchmaker info from the game backend and broadcasts the parsed PvpServerData as
 * MatchMaking_Info; on error the state machine switches to PreloadLobbyState, as in
 * RequestMatchMaking.
 */
using ELNONEX.Event;
using ELNONEX.HTTPRequests;

namespace ELNONEX.HTTPRequests
{
	public class RequestMatchMakingInfo
	{
		private static WebRequest.OnComplete m_webCallback;

		private static HttpRequestError.ErrorCallback m_errorCallback;


		public static int Send()
		{
			return Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.Game, "matchmaker/info",Callback);
		}


		private static void Callback(int id, string data, object userData)
		{
            PvpServerData dataRoot;
			if (HttpRequestError.HandleError(id, data, out dataRoot, OnErrorHandled))
			{
				return;
			}

			// The whole response root is sent, not just a data field.
			Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MatchMaking_Info, dataRoot);
		}

		private static void OnErrorHandled(object userData)
		{
			RiEngine.Instance.StateMgr.ChangeState(new PreloadLobbyState(RiEngine.Instance.StateMgr));
		}
	}
}
