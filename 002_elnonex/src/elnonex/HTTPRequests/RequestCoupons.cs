/*
 * Redeems a coupon by posting its category and code to coupons/me, then applies soft-currency
 * changes from the reply to the local player. Send raises the loading cover, and the reply lowers
 * it before any checks. The caller's Action<bool> is kept in an instance field. It is called with
 * true after a reply that passes the error check, or with false from OnErrorHandled. A second Send
 * on the same instance replaces it.
 */
using System;
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class RequestCoupons
    {
        private Action<bool> m_onResponseCallBack;

        [Serializable]
        public class RequestParams
        {
            public string category;

            public string code;
        }

        [Serializable]
        public class RequestCouponsResponse
        {
            public int code;
            public RequestCoupons_ResponseData data;
        }

        [Serializable]
        public class RequestCoupons_ResponseData
        {
            /// <summary>
            /// Each entry is one change. Only entries whose target is soft_currency are applied,
            /// with data read as a coin amount.
            /// </summary>
            public RequestCoupons_ChangesData[] changes;
        }

        [Serializable]
        public class RequestCoupons_ChangesData
        {
            public string kind;
            public string target;
            public string data;
            public string result;
        }

        public int Send(string category, string code, Action<bool>onResponseCallBack)
        {
            m_onResponseCallBack = onResponseCallBack;
            RequestParams jsonData = new RequestParams();
            jsonData.category = category;
            jsonData.code = code;
            Services.Get<EventManager>().SendEvent(EGameEvents.ShowLoadingCover, true);
            return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.General, 
                                                               "coupons/me", 
                                                               jsonData, 
                                                               OnGetCompleted);
        }

        private void OnGetCompleted(int id, string data, object userData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.ShowLoadingCover, false);
            RequestCouponsResponse response;
            if( HttpRequestError.HandleError(id, data, out response, OnErrorHandled))
            {
                return;
            }
            // The raw text is parsed again with JsonFx into the same type, and this result
            // replaces the one HandleError produced.
            response = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<RequestCouponsResponse>(data);
            if (response != null//The response is valid and can be parsed as json.
                && response.data != null
                && response.data.changes != null)
            {
                //Loop by all items of changes.
                for (int i = 0; i < response.data.changes.Length; ++i)
                {
                    // Has is checked before Get, so a reply that arrives with no player manager or
                    // local player is skipped instead of throwing.
                    if (response.data.changes[i].target == "soft_currency"
                        && Services.Has<PlayerManager>()
                        && Services.Get<PlayerManager>().GetLocalPlayer() != null)
                    {
                        int data_result = 0;
                        // A value that is not an integer leaves data_result at 0. For example, 500
                        // adds 500 coins but abc adds 0.
                        int.TryParse(response.data.changes[i].data, out data_result);
                        Services.Get<PlayerManager>().GetLocalPlayer().AddCoin(data_result, string.Empty, string.Empty, true);
                    }
                }
            }

            if (m_onResponseCallBack != null)
            {
                // true is reported even when the changes list is missing or no entry matched.
                m_onResponseCallBack(true);
            }
        }

        private void OnErrorHandled(object userData)
        {
            if (m_onResponseCallBack != null)
            {
                m_onResponseCallBack(false);
            }
        }
    }
}
