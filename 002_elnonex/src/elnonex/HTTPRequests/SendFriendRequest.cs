/*
 * Sends a friend request to one user by posting the recipient id to the General backend's
 * connections/me path. On success it shows a localized sent message, raises FINISH_REQUEST_FRIEND
 * with true, and refreshes pending requests. OnErrorHandled, handed to HandleError, raises the
 * same event with false.
 */
using UnityEngine;
using System.Collections.Generic;
using ELNONEX.Event;

namespace ELNONEX.HTTPRequests
{
    public class SendFriendRequest
    {
        [System.Serializable]
        public class RequestParams
        {
            public long recipientId;
        }

        /// <summary>
        /// 请求加为好友
        /// </summary>
        public static int Send(long userID)
        {                        
            SendFriendRequest.RequestParams jsonParams = new SendFriendRequest.RequestParams();
            jsonParams.recipientId = userID;
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendPost((int)HttpRequestManager.ServerBackend.General, 
                "connections/me", jsonParams, Callback, false);
        }

        private static void Callback(int id, string data, object userData)
        {           

            // A new list holding STATUS_INVALID_REQUEST is built for each reply and handed to
            // HandleError. Any reply for which HandleError returns false goes down the success
            // path below.
            List<int> ignoreErrorCode = new List<int>();
            ignoreErrorCode.Add((int)ELNONEX.Net.Protocol.StatusCode.STATUS_INVALID_REQUEST);
            if (HttpRequestError.HandleError(id, data, OnErrorHandled, null, ignoreErrorCode))
            {           
                return;
            }

            PopupManager.Instance.ShowStatusMessagePopup(LocalizationManager.Localize("FRIENDLIST_TEXT_FRIEND_SENT"));
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.FINISH_REQUEST_FRIEND, true);
            GetPendingFriendRequests.Send();
        }

        private static void OnErrorHandled(object userData)
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.FINISH_REQUEST_FRIEND, false);
        }
    }
}
