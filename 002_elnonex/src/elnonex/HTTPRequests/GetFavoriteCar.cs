/*
 * Loads a user's vehicle inventory with owner data and works out one favourite car id, broadcast
 * as an int through GOT_FAVORITE_CAR. The value -1 means no car was found or the request failed.
 */
using System;
using Tools;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class GetFavoriteCar
    {
        [Serializable]
        public class ResponseData
        {
            public int          code;
            public GarageData   data;
        }

        public static int Send(long userId)
        {
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, string.Format("inventory/users/{0}?tags=Category:Vehicle&includeOwnerData=1", userId), Callback, null);
        }

        private static void Callback(int id, string data, object userData)
        {
            ResponseData response;
            if (HttpRequestError.HandleError(id, data, out response, OnErrorHandled))
            {
                return;
            }

            // These -1 sentinels let any owner entry with a times_used of 0 or more beat the
            // starting count.
            int favoriteCarId           = -1;
            int favoriteCarTimesUsed    = -1;

            response.data.PostProcess();

            SingleCarDataRoot[] items = response.data.items;
            if (items != null)
            {
                for (int i = 0; i < items.Length; ++i)
                {
                    if (items[i].data != null && items[i].owner_data != null && items[i].owner_data.Length > 0)
                    {
                        for (int j = 0; j < response.data.items[i].owner_data.Length; ++j)
                        {
                            SingleCarOwnerDetailData ownerData = response.data.items[i].owner_data[j].data;
                            // The strict greater-than keeps the first car on a tie. For example,
                            // car 4 used 3 times, car 9 used 5 times and car 2 used 5 times gives
                            // car 9 with a count of 5.
                            if (ownerData != null && ownerData.times_used > favoriteCarTimesUsed)
                            {
                                favoriteCarId = items[i].data.car_id;
                                favoriteCarTimesUsed = ownerData.times_used;
                            }
                        }
                    }
                }
            }

            // This fallback applies when no usage was recorded: it picks the first item in array
            // order with ownedAmount above zero and non-null data.
            if (favoriteCarId < 0 && items != null)
            {
                for (int i = 0; i < items.Length; ++i)
                {
                    if (items[i].ownedAmount > 0 && items[i].data != null)
                    {
                        favoriteCarId = items[i].data.car_id;
                        break;
                    }
                }
            }

            ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.GOT_FAVORITE_CAR, favoriteCarId);
        }

        private static void OnErrorHandled(object userData)
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.GOT_FAVORITE_CAR, -1);
        }
    }
}
