/*
 * Fetches one page of vehicle parts tagged with part type Explosion, starting at a caller-given
 * offset, and reports the result through the event manager. At least one item gives COMPLETE with
 * the GarageData, and an empty or missing list gives FAIL with null. A request error raises the
 * same GOT_ALL_INVENTORY_INVENTORY_ERROR event that GetAllInventory uses.
 */
using System;
using ELNONEX.Event;
using ELNONEX.Chest;
using ELNONEX.Utils;
using Tools;

namespace ELNONEX.HTTPRequests
{
    public class GetAllExplosionInventory
    {
        [Serializable]
        public class ResponseData
        {
            public int      code;
            public GarageData data;
        }

        /// <summary>
        /// Page size is GarageService.MAX_REQUEST_ITEMS, and callers page by raising offset. The
        /// returned int is the request id from SendGet.
        /// </summary>
        public static int Send(int offset = 0)
        {
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, string.Format("inventory/all?offset={0}&max={1}&tags=Category:VehiclePart/PartType:Explosion&includeOwnerData=1", offset, GarageService.MAX_REQUEST_ITEMS), Callback, null, useCache: true);
        }

        private static void Callback(int id, string data, object userData)
        {
            ResponseData response;
            if (HttpRequestError.HandleError(id, data, out response, OnErrorHandled))
            {
                return;
            }

            // Each link is checked, so a null data, null items or zero-length array all take the
            // FAIL branch instead of throwing.
            if (response.data != null && response.data.items != null && response.data.items.Length > 0)
            {
                ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.GOT_ALL_EXPLOSION_INVENTORY_INVENTORY_COMPLETE, response.data);
            }
            else
            {
                ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.GOT_ALL_EXPLOSION_INVENTORY_INVENTORY_FAIL, null);
            }
        }

        private static void OnErrorHandled(object userData)
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.GOT_ALL_INVENTORY_INVENTORY_ERROR, null);
        }
    }
}
