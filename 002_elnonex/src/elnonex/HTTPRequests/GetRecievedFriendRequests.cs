/*
 * Fetches only the received pending friend connections through the filter=received query and
 * raises GetRecievedFriendsCompleted with the raw FriendRequestData array. It reuses
 * GetPendingFriendRequests.ResponseData for parsing. Unlike that request, it sends the array
 * itself rather than a wrapper event. Handled errors log and then send null.
 */
using EventManager = ELNONEX.Event.EventManager;

namespace ELNONEX.HTTPRequests
{
    public class GetRecievedFriendRequests
    {
        public static int Send()
        {
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General,
                "connections/me/pending?filter=received", Callback, null, true);
        }

        private static void Callback(int id, string data, object userData)
        {
            GetPendingFriendRequests.ResponseData responseData;
            if (HttpRequestError.HandleError<GetPendingFriendRequests.ResponseData>(id, data, out responseData, OnErrorHandled)) { return; }

            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetRecievedFriendsCompleted, responseData.data);
        }

        private static void OnErrorHandled(object userData)
        {
            RiDebug.LogError("Load friend request error");
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetRecievedFriendsCompleted, null);
        }
    }
}
