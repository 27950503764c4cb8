/*
 * Posts a list of player ids to the nudge endpoint; the single-id overload wraps its id in a
 * one-element list. The reply is only checked by HttpRequestError.HandleError and raises no event.
 * Callers therefore get nothing beyond the request id that Send returns.
 */
using System;
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    /// <summary>
    /// Responsible for sending POST request on nudge notification for leaderboards.
    /// </summary>
    public class NudgeNotification
    {
        private static WebRequest.OnComplete s_onComplete = Callback;

        [Serializable]
        public class RequestParams
        {
            /// <summary>
            /// Serialized as the request body and filled from the caller's list by Send.
            /// </summary>
            public long[] users;
        }

        public static int Send(long id)
        {
            return Send(new List<long>() { id }); // Send only to one recipient
        }

        public static int Send(List<long> ids)
        {
            RequestParams jsonData = new RequestParams();
            // A null list throws here. An empty list sends an empty users array.
            jsonData.users = ids.ToArray();

            HttpRequestManager httpRequestManager = Services.Get<HttpRequestManager>();
            return httpRequestManager.SendPost(HttpRequestManager.ServerBackend.Game, "players/nudge", jsonData, s_onComplete);
        }

        private static void Callback(int id, string data, object userData)
        {
            if (HttpRequestError.HandleError(id, data))
            {
                return;
            }
        }

        private static void OnErrorHandled(object userData)
        {
        }
    }
}
