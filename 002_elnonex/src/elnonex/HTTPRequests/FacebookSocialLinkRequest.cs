/*
 * Links a Facebook account through the general backend. Send records whether a migration was asked
 * for. The completion handler then either raises FacebookLinkFailed, or on success raises a
 * MenuTakeSnapShot event followed by SocialLinked, which carries that migration flag.
 */
using System;
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	public class FacebookSocialLinkRequest
	{
		[System.Serializable]
		public class SocialLinkData
		{
			public int code;
		}

		[System.Serializable]
		public class RequestParams
		{
			public string socialToken;
			public string migrate;
		}

		private static bool m_isForceMigrate = false;
		private static WebRequest.OnComplete s_OnCompleteCallback = OnRequestComplete;
		private static HttpRequestError.ErrorCallback s_OnErrorCallback = OnErrorHandled;

		public static int Send (string socialToken, string migrate)
		{
			var parameters = new RequestParams ();
			parameters.migrate = migrate;
			parameters.socialToken = socialToken;

			// Any migrate value other than the exact string "no", null included, counts as a
			// forced migration.
			m_isForceMigrate = migrate != "no";

			return Services.Get<HttpRequestManager> ().SendPost (HttpRequestManager.ServerBackend.General, "/accounts/social/facebook", parameters, s_OnCompleteCallback);
		}

		private static void OnRequestComplete (int id, string data, object userData)
		{
			SocialLinkData socialLinkData;
			var excludeErrorCodes = new List<int>();
			// Code 4000 is passed to HandleError as excluded. If such a reply gets past
			// HandleError, the check below sends it to OnErrorHandled instead of the success
			// events.
			excludeErrorCodes.Add(4000);
			if (HttpRequestError.HandleError (id, data, out socialLinkData, OnErrorHandled, null, excludeErrorCodes))
			{
				return;
			}
			var error = Tools.Json.FromJson<ErrorCodeJson>(data);
			if(excludeErrorCodes.Contains(error.code))
			{
				OnErrorHandled(null);
				return;
			}

			RiDebug.Log ("Social linked success.");
			Services.Get<ELNONEX.Event.EventManager> ().SendEvent ((int)EGameEvents.MenuTakeSnapShot, false);
			Services.Get<ELNONEX.Event.EventManager> ().SendEvent ((int)EGameEvents.SocialLinked, m_isForceMigrate);
		}

		private static void OnErrorHandled (object data)
		{
			Services.Get<EventManager> ().SendEvent ((int)EGameEvents.FacebookLinkFailed);
		}
	}
}
