/*
 * Fetches the local user's pending friend connections from the general backend and delivers them
 * through GetPendingFriendsCompleted. Callback wraps the response array in a
 * GotPendingFriendRequestEvent, whose array can be null or empty. On a handled error the same
 * event is raised with null instead, after an error log, so subscribers detect failure by the
 * missing payload.
 */
using EventManager = ELNONEX.Event.EventManager;

namespace ELNONEX.HTTPRequests
{
    public class GetPendingFriendRequests {

        [System.Serializable]
        public class ResponseData
        {
            public int code;
            public FriendRequestData[] data;
        }

        [System.Serializable]
        public class FriendRequestData
        {
            public FriendUserData sender;

            public FriendUserData recipient;

            /// <summary>
            /// Kept as the raw string from the response; nothing here parses it.
            /// </summary>
            public string timestamp;
        }

        [System.Serializable]
        public class FriendUserData
        {
            public long userId;

            public string username;

            public string email;

            public string avatar;

            public string appDisplayName;
        }

        /// <summary>
        /// Wraps the request array so listeners receive a single object that is non-null on
        /// success, even when the array inside is empty.
        /// </summary>
        public class GotPendingFriendRequestEvent
        {
            public FriendRequestData[] requests;
        }

        public static int Send()
        {
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General,
                "connections/me/pending", Callback, null, true);
        }

        private static void Callback(int id, string data, object userData)
        {
            ResponseData responseData;
            if (HttpRequestError.HandleError<ResponseData>(id, data, out responseData, OnErrorHandled)) { return; }

            GotPendingFriendRequestEvent eventData = new GotPendingFriendRequestEvent();
            // The array is passed on as deserialized, with no filtering or sorting.
            eventData.requests = responseData.data;

            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetPendingFriendsCompleted, eventData);
        }

        private static void OnErrorHandled(object userData)
        {
            RiDebug.LogError("Load friend request error");
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetPendingFriendsCompleted, null);
        }
    }
}
