/*
 * Searches players by name with a GET to profiles/query that asks only for the userId field, and
 * publishes the result through OnPlayerListSearched. A successful reply sends its data array. A
 * handled error sends null.
 */
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    /// <summary>
    /// Sends get request on search bar player.
    /// </summary>
    public class QueryPlayers
    {
        private static WebRequest.OnComplete s_onComplete = Callback;

        private static HttpRequestError.ErrorCallback s_errorCallback = OnErrorHandled;

        public static int Send(string name)
        {
            // A null or empty name returns -1 without a request, and no OnPlayerListSearched event
            // follows.
            if (string.IsNullOrEmpty(name))
                return -1;

            HttpRequestManager httpRequestManager = Services.Get<HttpRequestManager>();
            // The name is inserted as given. For example, ab gives
            // profiles/query?name=ab&fields=userId.
            return httpRequestManager.SendGet(HttpRequestManager.ServerBackend.General, 
                                              string.Format("profiles/query?name={0}&fields=userId", name), s_onComplete);
        }

        private static void Callback(int id, string data, object userData)
        {
            // Uses the online-status response shape, so each entry is a
            // GetOnlineStatus.UserAccessTimeData.
            GetOnlineStatus.ResponseRoot jsonReponse;
            if (HttpRequestError.HandleError(id, data, out jsonReponse, s_errorCallback))
            {
                return;
            }
            
            // No error happened.
            Services.Get<EventManager>().SendEvent(EGameEvents.OnPlayerListSearched, jsonReponse.data);
        }

        private static void OnErrorHandled(object userData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.OnPlayerListSearched, null);
        }
    }
}
