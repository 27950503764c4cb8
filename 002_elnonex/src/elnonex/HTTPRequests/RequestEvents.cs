/*
 * Loads the event calendar with a GET and publishes it as OnEventListResponsed. A successful reply
 * sends the data part of the parsed response. A handled error sends null.
 */
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	/// <summary>
	/// Sends get request on eventlist.
	/// </summary>
	public class RequestEvents
    {
        private static WebRequest.OnComplete s_onComplete = OnGetEventsDataCompleted;

        private static HttpRequestError.ErrorCallback s_errorCallback = OnErrorHandled;

		/// <summary>
		/// The defaults give appdata/events/calendar?range=now_future&amp;max=20.
		/// </summary>
		public static int Send(string range = "now_future", int max = 20)
        {
            HttpRequestManager httpRequestManager = Services.Get<HttpRequestManager>();
            return httpRequestManager.SendGet(HttpRequestManager.ServerBackend.General,
                                              string.Format("appdata/events/calendar?range={0}&max={1}", range, max), s_onComplete);
		}

        private static void OnGetEventsDataCompleted(int id, string data, object userData)
        {
            ri.Data.TournamentResponseData.EventsResponse_Server jsonReponse;
            if (HttpRequestError.HandleError(id, data, out jsonReponse, s_errorCallback))
            {
                return;
            }

            // The reply is parsed a second time with JsonFx, replacing the object from
            // HandleError. The published data comes from this second parse.
            jsonReponse = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<ri.Data.TournamentResponseData.EventsResponse_Server>(data);

            Services.Get<EventManager>().SendEvent(EGameEvents.OnEventListResponsed, jsonReponse.data);
        }

        private static void OnErrorHandled(object userData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.OnEventListResponsed, null);
        }
    }
}
