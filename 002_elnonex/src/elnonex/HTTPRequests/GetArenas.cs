/*
 * Requests the arena list from the General backend and returns the request id that SendGet gives
 * back. On success the parsed StadiumDataRoot is post-processed and sent with StadiumDataUpdated;
 * on error that event carries null, so listeners must check for null.
 */
using ELNONEX.Utils;
namespace ELNONEX.HTTPRequests
{
	public class GetArenas
	{
		public static int Send ()
		{
            return Services.Get<HttpRequestManager> ().SendGet (HttpRequestManager.ServerBackend.General, "matches/arenas", OnGetStadiumDataComplete, null, false);
		}
		static WebRequest.OnComplete listener;
		static HttpRequestError.ErrorCallback error;
		
		private static void OnGetStadiumDataComplete (int id, string data, object userData)
		{
            StadiumDataRoot tResult;
			if (HttpRequestError.HandleError (id, data, out tResult, OnErrorHandled))
				return;
            tResult.PostProcess();
            Services.Get<Event.EventManager>().SendEvent(EGameEvents.StadiumDataUpdated, tResult);
		}
		static void OnErrorHandled (object userData)
		{
			Services.Get<Event.EventManager>().SendEvent(EGameEvents.StadiumDataUpdated, null);
		}
	}
}
