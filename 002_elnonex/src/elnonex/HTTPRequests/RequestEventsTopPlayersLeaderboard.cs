/*
 * Fetches the top players of an event for a location and publishes them as
 * OnTopPlayersLeaderboardLoaded, or null after a handled error. Event ids that are not positive
 * are rejected before sending. The reply shares its type with the tier and friends leaderboards.
 */
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class RequestEventsTopPlayersLeaderboard
    {
        private static WebRequest.OnComplete s_onComplete = OnGetEventsDataCompleted;

        private static HttpRequestError.ErrorCallback s_errorCallback = OnErrorHandled;

        public static int Send(int eventId, string location, int maxTop = 100)
        {
            // Returns 0 with no request and no event for ids of 0 or less.
            if (eventId <= 0)
            {
                RiDebug.LogError("[RequestEventsTopPlayersLeaderboard] Illegal Event id = " + eventId);
                return 0;
            }

            // Location comes before topMax here. Event 3 with location na and the default gives
            // leaderboards/top/events/3?location=na&topMax=100&maxBeforeMe=0&maxAfterMe=0.
            string args = string.Format("leaderboards/top/events/{0}?location={1}&topMax={2}&maxBeforeMe=0&maxAfterMe=0", eventId, location, maxTop);

            HttpRequestManager httpRequestManager = Services.Get<HttpRequestManager>();
            return httpRequestManager.SendGet(HttpRequestManager.ServerBackend.Game, args, s_onComplete);
        }

        private static void OnGetEventsDataCompleted(int id, string data, object userData)
        {
            RiDebug.Log("[Get RequestEventsTopPlayersLeaderboard Data] : " + data);
            ri.Data.TournamentResponseData.EventsResponseRank_Server jsonReponse;
            if (HttpRequestError.HandleError(id, data, out jsonReponse, s_errorCallback))
            {
                return;
            }

            // Only data is published, not the response root.
            Services.Get<EventManager>().SendEvent(EGameEvents.OnTopPlayersLeaderboardLoaded, jsonReponse.data);
        }

        private static void OnErrorHandled(object userData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.OnTopPlayersLeaderboardLoaded, null);
        }
    }
}
