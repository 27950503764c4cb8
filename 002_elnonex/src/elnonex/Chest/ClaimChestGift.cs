using System.Collections.Generic;
using ELNONEX.Card;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;

namespace ELNONEX.Chest
{
	/// <summary>
	/// Claims the gift an opened chest (or crate) left and hands what it held to the chest
	/// opening, one item per change, grouped by kind of content.
	/// </summary>
	public class ClaimChestGift
	{
		[System.Serializable]
		public class ChestGiftItemData
		{
			public string kind;
			public string target;
			public string data;
			public string result;
		}

		/// <summary>
		/// Orders the items by kind of content (currencies, cards, parts, then cars).
		/// </summary>
		public class ChestGiftItemDataComparer : IComparer<ChestGiftItemData>
		{
			public int Compare(ChestGiftItemData a, ChestGiftItemData b)
			{
				return ((int)CardUtility.GetCardContentType(a.target)).CompareTo((int)CardUtility.GetCardContentType(b.target));
			}
		}

		[System.Serializable]
		public class ChestGift
		{
			public int id;
			public string category;
			public ChestGiftItemData[] changes;
		}

		[System.Serializable]
		public class ChestGifts
		{
			public ChestGift[] gifts;
		}

		[System.Serializable]
		public class Response
		{
			public int code;
			public ChestGifts data;
		}

		public static int Send(int giftId)
		{
			ClaimGift.RequestParams sendData = new ClaimGift.RequestParams();
			sendData.ids = new int[] { giftId };
			return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.General, "gifts/claim", sendData, OnClaimed, false);
		}

		private static void OnClaimed(int id, string data, object userData)
		{
			Callback(id, data);
		}

		/// <summary>
		/// Reads a claim reply; the items of its gifts go to the chest opening, and the player's
		/// profile and cars are read again.
		/// </summary>
		public static void Callback(int id, string data)
		{
			Response response;
			if (HttpRequestError.HandleError(id, data, out response, OnErrorHandled))
			{
				return;
			}

			var items = new List<ChestGiftItemData>();
			if (response.data != null && response.data.gifts != null)
			{
				for (int i = 0; i < response.data.gifts.Length; i++)
				{
					if (response.data.gifts[i].changes != null)
					{
						items.AddRange(response.data.gifts[i].changes);
					}
				}
			}
			items.Sort(new ChestGiftItemDataComparer());

			GetProfile.Send();
			GetInventory.Send();
			Services.Get<EventManager>().SendEvent((int)EGameEvents.EventUnboxChestOpenBegin, items);
		}

		private static void OnErrorHandled(object userData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Loading, false);
		}
	}
}
