/*
 * Fetches the full vehicle inventory with owner data, post-processes it, broadcasts it through
 * GOT_INVENTORY_COMPLETE, then runs an optional Action passed through as userData. A failure
 * raises GOT_ALL_INVENTORY_INVENTORY_ERROR and then ERROR_RESPONSE with false, and the Action is
 * not run.
 */
using System;
using Tools;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class GetInventory
    {
        [Serializable]
        public class ResponseData
        {
            public int          code;
            public GarageData   data;
        }

        public static int Send(Action cb = null)
        {
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, "inventory/all?tags=Category:Vehicle&includeOwnerData=1", Callback, cb, useCache: true);
        }

        private static void Callback(int id, string data, object userData)
        {
            ResponseData response;
            if (HttpRequestError.HandleError(id, data, out response, OnErrorHandled))
            {
                return;
            }

            response.data.PostProcess();
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.GOT_INVENTORY_COMPLETE, response.data);
            // The Action runs after the event, so listeners have already seen the data when it
            // fires.
            if (userData != null)
            {
                ((Action)userData).Invoke();
            }
        }

        private static void OnErrorHandled(object userData)
        {
            //NOTE for start up request
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.GOT_ALL_INVENTORY_INVENTORY_ERROR, null);
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.ERROR_RESPONSE, false);
        }
    }
}
