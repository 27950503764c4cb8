/*
 * Loads the settings for one gacha tier from app data and hands the parsed GachaInfoData to an
 * optional callback. Send packs the tier and callback into a private UserData that travels through
 * the request as userData. Callback uses it to know which gacha_N field to read and whom to
 * notify. HTTP errors, missing data and unknown tiers all end in OnErrorHandled, which calls the
 * callback with null.
 */
using System;
using ELNONEX.Event;
using ELNONEX.Utils;
using Tools;

namespace ELNONEX.HTTPRequests
{
    [Serializable]
    public class GachaInfoDataRoot
    {
        public int code;
        public GachaData data;
    }

    [Serializable]
    public class GachaData
    {
        public string gacha_0;
        public string gacha_1;
        public string gacha_2;
        public string gacha_3;
    }

    [Serializable]
    public class GachaInfoData
    {
        public int price;
        public string currency;
        public int[] stars;
        public int max_progress = 10;
    }

    public class GetGachaInfo
    {
        public delegate void GetGachaInfoCb(GachaInfoData data);

        private class UserData
        {
            public int gachaTier;
            public GetGachaInfoCb callback;
        }

        public static int Send(int gachaTier, GetGachaInfoCb callback = null)
        {
            UserData userData = new UserData();
            userData.gachaTier = gachaTier;
            userData.callback = callback;
            return ELNONEX.Utils.Services.Get<HttpRequestManager>()
                .SendGet(HttpRequestManager.ServerBackend.General, $"appdata/data?names=gacha_{gachaTier}", Callback,
                    userData);
        }

        private static void Callback(int id, string data, object userData)
        {
            GachaInfoDataRoot response;
            // userData is passed into HandleError so that OnErrorHandled receives the same
            // UserData on an HTTP error.
            if (HttpRequestError.HandleError(id, data, out response, OnErrorHandled, userData))
            {
                return;
            }

            if (response.data == null)
            {
                OnErrorHandled(userData);
                return;
            }

            UserData info = (UserData) userData;
            string tierData = null;
            // Only tiers 0 to 3 map to fields. For example, tier 2 reads gacha_2, while tier 4
            // logs and reports null to the callback.
            switch (info.gachaTier)
            {
                case 0:
                    tierData = response.data.gacha_0;
                    break;
                case 1:
                    tierData = response.data.gacha_1;
                    break;
                case 2:
                    tierData = response.data.gacha_2;
                    break;
                case 3:
                    tierData = response.data.gacha_3;
                    break;
                default:
                    RiDebug.LogErrorFormat("invalid gacha tier {0}", info.gachaTier);
                    OnErrorHandled(userData);
                    return;
            }

            GachaInfoData result = null;
            result = Json.FromJson<GachaInfoData>(tierData);
            if (info.callback != null)
            {
                info.callback(result);
            }
        }

        /// <summary>
        /// Receives the UserData built in Send; with no callback set, failure is silent.
        /// </summary>
        private static void OnErrorHandled(object userData)
        {
            if (userData != null)
            {
                UserData info = (UserData) userData;
                if (info.callback != null)
                {
                    info.callback(null);
                }
            }
        }
    }
}
