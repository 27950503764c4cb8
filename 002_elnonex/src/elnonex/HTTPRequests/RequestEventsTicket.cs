/*
 * Posts to matches/events/tickets with no body and publishes the parsed data as
 * OnEventTicketResponsed, or null after a handled error.
 */
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class RequestEventsTicket
    {
		private static WebRequest.OnComplete s_onComplete = OnGetEventsDataCompleted;

		private static HttpRequestError.ErrorCallback s_errorCallback = OnErrorHandled;

		public static int Send()
        {
			HttpRequestManager httpRequestManager = Services.Get<HttpRequestManager>();
			// Send takes no arguments and the post carries no body, so the endpoint alone defines
			// the request.
			return httpRequestManager.SendPost(HttpRequestManager.ServerBackend.Game, "matches/events/tickets", s_onComplete);
		}

		private static void OnGetEventsDataCompleted(int id, string data, object userData)
		{
			ri.Data.TournamentResponseData.EventsResponseTicket_Server jsonReponse;
			if (HttpRequestError.HandleError(id, data, out jsonReponse, s_errorCallback))
			{
				return;
			}

			// Listeners get only data, not the whole response root.
			Services.Get<EventManager>().SendEvent(EGameEvents.OnEventTicketResponsed, jsonReponse.data);
		}

		private static void OnErrorHandled(object userData)
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.OnEventTicketResponsed, null);
		}

    }
}
