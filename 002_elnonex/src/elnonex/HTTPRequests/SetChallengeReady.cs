using System;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    /// <summary>
    /// Tells the room (challenge) the local player has joined whether they are ready to start;
    /// the other players learn it from the realtime service.
    /// </summary>
    public class SetChallengeReady
    {
        [Serializable]
        public class RequestParams
        {
            public bool ready;
        }

        public static int Send(string key, bool ready)
        {
            RequestParams reqParams = new RequestParams();
            reqParams.ready = ready;
            return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, string.Format("challenges/joined/{0}", key), reqParams, Callback, false);
        }

        private static void Callback(int id, string data, object userData)
        {
            HttpRequestError.HandleError(id, data);
        }
    }
}
