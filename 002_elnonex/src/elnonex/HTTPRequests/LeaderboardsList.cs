/*
 * Two static wrappers fetch leaderboard lists over GET and turn each reply into a game event. Send
 * picks the endpoint and hands the manager the cached completion delegate. The reply arrives in
 * Callback, which passes the raw text to HttpRequestError.HandleError along with OnErrorHandled as
 * the error callback. Callback then either reports failure or forwards the parsed root. Both
 * classes report failure with event 1178, so the event id alone does not show which list failed.
 */
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	public class LeaderboardsList
	{
		/// <summary>
		/// The delegate is kept in a static field, so every Send passes the same instance instead
		/// of converting the method group again.
		/// </summary>
		private static WebRequest.OnComplete s_onComplete = Callback;

		/// <summary>
		/// Given to HandleError so that a failed reply ends in OnErrorHandled.
		/// </summary>
		private static HttpRequestError.ErrorCallback s_errorCallback = OnErrorHandled;

		public static int Send()
		{
			HttpRequestManager httpRequestManager = Services.Get<HttpRequestManager>();
            return httpRequestManager.SendGet(HttpRequestManager.ServerBackend.General, "leaderboards/list", s_onComplete, null,false);
		}

		private static void Callback(int id, string data, object userData)
		{
			LeaderboardListDataRoot jsonReponse;
			if (HttpRequestError.HandleError(id, data, out jsonReponse, s_errorCallback))
			{
				return;
			}
			// An empty list counts as a failure, not as an empty success. A reply whose data has
			// length 0 raises the same event as a server or parse error.
			if (jsonReponse.data == null || jsonReponse.data.Length <= 0)
			{
				OnErrorHandled(null);
				return;
			}
			EventManager eventManager = Services.Get<EventManager>();
			eventManager.SendEvent(1179, jsonReponse);
		}

		private static void OnErrorHandled(object userData)
		{
			EventManager eventManager = Services.Get<EventManager>();
			eventManager.SendEvent(1178);
		}
	}
	public class LeaderboardsListFriends
	{
		private static WebRequest.OnComplete s_onComplete = Callback;
        private static WebRequest.OnComplete mOntComplete = Callback;

		private static HttpRequestError.ErrorCallback s_errorCallback = OnErrorHandled;

        public static int Send(bool bWonCoins = false)
		{
			HttpRequestManager httpRequestManager = Services.Get<HttpRequestManager>();
            if (!bWonCoins)
            {
                // The flag only chooses the endpoint. Both replies go through the same Callback
                // and the same event 1182.
                return httpRequestManager.SendGet(HttpRequestManager.ServerBackend.Game, "leaderboards/friends/top-winners", s_onComplete, null, false);
            }
            else
            {
                return httpRequestManager.SendGet(HttpRequestManager.ServerBackend.Game, "leaderboards/friends/weekly-won-coins", s_onComplete, null, false);
            }
		}

		private static void Callback(int id, string data, object userData)
		{
			LeaderboardRankerDataRoot jsonReponse;
			if (HttpRequestError.HandleError(id, data, out jsonReponse, s_errorCallback))
			{
				return;
			}
			// Unlike LeaderboardsList, only a null data triggers the failure event here. An empty
			// array is still forwarded as a success.
			if (jsonReponse.data == null)
			{
				OnErrorHandled(null);
				return;
			}
			EventManager eventManager = Services.Get<EventManager>();
			eventManager.SendEvent(1182, jsonReponse);
		}

		private static void OnErrorHandled(object userData)
		{
			EventManager eventManager = Services.Get<EventManager>();
			eventManager.SendEvent(1178);
		}
	}
}
