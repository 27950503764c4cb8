/*
 * Fetches one page of inventory items tagged as Topper vehicle parts and turns the response into a
 * game event. Send pages through offset, with GarageService.MAX_REQUEST_ITEMS as the page size.
 * Callback first hands errors to HttpRequestError.HandleError. A non-empty item array is then
 * published with GetAllTopperInventoryCompleted. A null or empty result raises
 * GetAllTopperInventoryNone with no payload.
 */
using System;
using EventManager = ELNONEX.Event.EventManager;

namespace ELNONEX.HTTPRequests
{
    public class GetAllTopperInventory
    {
        [Serializable]
        public class ResponseData
        {
            public int code;
            public GarageData data;
        }

        public static int Send(int offset = 0)
        {            
            // offset selects where the page starts, so callers step it forward by the page size to
            // read further pages. The return value is the id SendGet assigns.
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, string.Format("inventory/all?offset={0}&max={1}&tags=Category:VehiclePart/PartType:Topper&includeOwnerData=1", offset, GarageService.MAX_REQUEST_ITEMS), Callback, null, true);            
        }

        private static void Callback(int id, string data, object userData)
        {
            ResponseData responseData;
            // A true result from HandleError means the error path was taken, with OnErrorHandled
            // as its callback, so no topper event follows.
            if (HttpRequestError.HandleError<ResponseData>(id, data, out responseData, OnErrorHandled)) { return; }
            if (responseData.data != null && responseData.data.items != null && responseData.data.items.Length > 0)
            {
                //Send the data only if not null and contains at least 1 valid item
                ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetAllTopperInventoryCompleted, responseData.data);
            }
            else
            {
                ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetAllTopperInventoryNone, null);
            }
        }

        private static void OnErrorHandled(object userData)
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.HttpRequestErrorHandled, null);
        }
    }
}
