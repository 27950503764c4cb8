/*
 * Requests the gift list from the general backend, optionally filtered by one category, and raises
 * GiftAdReady with the parsed data, or with null after a handled server error.
 */
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class GiftList
    {
        static private void Callback(int id, string data, object userData)
        {
            ClaimGift.GiftResult resultData;
            if (HttpRequestError.HandleError(id, data, out resultData, OnErrorHandled))
            {
                return;
            }

            Services.Get<EventManager>().SendEvent((int)EGameEvents.GiftAdReady, resultData.data);
        }

        static private void OnErrorHandled(object userData)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.GiftAdReady, null);
        }

        static public int Send(string category = "")
        {
            // Only the empty string drops the filter; a null category takes the other branch, and
            // string.Format turns it into an empty value, giving categories= with nothing after
            // it.
            if (category == string.Empty)
            {
                return Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, "gifts/list", Callback);
            }
            else
            {
                return Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, string.Format("gifts/list?categories={0}",category), Callback);
            }
        }
    }
}
