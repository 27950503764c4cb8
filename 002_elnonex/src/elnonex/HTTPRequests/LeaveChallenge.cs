/*
 * Leaves a joined challenge by sending a DELETE for its key, with the loading cover raised until a
 * reply arrives.
 */
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	/// <summary>
	/// Sends DELETE request to leave a joined challenge.
	/// </summary>
	public class LeaveChallenge
	{
		private static HttpRequestManager.OnHttpRequestComplete mOnComplete = Callback;

		public static void Send(string key)
		{
			var eventManager = Services.Get<EventManager>();
            eventManager.SendEvent(EGameEvents.ShowLoadingCover, true);

            var httpRequestManager = Services.Get<HttpRequestManager>();
            httpRequestManager.SendDeleteRequest(string.Format("/challenges/joined/{0}", key), mOnComplete, false);
		}

		private static void Callback(string data)
		{
            var eventManager = Services.Get<EventManager>();
            // The cover is lowered on any reply. The data is never inspected, so success and
            // failure look the same from outside.
            eventManager.SendEvent(EGameEvents.ShowLoadingCover, false);
		}
	}
}
