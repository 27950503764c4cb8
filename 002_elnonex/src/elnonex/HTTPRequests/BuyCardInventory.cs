/*
 * Buys card inventory for a sku and reports the outcome through one event. Send shows the loading
 * state and posts with the currency and amount in the query string. Callback hides the loading
 * state and raises BuyCardInventorySuccess with the balance, cost and unit data; a handled error
 * raises the same event with null.
 */
using ELNONEX.Event;

namespace ELNONEX.HTTPRequests
{
    public class BuyCardInventory
    {
        public static int Send(string sku, string currency, int amount)
        {
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_OpenApiLoading, true);
            // Example: sku card1, currency coin and amount 3 post to
            // economy/inventory/card1?currency=coin&amount=3&increment=true.
            return Utils.Services.Get<HttpRequestManager>().SendPost(
                HttpRequestManager.ServerBackend.Game, string.Format("economy/inventory/{0}?currency={1}&amount={2}&increment=true", sku, currency, amount), Callback);
        }

        private static void Callback(int id, string data, object userData)
        {
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_OpenApiLoading, false);
            BuyCardInventoryDataRoot serverData;
            if (HttpRequestError.HandleError(id, data, out serverData, OnErrorHandled))
            {
                return;
            }
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.BuyCardInventorySuccess, serverData.data);
        }
        
        private static void OnErrorHandled(object userData)
        {
            // Listeners of the success event must treat a null payload as a failure.
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.BuyCardInventorySuccess, null);
        }
    }

    [System.Serializable]
    public class BuyCardInventoryDataRoot
    {
        public int code;
        public BuyCardInventoryData data;
    }

    [System.Serializable]
    public class BuyCardInventoryData
    {
        public int balance;
        public int cost;
        public int unit;
    }
}
