using System;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	/// <summary>
	/// Books a coin mini game's entry fee ("entry") or its winner's coins ("win") on the account; the
	/// server takes the amounts from the mode's MiniGameSettings. The callback is told whether it was done.
	/// </summary>
	public class MiniGameCoins
	{
		public static int Send(string gameMode, string action, Action<bool> onComplete = null)
		{
			return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, string.Format("economy/minigame/{0}/{1}", gameMode, action), null, Callback, false, onComplete);
		}

		private static void Callback(int id, string data, object userData)
		{
			bool done = !HttpRequestError.HandleError(id, data);
			Action<bool> onComplete = (Action<bool>)userData;
			if (onComplete != null)
			{
				onComplete(done);
			}
		}
	}
}
