/*
 * Reports whether the player is currently in a match by POSTing inMatch to players/in_match. The
 * response is parsed into ResponseData but not used. Success produces no event, and a handled
 * error only logs through OnErrorHandled.
 */
using System;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.HTTPRequests
{
	public class SetInMatchStatus
	{
		[Serializable]
		public class SetInMatchStatusRequsetData
		{
			public bool inMatch;
		}

		[Serializable]
		public class ResponseData
		{
			public string fieldErrors;
			public bool valid;
		}

		private static void Callback(int id, string data, object userData)
		{
			ResponseData outData;
			// Nothing follows the check, so success and the early return end the same way.
			if (HttpRequestError.HandleError(id, data, out outData, new HttpRequestError.ErrorCallback(OnErrorHandled), null))
			{
				return;
			}
		}

		private static void OnErrorHandled(object userData)
		{
			RiDebug.LogError("Got Error in Set inMatch status = " + userData);
		}

		public static int Send(bool inMatch)
		{
			SetInMatchStatusRequsetData sendData = new SetInMatchStatusRequsetData
			{
				inMatch = inMatch
			};

			return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, "players/in_match", sendData, Callback, false);
		}
	}
}
