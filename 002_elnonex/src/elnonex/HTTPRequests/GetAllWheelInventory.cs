/*
 * Fetches one page of wheel parts from the general backend's inventory and reports the result as a
 * game event. Send builds the GET from the caller's offset and a page size of
 * GarageService.MAX_REQUEST_ITEMS, and marks it for resend after a timeout. Callback raises
 * AllWheelsLoaded when the page holds at least one item and AllWheelsLoadedFailed otherwise, while
 * a handled server error sends the game back to the loading scene.
 */
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class GetAllWheelInventory
    {
        [System.Serializable]
        public class ResponseData
        {
            public int code;
            public GarageData data;
        }

        static private void Callback(int id, string data, object userData)
        {
            ResponseData resultData;
            if (HttpRequestError.HandleError(id, data, out resultData, OnErrorHandled))
            {
                return;
            }
            
            // A reply with no data, no items array or an empty array raises the failure event
            // rather than AllWheelsLoaded.
            if (resultData.data != null && resultData.data.items != null && resultData.data.items.Length > 0)
            {
                Services.Get<EventManager>().SendEvent((int)EGameEvents.AllWheelsLoaded, resultData.data);
            }
            else
            {
                Services.Get<EventManager>().SendEvent((int)EGameEvents.AllWheelsLoadedFailed, null);
            }
        }

        static private void OnErrorHandled(object userData)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.BackToLoadingScene, null);
        }

        static public int Send(int offset = 0)
        {
            return Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, string.Format("inventory/all?offset={0}&max={1}&tags=Category:VehiclePart/PartType:Wheel&includeOwnerData=1", offset, GarageService.MAX_REQUEST_ITEMS), Callback, null, true);
        }
    }
}
