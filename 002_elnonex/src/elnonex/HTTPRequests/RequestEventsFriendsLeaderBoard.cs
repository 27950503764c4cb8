/*
 * Fetches the friends ranking for one event and location and publishes it as
 * OnHighScoreFriendsRankLoaded, or null after a handled error. Send rejects event ids that are not
 * positive before any request is made.
 */
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	/// <summary>
	/// Sends get request on get events friends Leaderboard API
	/// </summary>
    public class RequestEventsFriendsLeaderBoard
    {
        private static WebRequest.OnComplete s_onComplete = OnGetEventsDataCompleted;

        private static HttpRequestError.ErrorCallback s_errorCallback = OnErrorHandled;

		public static int Send(int eventId, string location)
		{
			// An id of 0 or less is logged and returns 0 without sending, so no event follows.
			if (eventId <= 0)
			{
                RiDebug.LogError("[RequestEventsFriendsLeaderBoard] Illegal Event id = " + eventId);
				return 0;
			}

			// Event 12 with location us gives leaderboards/friends/event/12?location=us.
			string args = string.Format("leaderboards/friends/event/{0}?location={1}", eventId, location);

			HttpRequestManager httpRequestManager = Services.Get<HttpRequestManager>();
			return httpRequestManager.SendGet(HttpRequestManager.ServerBackend.Game, args, s_onComplete);
		}

        private static void OnGetEventsDataCompleted(int id, string data, object userData)
        {
            // The whole raw reply is logged before it is parsed.
            RiDebug.Log("[Get RequestEventsFriendsLeaderBoard Data] : " + data);
            ri.Data.TournamentResponseData.EventsResponseRank_Server jsonReponse;
            if (HttpRequestError.HandleError(id, data, out jsonReponse, s_errorCallback))
            {
                return;
            }

            // Uses the same rank response type as the tier and top-player leaderboards.
            Services.Get<EventManager>().SendEvent(EGameEvents.OnHighScoreFriendsRankLoaded, jsonReponse.data);
        }

        private static void OnErrorHandled(object userData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.OnHighScoreFriendsRankLoaded, null);
        }
    }
}
