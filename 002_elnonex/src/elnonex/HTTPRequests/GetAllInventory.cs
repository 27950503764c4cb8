/*
 * Requests one cached page of vehicle inventory with owner data included, and broadcasts the
 * outcome. Items present give GOT_ALL_INVENTORY_INVENTORY_COMPLETE carrying the GarageData. A null
 * or empty list gives the FAIL event with null, and a failed request reported by HandleError gives
 * the ERROR event with null.
 */
using System;
using Tools;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class GetAllInventory
    {
        [Serializable]
        public class ResponseData
        {
            public int          code;
            public GarageData   data;
        }

        /// <summary>
        /// offset is the index of the first item, and max comes from
        /// GarageService.MAX_REQUEST_ITEMS, so each call asks for at most that many items.
        /// </summary>
        public static int Send(int offset = 0)
        {
            return Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, $"inventory/all?offset={offset}&max={GarageService.MAX_REQUEST_ITEMS}&tags=Category:Vehicle&includeOwnerData=1", Callback, null, useCache: true);
        }

        private static void Callback(int id, string data, object userData)
        {
            ResponseData response;
            if (HttpRequestError.HandleError(id, data, out response, OnErrorHandled))
            {
                return;
            }

            // PostProcess is not called here, unlike GetInventory, so listeners receive the data
            // as deserialized.
            if (response.data != null && response.data.items != null && response.data.items.Length > 0)
            {
                Services.Get<EventManager>().SendEvent((int)EGameEvents.GOT_ALL_INVENTORY_INVENTORY_COMPLETE, response.data);
            }
            else
            {
                Services.Get<EventManager>().SendEvent((int)EGameEvents.GOT_ALL_INVENTORY_INVENTORY_FAIL, null);
            }
        }

        private static void OnErrorHandled(object userData)
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.GOT_ALL_INVENTORY_INVENTORY_ERROR, null);
        }
    }
}
