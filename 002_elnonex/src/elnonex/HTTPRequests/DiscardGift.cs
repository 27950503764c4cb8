using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	/// <summary>
	/// Turns down a pending gift (a gacha car the player scraps or has no slot for). Listeners get
	/// true when the server dropped the gift and false when the request failed.
	/// </summary>
	public class DiscardGift
	{
		[System.Serializable]
		public class RequestParams
		{
			public int[] ids;
		}

		[System.Serializable]
		public class Response
		{
			public int code;
			public ClaimGift.GiftData[] data;
		}

		public static int Send(int giftId)
		{
			RequestParams sendData = new RequestParams();
			sendData.ids = new int[] { giftId };
			return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.General, "gifts/discard", sendData, Callback, false);
		}

		private static void Callback(int id, string data, object userData)
		{
			Response response;
			if (HttpRequestError.HandleError(id, data, out response, OnErrorHandled))
			{
				return;
			}

			Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_GotDiscardGift, true);
			// A scrapped car pays out its selling price, so the profile and inventory are read
			// again.
			GetProfile.Send();
			GetInventory.Send();
		}

		private static void OnErrorHandled(object userData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_GotDiscardGift, false);
		}
	}
}
