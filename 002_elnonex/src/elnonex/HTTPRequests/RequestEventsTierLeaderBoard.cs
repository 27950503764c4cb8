/*
 * Fetches the top entries of an event's tier leaderboard for a location and publishes them as
 * OnTierLeaderboardLoaded, or null after a handled error. Event ids that are not positive are
 * rejected before sending.
 */
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	/// <summary>
	/// Sends get request on getting tier leaderboard data.
	/// </summary>
    public class RequestEventsTierLeaderBoard
    {
		private static WebRequest.OnComplete s_onComplete = OnGetEventsDataCompleted;

		private static HttpRequestError.ErrorCallback s_errorCallback = OnErrorHandled;

		public static int Send(int eventId, string location, int queryCount)
		{
			// Returns 0 with no request and no event for ids of 0 or less.
			if (eventId <= 0)
			{
                RiDebug.LogError("[RequestEventsTierLeaderBoard] Illegal Event id = " + eventId);
				return 0;
			}

			// maxBeforeMe and maxAfterMe are fixed at 0. Event 5, count 50 and location eu give
			// leaderboards/events/5?topMax=50&location=eu&maxBeforeMe=0&maxAfterMe=0.
			string args = string.Format("leaderboards/events/{0}?topMax={1}&location={2}&maxBeforeMe=0&maxAfterMe=0", eventId, queryCount, location);

			HttpRequestManager httpRequestManager = Services.Get<HttpRequestManager>();
			return httpRequestManager.SendGet(HttpRequestManager.ServerBackend.Game, args, s_onComplete);
		}

		private static void OnGetEventsDataCompleted(int id, string data, object userData)
		{
            // The raw reply is logged before it is parsed.
            RiDebug.Log("[Get RequestEventsTierLeaderBoard Data] : " + data);
			ri.Data.TournamentResponseData.EventsResponseRank_Server jsonReponse;
			if (HttpRequestError.HandleError(id, data, out jsonReponse, s_errorCallback))
			{
				return;
			}

			Services.Get<EventManager>().SendEvent(EGameEvents.OnTierLeaderboardLoaded, jsonReponse.data);
		}

		private static void OnErrorHandled(object userData)
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.OnTierLeaderboardLoaded, null);
		}
    }
}
