/*
 * Sells one car by item id for a chosen currency. Send posts the currency to the Game backend's
 * economy/cars/sell path for that id and passes the caller's SellCarsCb as user data. On success,
 * Callback hands the parsed reply to that SellCarsCb.
 */
using ELNONEX.Utils;
using ELNONEX.Event;

namespace ELNONEX.HTTPRequests
{
    public class SellCarsRequest
    {
        [System.Serializable]
        public class RequestParams
        {
            public string currency;
        }

        [System.Serializable]
        public class SellCarsDataRoot
        {
            public int code;
        }

        public delegate void SellCarsCb(SellCarsDataRoot p_data);

        public static int Send(int p_itemId, string currencyType, SellCarsCb cb = null)
        {
            RequestParams jsonParams = new RequestParams();
            jsonParams.currency = currencyType;
            // The item id is placed at the end of the path; for example, id 42 gives
            // economy/cars/sell/42.
            return Services.Get<HttpRequestManager>().SendPost(
                HttpRequestManager.ServerBackend.Game,
                string.Format("economy/cars/sell/{0}", p_itemId),
                jsonParams, Callback, false, cb);
        }

        private static void Callback(int id, string data, object userData)
        {
            SellCarsDataRoot backData;
            // userData is handed to HandleError as well. On this error path BUY_ITEM_STATUS is
            // raised with false, OnErrorHandled raises OFFER_COMPLETE with null, and the
            // SellCarsCb is not called.
            if (HttpRequestError.HandleError(id, data, out backData, OnErrorHandled, userData))
            {
                Services.Get<EventManager>().SendEvent((int)EGameEvents.BUY_ITEM_STATUS, false);
                return;
            }

            if (userData != null)
            {
                ((SellCarsCb)userData).Invoke(backData);
            }
        }

        private static void OnErrorHandled(object userData)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.OFFER_COMPLETE, null);
        }
    }
}
