/*
 * Fetches the matchmaking team that a given user invited this player to, using a GET on
 * /mm/team/{inviter id}. Callback hides the loading indicator first. It then hands the response to
 * HttpRequestError with OnErrorHandled as the error callback, or parses the body into
 * MatchMakerTeamInfo and broadcasts it. On a handled error, MATCHMAKERTEAMINFO_COMPLETE is raised
 * with a null payload instead of the parsed data.
 */
using System;
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.HTTPRequests
{
	public class SendMatchMakerTeamInfo
	{
		[Serializable]
		internal class MatchMakerTeamInfo
		{
			public int code;
			public Data data;
		}

		[Serializable]
		public class Data
		{
			public long invitedBy;
			public int teamSize;
			public TeammatesData[] teammates;
		}

		[Serializable]
		public class TeammatesData
		{
			public long userId;
			public object data;
		}

		private static void Callback(int id, string data, object userData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_HIDE_LOADING, false);
			MatchMakerTeamInfo outData;
			if (HttpRequestError.HandleError(id, data, out outData, new HttpRequestError.ErrorCallback(OnErrorHandled), null, null))
			{
				return;
			}
			
			Services.Get<EventManager>().SendEvent((int)EGameEvents.MATCHMAKERTEAMINFO_COMPLETE, outData ,false);
		}

		private static void OnErrorHandled(object userData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.MATCHMAKERTEAMINFO_COMPLETE, null, false);
		}

		public static int Send(long invitedBy)
		{
			// Returns the request id from SendGet. For invitedBy 42 the path is /mm/team/42.
			return Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.Game, string.Format("/mm/team/{0}", invitedBy), Callback, null);
		}
	}
}
