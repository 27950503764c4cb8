using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	/// <summary>
	/// Acts on the countdown chest in a lobby slot: "unlock" starts its timer, "instant" unlocks it
	/// at once for hard currency and "open" opens an unlocked chest. The slots live in the profile,
	/// so the profile is read again afterwards and ChestService rebuilds the slots from it; an
	/// opened chest's contents come as a gift, which is listed for the opening animation.
	/// </summary>
	public class ChestRequest
	{
		[System.Serializable]
		public class Response
		{
			public int code;
		}

		public static int Send(int position, string action)
		{
			return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game,
				string.Format("economy/chests/{0}/{1}", position, action), null, Callback, false, action);
		}

		private static void Callback(int id, string data, object userData)
		{
			Response response;
			if (HttpRequestError.HandleError(id, data, out response, OnErrorHandled))
			{
				return;
			}

			if ((string)userData == "open")
			{
				ELNONEX.Chest.ChestGiftList.Send();
			}
			GetProfile.Send();
		}

		private static void OnErrorHandled(object userData)
		{
			// The profile holds the slots as the server has them, so reading it again puts the
			// slots back and hides the loading overlay.
			GetProfile.Send();
		}
	}
}
