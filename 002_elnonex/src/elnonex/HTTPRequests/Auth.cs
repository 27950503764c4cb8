/*
 * Signs in with the device GUID, with autoSignup set, and passes on the session that comes back.
 * Send marks MainUiManager as on its first enter before posting. On success, Callback passes the
 * user id to CountlyService, sends its login record and raises AuthSuccess with the session data.
 * A handled error raises SetAntlPopUp instead.
 */
using ELNONEX.Service;
using ELNONEX.Event;
namespace ELNONEX.HTTPRequests
{
    public class Auth
    {
        [System.Serializable]
        public class GetSessionData
        {
            public int code;
            public SessionData data;
        }

        [System.Serializable]
        public class SessionData
        {
            public string sessionToken;
            public string userId;
            public bool newUser;
            public bool newAppUser;
            public long serverTime;
            public string name;
            public string description;
            public SessionParam details;
        }    
        
        [System.Serializable]
        public class SessionParam
        {
            public string app_url_android;
            public string app_url_ios;
        }
        
        
        [System.Serializable]
        public class AuthRequestData
        {
            public string deviceId;
            public bool autoSignup;
        }
        
        public static int Send()
        {
            // Set on every sign-in attempt, before the request is sent and whatever its outcome.
            MainUiManager.Instance.m_IsFirstEnter = true;
            var data = new AuthRequestData();
            data.autoSignup = true;
            data.deviceId = GameUtil.GetGUID();
            return Utils.Services.Get<HttpRequestManager>().SendPost(
                HttpRequestManager.ServerBackend.General, "/auth/sessions/device/android", data, Callback, true);
        }

        private static void Callback(int id, string data, object userData)
        {
            GetSessionData serverData;
            if (HttpRequestError.HandleError(id, data, out serverData, RestartInit))
            {
                return;
            }
            RiDebug.LogColor("Auth", "red", data);
            // The user id goes to CountlyService first, then its login record is sent, and only
            // after both is AuthSuccess raised with the full SessionData.
            Utils.Services.Get<CountlyService>().OnAuthed(serverData.data.userId);
            Utils.Services.Get<CountlyService>().SendEratingLogin();
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.AuthSuccess, serverData.data);
        }

        private static void RestartInit(object userData)
        {
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.SetAntlPopUp);
        }
    }
}
