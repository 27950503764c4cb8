/*
 * Removes a friend with a DELETE to /connections/me/{id} and handles the reply in Callback. If the
 * reply does not parse, or its code is nonzero, a localized failure dialog is shown above other
 * UI. A zero code refreshes pending requests, the friend list, and the online status of the user
 * the reply names.
 */
using UnityEngine;
using ELNONEX.Utils;
using ELNONEX.Event;
using System.Collections.Generic;

namespace ELNONEX.HTTPRequests
{
    public class SendDeleteFriendRequest
    {
        /// <summary>
        /// 删除好友
        /// </summary>
        public static void Send(long userID)
        {
            ELNONEX.Utils.Services.Get<HttpRequestManager>().SendDeleteRequest(
                    "/connections/me/" + userID.ToString(), Callback, false);
        }

        /// <summary>
        /// This callback takes only the reply text, matching SendDeleteRequest rather than the id,
        /// data and userData form that SendPost uses.
        /// </summary>
        private static void Callback(string data)
        {
            FriendRemoveData backData = Tools.Json.FromJson<FriendRemoveData>(data);

            if (backData == null)
            {
                PopupManager.Instance.LoadDialoguePopup(delegate(DialoguePopup p_popup)
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize("FRIENDLIST_TEXT_FRIEND_REMOVE"));
                    p_popup.SetBodyText(LocalizationManager.Localize("FRIENDLIST_TEXT_REMOVE_FAIL"));
                });

                return;
            }
            if (backData.code != 0)
            {
                PopupManager.Instance.LoadDialoguePopup(delegate(DialoguePopup p_popup)
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize("FRIENDLIST_TEXT_FRIEND_REMOVE"));
                    // The numeric code is appended directly after the localized text.
                    p_popup.SetBodyText(LocalizationManager.Localize("FRIENDLIST_TEXT_REMOVE_FAIL_CODE_") + backData.code);
                });
                
                RiDebug.LogError("Remove friend failed : " + backData.code);
                
            }
            else
            {
                GetPendingFriendRequests.Send();

                GetFriends.Send();

                List<long> userList = new List<long>();
                // The user id comes from the reply data, not from the id passed to Send.
                userList.Add(backData.data.userId);
                GetOnlineStatus.Send(userList);
            }
        }
    }
}
