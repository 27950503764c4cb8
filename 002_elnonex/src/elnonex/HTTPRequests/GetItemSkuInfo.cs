/*
 * Asks the General backend for inventory details of one or more SKUs and publishes the reply as
 * OnGetItemSkuInfoCompleted. The nested classes give the JSON shape HandleError deserializes into:
 * a code, then items, each with car numbers, translated names and tags. On success, listeners
 * receive the SkuData. On error, the same event carries null, so every listener must handle both.
 * Send returns the request id from HttpRequestManager.
 */
using ELNONEX.Networking;
using ELNONEX.Utils;
using System.Collections.Generic;
using System.Text;

namespace ELNONEX.HTTPRequests
{
    public class GetItemSkuInfo
    {
        private class ResultData
        {
            public int code;
            public SkuData data;
        }

        public class SkuData
        {
            public List<SkuItemData> items;
        }

        public class SkuItemData
        {
            public int id;
            public string sku;
            public string timestamp;
            public string language;
            public CarData data;
            public TranslationData translated;
            public List<TagData> tags;
        }

        public class CarData
        {
            public int car_id;
            public int cost;
            public float display_name_pos_x;
            public float display_name_pos_x_left;
            public int selling_price;
            public float sub_name_pos_x;
            public int tier;
        }

        public class TranslationData
        {
            public string display_name;
            public string sub_name;
        }
        public class TagData
        {
            public string category;
            public string tag;
        }

        public GetItemSkuInfo()
        {

        }

        public static int Send(int sku)
        {
            // Wraps the single id so both overloads build the query the same way.
            return Send(new List<int>() { sku });
        }

        public static int Send(List<int> skus)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("inventory/items?skus=");

            // A comma goes before every id but the first. Example: [12, 34, 56] gives
            // "inventory/items?skus=12,34,56". An empty list sends "inventory/items?skus=" with
            // nothing after it.
            for (int i = 0; i < skus.Count; ++i)
            {
                if (i > 0)
                    sb.Append(",");

                sb.Append(skus[i]);
            }

            return Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, sb.ToString(), Callback);
        }

        private static void Callback(int id, string data, object userData)
        {
            ResultData result;
            // HandleError returns true when it has handled a failure, with OnErrorHandled passed
            // as its error handler. The callback then stops before reading result.
            if (HttpRequestError.HandleError<ResultData>(id, data, out result, OnErrorHandled))
                return;

            Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.OnGetItemSkuInfoCompleted, result.data);
        }

        private static void OnErrorHandled(object userData)
        {
            Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.OnGetItemSkuInfoCompleted, null);
        }
    }
}
