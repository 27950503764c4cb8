using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	/// <summary>
	/// Cancels the private match (challenge room) with the given match key while its players wait
	/// for it to start. Once the server has closed it, the local player no longer holds the key.
	/// </summary>
	public class CancelPrivateMatch
	{
		public static void Send(string matchKey)
		{
			Services.Get<HttpRequestManager>().SendDeleteRequest(string.Format("/challenges/my/{0}", matchKey), Callback, false);
		}

		private static void Callback(string data)
		{
			CreateChallenge.Response response;
			if (HttpRequestError.HandleError(0, data, out response, null))
			{
				return;
			}

			LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(true);
			if (localPlayer != null)
			{
				localPlayer.SetMatchKey(string.Empty);
			}
		}
	}
}
