/*
 * Asks the game backend to unlock an arena and reports the outcome through EVENT_HTTP_UNLOCK_ARENA
 * with a bool payload. On success the payload is the server's data flag. On a handled error
 * OnErrorHandled sends false, so a refusal and a failure look the same to listeners.
 */
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class UnlockArena
    {
        [System.Serializable]
        public class Result
        {
            public int code;
            public bool data;
        }

        static WebRequest.OnComplete mOnAnswer = Callback;
        static HttpRequestError.ErrorCallback mOnAnswerFailed = OnErrorHandled;

        public static int Send(int arenaId)
        {
            // The post goes to a fixed path with a null body, so arenaId does not reach the
            // request.
            return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, "/economy/arenas/unlock", null, mOnAnswer);
        }

        static void Callback(int id, string data, object userData)
        {
            Result result = null;
            if (HttpRequestError.HandleError(id, data, out result, mOnAnswerFailed, null))
            {
                return;
            }

            EventManager eventManager = Services.Get<EventManager>();
            eventManager.SendEvent((int)EGameEvents.EVENT_HTTP_UNLOCK_ARENA, result.data);
        }

        /// <summary>
        /// Sends false rather than null so listeners can always cast the payload to bool.
        /// </summary>
        static void OnErrorHandled(object userData)
        {
            EventManager eventManager = Services.Get<EventManager>();
            eventManager.SendEvent((int)EGameEvents.EVENT_HTTP_UNLOCK_ARENA, false);
        }
    }
}
