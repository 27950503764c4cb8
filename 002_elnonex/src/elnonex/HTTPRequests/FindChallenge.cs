/*
 * Looks up a challenge by key on the game backend and raises ChallengeFindComplete with its data.
 */
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	public class FindChallenge
	{
		private static WebRequest.OnComplete s_OnCompleteCallback = Callback;
		private static HttpRequestError.ErrorCallback s_OnErrorCallback = OnHandledError;
		public static int Send(string key)
		{
			return Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.Game, string.Format("challenges/{0}", key), s_OnCompleteCallback);
		}

		private static void Callback(int id, string data, object userData)
		{
			CreateChallenge.Response result;
			if (HttpRequestError.HandleError(id, data, out result, OnHandledError))
			{
				return;
			}
			// A null invitee list is replaced by an empty array, so listeners can iterate it
			// without a null check.
			if (result.data.invitees == null) 
			{
				result.data.invitees = new CreateChallenge.ResponsePlayerData[0];
			}
			Services.Get<EventManager>().SendEvent((int)EGameEvents.ChallengeFindComplete, result.data);
		}

		/// <summary>
		/// Errors raise no event, so listeners hear nothing when the lookup fails.
		/// </summary>
		private static void OnHandledError (object userData)
		{
		}
	}
}
