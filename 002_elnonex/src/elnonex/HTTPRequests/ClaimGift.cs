using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	/// <summary>
	/// Claims one or more pending gifts (gifts/list) by id. The claimed gifts come back with the
	/// changes the server applied, and the inventory is fetched again so the new items show.
	/// </summary>
	public class ClaimGift
	{
		[System.Serializable]
		public class RequestParams
		{
			public int[] ids;
		}

		[System.Serializable]
		public class GiftChangeData
		{
			public string kind;
			public string target;
			public string data;
		}

		[System.Serializable]
		public class GiftDataContent
		{
			public string gacha_level;
			public string user;
			/// <summary>
			/// Rank the player finished an event on (event_end_rewards gifts).
			/// </summary>
			public int placement;
		}

		[System.Serializable]
		public class GiftData
		{
			public int id;
			public string category;
			public bool claimed;
			public GiftDataContent data;
			public GiftChangeData[] changes;
		}

		[System.Serializable]
		public class GiftResult
		{
			public int code;
			public GiftData[] data;
		}

		[System.Serializable]
		public class ClaimedGifts
		{
			public GiftData[] gifts;
		}

		/// <summary>
		/// Reply to a claim: the gifts claimed, with the changes made.
		/// </summary>
		[System.Serializable]
		public class ClaimResult
		{
			public int code;
			public ClaimedGifts data;
		}

		[System.Serializable]
		public class GiftReferralData
		{
			public int id;
			public string category;
			public bool claimed;
			public GiftDataContent data;
			public GiftChangeData[] changes;
		}

		[System.Serializable]
		public class GiftReferralResult
		{
			public int code;
			public GiftReferralData[] data;
		}

		public static int Send(int giftId)
		{
			return Send(new List<int> { giftId });
		}

		public static int Send(List<int> giftIds)
		{
			RequestParams sendData = new RequestParams();
			sendData.ids = giftIds.ToArray();
			return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.General, "gifts/claim", sendData, Callback, false);
		}

		private static void Callback(int id, string data, object userData)
		{
			ClaimResult resultData;
			if (HttpRequestError.HandleError(id, data, out resultData, OnErrorHandled))
			{
				return;
			}

			GiftData[] gifts = (resultData.data != null && resultData.data.gifts != null) ? resultData.data.gifts : new GiftData[0];
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_GotClaimGift, gifts);
			// The claimed items are in the inventory now; listeners of Network_GotClaimGift wait
			// for this refresh before reading it.
			GetInventory.Send();
		}

		private static void OnErrorHandled(object userData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_GotClaimGift, new GiftData[0]);
		}
	}
}
