/*
 * Makes a gacha draw for an SKU on the game backend and passes the SKU as user data so the
 * callback can use it. On success it stores the car id that matches the first gift change's
 * target, starts a new opening-chest record tagged with the SKU, and requests the chest gift list.
 * Failures raise OpenGachaFailed.
 */
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	public class Gacha
	{
		[System.Serializable]
		public class GachaResult
		{
			public int code;
			public GachaData data;
		}
		[System.Serializable]
		public class GachaData
		{
			public int cost;
			public string currency;
			public GiftData gift;
			public string claimed;
			public ClaimGift.GiftChangeData[] discardChanges;
			public string won;
			/// <summary>
			/// The crate tier the draw was made from; set by the client, not sent by the server.
			/// </summary>
			public int tier;
		}
		[System.Serializable]
		public class GiftData
		{
			public int id;
			public string category;
			public ClaimGift.GiftChangeData[] changes;
		}

		private static WebRequest.OnComplete s_OnCompleteCallback = Callback;
		private static HttpRequestError.ErrorCallback s_OnErrorCallback = OnErrorHandled;
		public static int Send (string sku)
		{
			// The post has no body; the SKU goes in the path and also as userData.
			return Services.Get<HttpRequestManager> ().SendPost (HttpRequestManager.ServerBackend.Game, string.Format ("economy/gacha/{0}", sku), null, s_OnCompleteCallback, false, sku);
		}

		private static void Callback (int id, string data, object userData)
		{
			UnityEngine.Debug.LogError(data);
			GachaResult gachaResult;
			if (HttpRequestError.HandleError (id, data, out gachaResult, OnErrorHandled)) {
				return;
			}

			// Only the first change is looked up, so the gift must carry at least one change.
			// GachaCarId stays unchanged when no matching car or car data is found.
			var carInfo = Services.Get<GarageService>().GetCarInfoBySku(gachaResult.data.gift.changes[0].target);
			if (carInfo != null && carInfo.data != null)
			{
				Services.Get<GarageService>().GachaCarId = carInfo.data.car_id;
			}
			// A new CountdownChestData replaces any earlier opening record before the SKU is
			// stored in it.
			Services.Get<ELNONEX.Chest.ChestService> ().OpeningChestData = new ELNONEX.Chest.CountdownChestData ();
			Services.Get<ELNONEX.Chest.ChestService> ().OpeningChestData.sku = (string)userData;
			ELNONEX.Chest.ChestGiftList.Send ();
		}

		private static void OnErrorHandled (object userData)
		{
			Services.Get<EventManager> ().SendEvent ((int)EGameEvents.OpenGachaFailed, null);
		}
	}
}
