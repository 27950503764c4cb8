/*
 * Signs in to the general backend with a Facebook token, sending autoSignup as true. If
 * HandleError does not stop the reply, it raises FacebookSignInCompleted with the session data.
 */
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	public class FacebookAuth
	{
		[System.Serializable]
		public class RequestParams
		{
			public string socialToken;
			public bool autoSignup;
		}

		private static WebRequest.OnComplete s_OnCompleteCallback = Callback;

		public static int Send(string socialToken)
		{
			// The flag is set before the request goes out, so it stays set even when sign-in
			// fails.
			MainUiManager.Instance.m_IsFirstEnter = true;

			var parameters = new RequestParams();
			parameters.autoSignup = true;
			parameters.socialToken = socialToken;

			return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.General, "/auth/sessions/social/facebook", parameters, s_OnCompleteCallback, true);
		}

		private static void Callback(int id, string data, object userData)
		{

			Auth.GetSessionData getSessionData;
			if (HttpRequestError.HandleError(id, data, out getSessionData))
			{
				return;
			}
			RiDebug.Log ("Get session successfully");

            Services.Get<EventManager>().SendEvent((int)EGameEvents.FacebookSignInCompleted, getSessionData.data);
        }
	}
}
