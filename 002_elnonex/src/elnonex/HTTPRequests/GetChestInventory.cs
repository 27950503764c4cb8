/*
 * Fetches every inventory item tagged as a chest, with caching, and broadcasts only the items
 * array through GOT_CHEST_INVENTORY. A failed request raises GOT_ALL_INVENTORY_INVENTORY_ERROR
 * with null, the event the vehicle inventory requests also use.
 */
using System;
using ELNONEX.Event;
using ELNONEX.Utils;
using Tools;

namespace ELNONEX.HTTPRequests
{
    public class GetChestInventory
    {
        [Serializable]
        public class ResponseData
        {
            public int code;
            public ELNONEX.Chest.ChestInventoryDataRoot data;
        }

        public static int Send()
        {
            // No offset or max parameters are sent, unlike the paged inventory requests.
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, "inventory/all?tags=Category:Chest", Callback, null, useCache: true);
        }

        private static void Callback(int id, string data, object userData)
        {
            ResponseData response;
            if (HttpRequestError.HandleError(id, data, out response, OnErrorHandled))
            {
                return;
            }

            ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.GOT_CHEST_INVENTORY, response.data.items);
        }

        private static void OnErrorHandled(object userData)
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.GOT_ALL_INVENTORY_INVENTORY_ERROR, null);
        }
    }
}
