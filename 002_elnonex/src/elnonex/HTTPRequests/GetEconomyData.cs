/*
 * Fetches the economy conversion tables and rules from app data in one request and broadcasts them
 * as a Result. The server returns each table as a JSON string inside the response. The callback
 * therefore deserializes twice: once through HttpRequestError, then each string through
 * Json.FromJson.
 */
using System;
using Tools;

namespace ELNONEX.HTTPRequests
{
    public class GetEconomyData
    {
        [Serializable]
        public class Response
        {
            public int code;
            public ResponseData data;
        }

        [Serializable]
        public class ResponseData
        {
            public string economy_conversions;
            public string economy_conversion_rules;
        }

        public struct Result
        {
            public EconomyConversionDataRoot conversions;
            public EconomyConversionRulesDataRoot rules;
        }

        /// <summary>
        /// The request id from SendGet is discarded, so callers cannot track this request.
        /// </summary>
        public static void Send()
        {
            ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, "appdata/data?names=economy_conversions,economy_conversion_rules", OnGetAppDataCompleted);
        }

        private static void OnGetAppDataCompleted(int id, string data, object userData)
        {
            Response response;
            if (HttpRequestError.HandleError(id, data, out response, OnErrorHandled))
            {
                return;
            }
            Result result;
            result = new Result();

            // A null string leaves the matching Result field null, so listeners may get a Result
            // with one or both parts missing.
            if (response.data.economy_conversions != null)
            {
                result.conversions = Json.FromJson<EconomyConversionDataRoot>(response.data.economy_conversions);
            }

            if (response.data.economy_conversion_rules != null)
            {
                result.rules = Json.FromJson<EconomyConversionRulesDataRoot>(response.data.economy_conversion_rules);
            }

            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.GOT_ECONOMY_DATA, result);
        }

        private static void OnErrorHandled(object userData)
        {
            RiDebug.LogError("Failed to get economy data");
            // Failure uses the same GOT_ECONOMY_DATA event as success, but the payload is a boxed
            // false instead of a Result, so listeners must check the payload type.
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.GOT_ECONOMY_DATA, false);
        }
    }
}
