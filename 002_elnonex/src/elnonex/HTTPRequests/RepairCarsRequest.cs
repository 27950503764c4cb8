/*
 * Starts or instantly finishes a car repair with a POST and returns the parsed reply to an
 * optional caller delegate. The delegate travels as the request's user data and is cast back in
 * Callback. The reply carries a status string and a remaining time.
 */
using System;

using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class RepairCarsRequest
    {
        public delegate void RepairCarsCb(RepairCarsResponse p_data);

        [Serializable]
        public class RepairCarsResponse
        {
            public int code;
            public RepairCarsData data;
        }

        [Serializable]
        public class RepairCarsData
        {
            public string status;
            public int time_remaining;
        }

        private static WebRequest.OnComplete s_onComplete = Callback;

        private static HttpRequestError.ErrorCallback s_errorCallback = OnErrorHandled;

        public static int Send(int p_itemId, int instant = 0, RepairCarsCb cb = null)
        {
            string finalInstance = p_itemId.ToString();
            // instant is added as a query only when it is positive. Item 7 with instant 1 posts to
            // economy/cars/repair/7?instant=1, while instant 0 posts to economy/cars/repair/7.
            if (instant > 0)
            {
                finalInstance += string.Format("?instant={0}", instant);
            }

            HttpRequestManager httpRequestManager = Services.Get<HttpRequestManager>();
            return httpRequestManager.SendPost(HttpRequestManager.ServerBackend.Game,
            string.Format("economy/cars/repair/{0}", finalInstance), null, s_onComplete, false, cb);
        }

        private static void Callback(int id, string data, object userData)
        {
            RepairCarsResponse responseData;

            // On an error nothing reaches the caller. OnErrorHandled is empty and the delegate is
            // not invoked.
            if (HttpRequestError.HandleError(id, data, out responseData, s_errorCallback, userData))
            {
                //this request failed
            }
            else
            {
                // userData is the delegate given to Send. Null means the caller supplied none.
                if (userData != null)
                {
                    (userData as RepairCarsCb)(responseData);
                }
            }
        }

        private static void OnErrorHandled(object userData)
        {

        }
    }
}
