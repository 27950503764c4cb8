/*
 * Posts a matchmaking request for a private room, a quick match or an event match at the given
 * server location and broadcasts the response data as MatchMaking_GetTime. If the request fails
 * the state machine is sent back to PreloadLobbyState.
 */
using ELNONEX.Event;
using ELNONEX.HTTPRequests;

namespace ELNONEX.HTTPRequests
{
	public class RequestMatchMaking
	{
		private static WebRequest.OnComplete m_webCallback;

		private static WebRequest.OnComplete m_tokenWebCallback;

		private static WebRequest.OnComplete m_radarWebCallback;

		private static HttpRequestError.ErrorCallback m_errorCallback;


		public static int Send(NetworkDataManager.MatchMakingType type, string p_server, int eventId = -1)
		{
			// eventId matters only for the last branch; any other type with the default -1 posts
			// to matchmaker/events/-1.
			if (type == NetworkDataManager.MatchMakingType.PRIVATE)
			{
				return Utils.Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, $"matchmaker/rooms/?location={p_server}", Callback);
			}
			else if (type == NetworkDataManager.MatchMakingType.QUICK)
			{
				return Utils.Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, $"matchmaker/quick/?location={p_server}", Callback);
			}
			else
			{
				return Utils.Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, $"matchmaker/events/{eventId}?location={p_server}", Callback);
			}
		}


		private static void Callback(int id, string data, object userData)
		{
            ri.Data.MatchMakingResponse dataRoot;
			if (HttpRequestError.HandleError(id, data, out dataRoot, OnErrorHandled))
			{
				return;
			}

			Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MatchMaking_GetTime, dataRoot.data);
		}

		private static void OnErrorHandled(object userData)
		{
			// Any error returns the player to the lobby preload state rather than reporting to a
			// caller.
			RiEngine.Instance.StateMgr.ChangeState(new PreloadLobbyState(RiEngine.Instance.StateMgr));
		}
	}
}
