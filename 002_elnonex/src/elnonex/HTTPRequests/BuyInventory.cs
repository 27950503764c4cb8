using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	/// <summary>
	/// Buys one unit of an inventory item (a car or a shop offer) with the given currency
	/// (soft_currency, hard_currency or parts_currency). Listeners of Network_BoughtInventory get
	/// the new balance, the cost and the unit id of the bought item, or null on failure, and
	/// read the profile and inventory again themselves.
	/// </summary>
	public class BuyInventory
	{
		public static int Send(string sku, string currency)
		{
			return Services.Get<HttpRequestManager>().SendPost(
				HttpRequestManager.ServerBackend.Game, string.Format("economy/inventory/{0}?currency={1}", sku, currency), null, Callback, false);
		}

		private static void Callback(int id, string data, object userData)
		{
			BuyInventoryDataRoot serverData;
			if (HttpRequestError.HandleError(id, data, out serverData, OnErrorHandled))
			{
				return;
			}
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_BoughtInventory, serverData.data);
		}

		private static void OnErrorHandled(object userData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_BoughtInventory, null);
		}
	}
}
