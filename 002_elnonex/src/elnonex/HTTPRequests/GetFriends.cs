/*
 * Fetches the current user's connections, broadcasts them wrapped in a GotFriendsEvent through
 * UPDATE_FRIENDS, then hides the main UI loading window. On failure it logs and raises
 * UPDATE_FRIENDS with null, and the loading window is not hidden on that path.
 */
using System;
using Tools;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class GetFriends
    {
        [Serializable]
        public class ResponseData
        {
            public int              code;
            public FriendListData[] data;
        }

        [Serializable]
        public class FriendListData
        { 
            public GetPendingFriendRequests.FriendUserData      user;
            public string                                       via;
            public string                                       created;
            public decimal                                      accessTime;
        }

        /// <summary>
        /// Sent as the UPDATE_FRIENDS payload; friends holds the response's data array as
        /// deserialized.
        /// </summary>
        public class GotFriendsEvent
        {
            public FriendListData[] friends;
        }

        public static int Send()
        {
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, "connections/me?fields=-", Callback, null, useCache: true);
        }

        private static void Callback(int id, string data, object userData)
        {
            ResponseData response;
            if (HttpRequestError.HandleError(id, data, out response, OnErrorHandled))
            {
                return;
            }

            GotFriendsEvent receivedFriendsEvent = new GotFriendsEvent();
            receivedFriendsEvent.friends = response.data;
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.UPDATE_FRIENDS, receivedFriendsEvent);
            // This runs after the event, so listeners handle the list while the loading window is
            // still shown.
            MainUiManager.Instance.HideLoadingWindow();
        }

        private static void OnErrorHandled(object userData)
        {
            RiDebug.LogError("Failed to get friends");
            // Do not remove, needed as responsecode might be empty
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.UPDATE_FRIENDS, null);
        }
    }
}
