/*
 * Fetches achievement data for a user and hands it to an optional delegate instead of raising an
 * event. It uses profiles/me for the local player and the user's id path for anyone else. The
 * delegate travels as the request's userData, and Callback casts it back. Without a local player
 * nothing is sent and -1 is returned. A response without a data object shows a localized
 * offline-profile popup and skips the delegate. A missing inner item is replaced with empty
 * achievement data, so the delegate always gets a non-null value.
 */
using System;
using EventManager = ELNONEX.Event.EventManager;

namespace ELNONEX.HTTPRequests
{
    public class GetScAchievement
    {
        [Serializable]
        public class ScAchievementDataRoot
        {
            public int code;
            public ScAchievementCommonData data;
        }

        [Serializable]
        public class ScAchievementCommonData
        {
            public long userId;
            public string username;
            public bool autoUsername;
            public string appDisplayName;
            public ScAchievementCommonDataItem data;
            public long accessTime;
        }

        [Serializable]
        public class ScAchievementCommonDataItem
        {
            public AchievementService.AchievementData achievements;
        }

        public delegate void GetAchievementCb(AchievementService.AchievementData data);

        /// <summary>
        /// p_cb may be null, in which case the response is parsed but nothing receives it.
        /// </summary>
        public static int Send(long p_userID, GetAchievementCb p_cb = null)
        {

            LocalPlayerCtrl localPlayer = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer();
            if (localPlayer != null)
            {
                if (p_userID == localPlayer.UserId)
                {
                    return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General,
                    "profiles/me?fields=achievements", Callback, p_cb);
                }
                else
                {
                    return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General,
                        "/profiles/users/" + p_userID + "?fields=achievements", Callback, p_cb);
                }
            }
            else
            {
                RiDebug.LogError("Unable to get player data");
                return -1;
            }
        }

        private static void Callback(int id, string data, object userData)
        {
            ScAchievementDataRoot responseData;
            // No error callback is passed, so a handled failure ends here without any event, popup
            // or delegate call.
            if (HttpRequestError.HandleError<ScAchievementDataRoot>(id, data, out responseData, null)) { return; }

            if (responseData.data == null)
            {
                RiDebug.LogWarning(string.Format("No achievement data, payload : {0}", data));
				// SetAsLastSibling moves the popup to the end of its parent's children, so it
				// draws above its siblings.
				PopupManager.Instance.LoadDialoguePopup(popup =>
				{
					popup.transform.SetAsLastSibling();
					popup.SetTitleText(LocalizationManager.Localize("UI.Achievements.OfflineProfileTitle"));
					popup.SetBodyText(LocalizationManager.Localize("UI.Achievements.OfflineProfile"));
				});

				return;
            }

            if (responseData.data.data == null)
            {
                responseData.data.data = new ScAchievementCommonDataItem();
                if (responseData.data != null)
                {
                    responseData.data.data.achievements = new AchievementService.AchievementData();
                }
            }

            if (userData != null)
            {
                ((GetAchievementCb)userData)(responseData.data.data.achievements);
            }
        }
    }
}
