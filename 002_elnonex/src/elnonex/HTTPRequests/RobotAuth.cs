/*
 * Signs a robot client in by device id. Send stores the caller's callback and posts the device id,
 * with autoSignup set to true, to the General backend's android device session path. Callback
 * parses the reply into GetSessionData and hands its SessionData to the stored callback. The
 * callback lives in an instance field, so a second Send on the same instance before the reply
 * replaces the first one's callback.
 */
using System;
using ELNONEX.Utils;
using ELNONEX.Event;

namespace ELNONEX.HTTPRequests
{
	public class RobotAuth
	{
		[Serializable]
		public class AuthRequestData
		{
			public string deviceId;
			public bool autoSignup;
		}

		[Serializable]
		public class GetSessionData
		{
			public int code;
			public SessionData data;
		}

		[Serializable]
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

		[Serializable]
		public class SessionParam
		{
			public string app_url_android;
			public string app_url_ios;
		}

		public System.Action<SessionData> m_onFinishCb;

		public int Send(string deviceID, HttpRequestManager httpMgr, System.Action<SessionData> finishCallBack = null)
		{
			m_onFinishCb = finishCallBack;

			AuthRequestData jsonParams = new AuthRequestData();
            jsonParams.autoSignup = true;
			jsonParams.deviceId = deviceID;
						
            return httpMgr.SendPost((int)HttpRequestManager.ServerBackend.General, 
                    "/auth/sessions/device/android", jsonParams, this.Callback,
                    true);
		}

		private void Callback(int id, string data, object userData)
		{
            RiDebug.LogError("[RobotClient] Auth callBack received");

            // No HandleError check runs here, unlike most of these requests, so whatever the parse
            // yields is passed on as backData.data.
            GetSessionData backData = Tools.Json.FromJson<GetSessionData>(data);
            if (m_onFinishCb != null)
            {
                m_onFinishCb(backData.data);
            }
		}
	}
}
