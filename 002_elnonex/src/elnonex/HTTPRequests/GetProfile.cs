/*
 * Loads the local user's profile from profiles/me and publishes it with GetProfileDataCompleted.
 * Before publishing, the callback post-processes the nested ProfileData and keeps the larger FTUE
 * progress, unless the returned user differs from the current local player. It also makes sure
 * streak_data is non-null and passes the display name to Countly. Local garage data is loaded only
 * after the event is sent, so listeners run before LoadAllLocalData.
 */
using EventManager = ELNONEX.Event.EventManager;

namespace ELNONEX.HTTPRequests
{
    public class GetProfile
    {
        [System.Serializable]
        public class GetMultipleProfileData
        {
            public int code;

            public ProfileDataRoot[] data;
        }

        [System.Serializable]
        public class GetProfileData
        {
            public int code;

            public ProfileDataRoot data;
        }

        [System.Serializable]
        public class ProfileDataRoot
        {
            /// <summary>
            /// String fields start out empty rather than null.
            /// </summary>
            public string username = string.Empty;

            public string email = string.Empty;

            public string avatar = string.Empty;

            public string appDisplayName = string.Empty;

            public long userId;
            public bool autoUsername;
            public bool autoAppDisplayName;

            public ProfileData data;
        }

        public static int Send()
        {
            RiDebug.LogWarning("GetProfile.Send");
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, "profiles/me", OnGetProfileDataCompleted, null, true);
        }

        private static void OnGetProfileDataCompleted(int id, string data, object userData)
        {
            GetProfileData responseData;
            if (HttpRequestError.HandleError<GetProfileData>(id, data, out responseData, OnErrorHandled)) { return; }

			RiDebug.LogWarning("GetProfile callback = " + data);
			// Read before the profile is applied, so the locally stored progress can be compared
			// with the server's value.
			int currentFtueValue = FtueStatus.GetProgress();
			bool logonedInAnotherDevice = false;
			// With no local player yet, the response counts as the same user, so local progress
			// can still win.
			if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer() != null)
			{
				long currentUserId = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().UserId;
				if (currentUserId != responseData.data.userId)
				{
					logonedInAnotherDevice = true;
				}
			}

            RiDebug.Log("Get profiles successfully");
            responseData.data.data.PostProcess();

			// Example: with local progress 5, server progress 3 and the same user, 5 is kept. If
			// the server's user id differs from the local player's, the server's 3 stands.
			if (currentFtueValue > responseData.data.data.ftue_progress && !logonedInAnotherDevice)
			{
				//Take the largest value
				responseData.data.data.ftue_progress = currentFtueValue;
			}

            RiDebug.LogWarningFormat("user id is {0}", responseData.data.userId);

            // Gives GetProfileDataCompleted listeners a StreakData instance instead of null.
            if (responseData.data.data.streak_data == null)
            {
                responseData.data.data.streak_data = new StreakData();
            }

            ELNONEX.Countly.CountlyNative.SetUsername(responseData.data.appDisplayName);

            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetProfileDataCompleted, responseData.data);            
            LocalSavedGarageData.LoadAllLocalData();
        }

        private static void OnErrorHandled(object userData)
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.HttpRequestErrorHandled, null);
        }
    }
}
