/*
 * Sets whether other players may challenge this one by POSTing disableChallenges, the inverse of
 * allowChallenge, to mm/me. Callback only passes the response to HttpRequestError and reports
 * nothing on success.
 */
using System;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.HTTPRequests
{
	public class SetAllowChallenge
	{
		[Serializable]
		public class RequestParams
		{
			public bool disableChallenges;
		}

		private static void Callback(int id, string data, object userData)
		{
			// No error callback is given, and the result of HandleError is not used.
			HttpRequestError.HandleError(id, data, null);
		}

		public static int Send(bool allowChallenge)
		{
			var sendData = new RequestParams
			{
                disableChallenges = !allowChallenge
			};
			return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, "mm/me", sendData, Callback, false);
		}
	}
}
