/*
 * Accepts or rejects a pending friend request from one user. Send shows the loading window and
 * posts an operation of "accept" or "reject" to the General backend, and OnAuthCallback handles
 * the reply. On the error path the loading window is hidden. OnErrorHandled, which is handed to
 * HandleError, logs and raises FINISH_RESPOND_FRIEND_REQUEST with false. On success the same event
 * fires with true and the friend list is requested again.
 */
using UnityEngine;
using ELNONEX.Utils;
using ELNONEX.Event;

namespace ELNONEX.HTTPRequests
{
    public class RespondToFriendRequest
    {

        [System.Serializable]
        public class ResponseData
        {
            public int code;
        }

        [System.Serializable]
        public class RequestParams
        {
            public string operation;
        }

        /// <summary>
        /// 接受/拒绝好友邀请
        /// </summary>
        public static int Send(long userId, bool accept)
        {
            MainUiManager.Instance.ShowLoadingWindow(null);
            RequestParams jsonParams = new RequestParams();
            // True maps to the literal "accept" and false maps to "reject"; no other operation
            // value is ever sent.
            jsonParams.operation = accept ? "accept" : "reject";

            HttpRequestManager manager = Services.Get<HttpRequestManager>();
            return manager.SendPost((int)HttpRequestManager.ServerBackend.General,
                "/connections/me/pending/" + userId.ToString(),
                jsonParams, OnAuthCallback,
                false);
        }

        private static void OnAuthCallback(int id, string data, object userData)
        {
            ResponseData backData;
            if (HttpRequestError.HandleError(id, data, out backData, OnErrorHandled))
            {
                // Only this error branch hides the loading window; the success path below does not
                // hide it itself.
                MainUiManager.Instance.HideLoadingWindow();
                return;
            }

            Services.Get<EventManager>().SendEvent((int)EGameEvents.FINISH_RESPOND_FRIEND_REQUEST, true);
            GetFriends.Send();
        }


        private static void OnErrorHandled(object userData)
        {
            RiDebug.LogError("Failed to respond to friend request");
            Services.Get<EventManager>().SendEvent((int)EGameEvents.FINISH_RESPOND_FRIEND_REQUEST, false);
        }
    }
}
