/*
 * Sends a single friend-code invite to the game backend and reports the result through
 * EVENT_HTTP_SHARED_FRIENDCODE_REWARD. Send posts a count of 1 to players/invites, and Callback
 * parses the reply into SharedResult. If the invite total has passed the daily limit, or the
 * request fails, the event carries null. Otherwise it carries the SharedData, so listeners cannot
 * tell a failure from an over-limit reply.
 */
using UnityEngine;

using ELNONEX.Event;
using ELNONEX.Utils;
namespace ELNONEX.HTTPRequests {
    public class SharedFriendCodeReward : MonoBehaviour {
		[System.Serializable]
		public class RequestParams
		{
			public int count;
		}

		[System.Serializable]
		public class SharedResult{
			public int code;
			public SharedData data;
		}

		[System.Serializable]
		public class SharedData{
			public int daily_limit;
			public int earned_bonus;
			public int earned_reward;
			public int total_invites;
		}

		static WebRequest.OnComplete mOnSuccess = Callback;
		static HttpRequestError.ErrorCallback mOnSharedError = OnErrorHandled;

		/// <summary>
		/// Every call reports exactly one invite, because count is fixed at 1.
		/// </summary>
		public static int Send()
		{
			RequestParams requestData = new RequestParams ();
			requestData.count = 1;

			HttpRequestManager mgr = Services.Get<HttpRequestManager>();
			return mgr.SendPost(HttpRequestManager.ServerBackend.Game, "players/invites", requestData, mOnSuccess);
		}


		private static void Callback(int id, string data, object userData)
		{
			SharedResult result = null;
			if (HttpRequestError.HandleError(id, data, out result, mOnSharedError, null))
			{
				return;
			}

			// Worked case: with daily_limit 5, a total_invites of 6 sends null, while a total of
			// exactly 5 still sends the data, because the test is strictly greater than.
			if (result.data.total_invites > result.data.daily_limit) {
				EventManager em1 = Services.Get<EventManager>();
				em1.SendEvent((int)EGameEvents.EVENT_HTTP_SHARED_FRIENDCODE_REWARD, null);
				return;
			}

			EventManager em = Services.Get<EventManager>();
			em.SendEvent((int)EGameEvents.EVENT_HTTP_SHARED_FRIENDCODE_REWARD, result.data);
		}

		/// <summary>
		/// This sends the same null payload as the over-limit branch in Callback.
		/// </summary>
		static void OnErrorHandled(object userData)
		{
			EventManager em = Services.Get<EventManager>();
			em.SendEvent((int)EGameEvents.EVENT_HTTP_SHARED_FRIENDCODE_REWARD, null);
		}
	}
}
