/*
 * Buys an extra garage slot with a POST and reports the outcome through delegates the caller
 * supplies, not through game events. Send packs the success delegate, the failure delegate and the
 * currency into a UserData object that goes along as the request's user data. Callback and
 * OnErrorHandled cast it back and call one of the two delegates. A reply whose data is null goes
 * to the failure delegate, just like a request error.
 */
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;
using System;
using UnityEngine;

namespace ELNONEX.HTTPRequests
{
	/// <summary>
	/// Responsible for sending POST request on purchase.
	/// </summary>
	public class PurchaseCarSlots
	{
        public delegate void PurchaseCarSlotsCb(PurchaseCarSlotData p_data);
        public delegate void PurchaseCarSlotsFailCb();

		private class UserData
		{
            public PurchaseCarSlotsCb cb = null;
            public PurchaseCarSlotsFailCb failcb = null;
            /// <summary>
            /// Send does not put this into the request, and the callbacks do not read it.
            /// </summary>
            public string currencyType = string.Empty;
		}

        private static WebRequest.OnComplete s_onComplete = Callback;

        private static HttpRequestError.ErrorCallback s_errorCallback = OnErrorHandled;

        public static int Send(string currency, PurchaseCarSlotsCb cb = null, PurchaseCarSlotsFailCb failcb = null)
        {
            UserData data = new UserData();
            data.cb = cb;
            data.failcb = failcb;
            data.currencyType = currency;

			HttpRequestManager httpRequestManager = Services.Get<HttpRequestManager>();
            // No body is sent, so the endpoint alone names the purchase.
            return httpRequestManager.SendPost(HttpRequestManager.ServerBackend.Game, "economy/garage/buy_slot", s_onComplete, data);
		}

        private static void Callback(int id, string data, object userData)
		{
			PurchaseCarSlotDataRoot jsonReponse;
            if (HttpRequestError.HandleError(id, data, out jsonReponse, s_errorCallback, userData))
			{
				return;
			}

            if (jsonReponse.data == null)
            {
                // userData is forwarded so the failure delegate can still be reached.
                OnErrorHandled(userData);
                return;
            }

            UserData ud = userData as UserData;

            // Both delegates are optional and a null one is skipped. A Send with no delegates has
            // no visible result.
            if (ud.cb != null)
            {
                ud.cb( jsonReponse.data );
            }
		}

		private static void OnErrorHandled(object userData)
		{
            UserData ud = userData as UserData;
            if (ud.failcb != null)
            {
                ud.failcb();
            }
		}
	}

    [Serializable]
    public class PurchaseCarSlotDataRoot
    {
        public int code;
        /// <summary>
        /// Callback treats a null data as a failure.
        /// </summary>
        public PurchaseCarSlotData data;
    }

    [Serializable]
    public class PurchaseCarSlotData
    {
        public int cost;
        public string currency;
        public int slot;
    }
}
