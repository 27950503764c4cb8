using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	/// <summary>
	/// Closes a challenge room the player created (by its match key), e.g. one left open by an
	/// earlier session. Network_CancelChallengeDone is raised on both outcomes, so a start-up task
	/// waiting for it always goes on.
	/// </summary>
	public class CancelChallenge
	{
		public static void Send(string matchKey)
		{
			Services.Get<HttpRequestManager>().SendDeleteRequest(string.Format("/challenges/my/{0}", matchKey), Callback, false);
		}

		private static void Callback(string data)
		{
			CreateChallenge.Response response;
			// The delete callback carries no request id, so 0 is used.
			bool failed = HttpRequestError.HandleError(0, data, out response, null);
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_CancelChallengeDone, !failed);
		}
	}
}
