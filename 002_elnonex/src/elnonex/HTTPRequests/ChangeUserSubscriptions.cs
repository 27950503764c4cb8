/*
 * Builds a request of follow and unfollow actions from two lists of user ids and posts it to the
 * general backend at "accounts/status/follow". The callback only hands the reply to
 * HttpRequestError.HandleError.
 */
using System;
using System.Collections.Generic;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests {
	public class ChangeUserSubscriptions {

		private static WebRequest.OnComplete ResponseCallback = null;

		[Serializable]
		public class ResponseData {
			public int code = 0;
		}

		[Serializable]
		public class RequestParams {
			public ActionData[] actions;
		}

		[Serializable]
		public class ActionData {
			public string action;
			public long[] users;
		}

		public ChangeUserSubscriptions() {
		}

		public static int Send(List<long> subscribes, List<long> unsubscribes = null) {
			RequestParams requestParams = new RequestParams();

			// A null or empty list adds no action, so with both empty the request carries an empty
			// actions array.
			bool needFollow = subscribes != null && subscribes.Count > 0;
			bool needUnfollow = unsubscribes != null && unsubscribes.Count > 0;
			// Sizes the array to exactly the non-empty lists. With only unsubscribes given this is
			// 1, and addedActions puts unfollow at index 0.
			int needActions = (needFollow ? 1 : 0) + (needUnfollow ? 1 : 0);
			requestParams.actions = new ActionData[needActions];
			int addedActions = 0;
			
			if (needFollow) {
				ActionData followData = new ActionData();
				followData.action = "follow";
				followData.users = subscribes.ToArray();
				requestParams.actions[addedActions] = followData;
				addedActions++;
			}
			
			if (needUnfollow) {
				ActionData unfollowData = new ActionData();
				unfollowData.action = "unfollow";
				unfollowData.users = unsubscribes.ToArray();
				requestParams.actions[addedActions] = unfollowData;
			}

			return Services.Get<HttpRequestManager>().SendPost (HttpRequestManager.ServerBackend.General, "accounts/status/follow", requestParams, Callback);
		}

		private static void Callback(int id, string data, object userData) {
			if (HttpRequestError.HandleError(id, data) == true) {
				return;
			}
		}
	}

}
