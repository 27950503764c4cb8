/*
 * Looks up inventory items by SKU on the general backend and reports back through caller-supplied
 * actions rather than events. Send packs the type and both actions into a private UserData that
 * travels with the request as userData. Callback passes GarageData to OnComplete only when it
 * holds at least one item. Otherwise, and on any handled error, OnErrorHandled calls OnFailed with
 * the type.
 */
using System;
using System.Collections.Generic;

using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class UpdateInventoryItem
    {
        /// <summary>
        /// Carries the caller's type and actions through the request so the static callbacks know
        /// whom to answer.
        /// </summary>
        private class UserData
        {
            public int DataType;
            public Action<int,GarageData> OnComplete = null;
            public Action<int> OnFailed = null;
        }
        [System.Serializable]
        public class UpdateInventoryData
        {
            public int code;
            public GarageData data;
        }

        static WebRequest.OnComplete mOnSend = Callback;
        static HttpRequestError.ErrorCallback mOnSendFailed = OnErrorHandled;

        public static int Send(string sku,int type,Action<int,GarageData> onComplete = null, Action<int> onFailed = null)
        {
            return Send(new List<string> { sku },type,onComplete, onFailed);
        }

        /// <summary>
        /// Joins the SKUs with commas and requests their items with owner data included.
        /// </summary>
        public static int Send(List<string> skus,int type, Action<int,GarageData> onComplete = null, Action<int> onFailed = null)
        {
            UserData data = new UserData { DataType = type, OnComplete = onComplete,OnFailed = onFailed };
            string param = string.Empty;
            for (int i = 0; i < skus.Count; ++i)
            {
                param += skus[i];
                param += ",";
            }
            // Removes the trailing comma: {"a","b"} builds "a,b," and then "a,b". skus must hold
            // at least one entry, since an empty list leaves an empty string and Remove(-1, 1)
            // throws ArgumentOutOfRangeException.
            param = param.Remove(param.Length - 1, 1);
            return Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, string.Format("inventory/items?skus={0}&includeOwnerData=1", param), mOnSend, data);
        }

        static void Callback(int id, string data, object userData)
        {
            UpdateInventoryData result = null;
            // userData is passed on to HandleError with the error callback, so OnErrorHandled
            // receives the same UserData on failure.
            if(HttpRequestError.HandleError(id,data,out result,mOnSendFailed,userData))
            {
                return;
            }
            // A reply with null data, null items or zero items counts as a failure and goes to
            // OnFailed instead of OnComplete.
            if(result.data != null &&
                result.data.items != null &&
                result.data.items.Length > 0)
            {
                UserData datas = userData as UserData;
                if(datas != null && datas.OnComplete != null)
                {
                    datas.OnComplete.Invoke(datas.DataType, result.data);
                }
            }
            else
            {
                OnErrorHandled(userData);
            }
        }
        /// <summary>
        /// Both actions are optional, so a null UserData or a null OnFailed simply makes this a
        /// no-op.
        /// </summary>
        static void OnErrorHandled(object userData)
        {
            UserData data = userData as UserData;
            if(data != null && data.OnFailed != null)
            {
                data.OnFailed.Invoke(data.DataType);
            }
        }
    }
}
