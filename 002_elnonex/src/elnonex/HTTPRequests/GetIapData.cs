
/*
 * Fetches the Google in-app purchase catalog and broadcasts the outcome through the event manager.
 */
namespace ELNONEX.HTTPRequests
{
    public class GetIapData
    {
        public static int Send()
        {   
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, "iap/catalog/google", Callback, null);
        }

        private static void Callback(int id, string data, object userData)
        {
            IapDataRoot response;
            if (HttpRequestError.HandleError(id, data, out response, OnErrorHandled))
            {
                return;
            }

            // The reply is deserialized to IapDataRoot only so that HandleError can detect errors;
            // listeners get the raw JSON string.
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.IAP_DATA_GET_COMPLETED, data);
        }

        private static void OnErrorHandled(object userData)
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.IAP_DATA_GET_COMPLETED_FAIL, null);
        }
    }
}
