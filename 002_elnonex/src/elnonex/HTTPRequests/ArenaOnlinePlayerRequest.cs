/*
 * Fetches the online player count for one arena from the game backend and hands the parsed result
 * to an optional callback, or null when the request fails.
 */
using System;
using UnityEngine;

namespace ELNONEX.HTTPRequests
{
	public class ArenaOnlinePlayerRequest
	{
		[Serializable]
		public class OnlinePlayerData
		{
			public int code;
			public int data;
		}
		public delegate void ArenaOnlinePlayerRequestCallback(OnlinePlayerData playerData);

		private static WebRequest.OnComplete m_webCallback;

		private static HttpRequestError.ErrorCallback m_errorCallback;

		public static int Send(long arenaId, ArenaOnlinePlayerRequestCallback callback = null)
		{
			// For arenaId 5 the path is matchmaker/player_count/5?location= followed by the
			// configured PvpServer.
			string requestUrl = string.Format("matchmaker/player_count/{0}?location={1}", arenaId, ServIns.GameSettingsService.Data.PvpServer);
			// The callback travels as user data and comes back to OnResult or OnErrorHandled.
			return Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.Game, requestUrl, OnResult, callback);
		}

		private static void OnResult(int id, string data, object userData)
		{
			OnlinePlayerData dataRoot;
			if (HttpRequestError.HandleError(id, data, out dataRoot, OnErrorHandled))
			{
				return;
			}
			// Without a callback the result is dropped.
			if (userData == null)
			{
				return;
			}
			((ArenaOnlinePlayerRequestCallback)userData)(dataRoot);
		}

		private static void OnErrorHandled(object userData)
		{
			if (userData == null)
			{
				return;
			}
			((ArenaOnlinePlayerRequestCallback)userData)(null);
		}
	}
}
