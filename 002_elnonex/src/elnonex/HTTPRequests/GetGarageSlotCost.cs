/*
 * Reads the garage slot price table from app data and delivers it to an optional callback as a
 * dictionary keyed by slot count. The callback itself is passed as the request's userData. The
 * table arrives as a JSON string inside the response and is parsed a second time with
 * Json.FromJson. On any failure ERROR_RESPONSE is raised with false, and the callback is not
 * called.
 */
using System;
using System.Collections.Generic;
using ELNONEX.Utils;
using Tools;

namespace ELNONEX.HTTPRequests
{
    [Serializable]
    public class GarageSlotCostDataRoot
    {
        public int                  code;
        public GarageSlotCostData   data;
    }

    [Serializable]
    public class GarageSlotCostData
    {
        public string   garage_slot_prices_new;
    }

    [Serializable]
    public class GarageSlotCost
    {
        public int      count;
        public int      price;
        public string   currency;
    }

    [Serializable]
    public class GarageSlotCostRoot
    {
        public GarageSlotCost[] prices;
    }

    public class GetGarageSlotCost
    {
        public delegate void GetGarageSlotCostCb(Dictionary<int, GarageSlotCost> p_data);

        public static int Send(GetGarageSlotCostCb callback = null)
        {
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, "appdata/data?names=garage_slot_prices_new", Callback, callback);
        }

        private static void Callback(int id, string data, object userData)
        {
            GarageSlotCostDataRoot response;
            if (HttpRequestError.HandleError(id, data, out response, OnErrorHandled, userData))
            {
                return;
            }

            if (response.data == null)
            {
                // null is passed because OnErrorHandled does not read userData.
                OnErrorHandled(null);
                return;
            }

            GarageSlotCostRoot slotsList = Json.FromJson<GarageSlotCostRoot>(response.data.garage_slot_prices_new);
            if (slotsList == null)
            {
                OnErrorHandled(null);
                return;
            }
                
            Dictionary<int, GarageSlotCost> slotCosts = new Dictionary<int, GarageSlotCost>();
            for(int i = 0; i < slotsList.prices.Length; ++i)
            {
                GarageSlotCost cost = slotsList.prices[i];
                // Indexer assignment lets a later entry with the same count replace an earlier
                // one. Counts 1, 2, 2 give two keys, with key 2 holding the third entry.
                slotCosts[cost.count] = cost;
            }

            // With no callback, the built dictionary is dropped.
            if (userData != null)
            {
                ((GetGarageSlotCostCb)userData).Invoke(slotCosts);
            }
        }

        private static void OnErrorHandled(object userData)
        {
            RiDebug.LogError("Purchase car slot error");
            // Do not remove, needed as responsecode might be empty
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.ERROR_RESPONSE, false);
        }
    }
}
