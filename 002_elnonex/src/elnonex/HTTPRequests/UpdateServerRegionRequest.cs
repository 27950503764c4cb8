/*
 * Posts the chosen region to mm/me on the game backend. The reply is only checked through
 * HandleError; no event or caller callback follows, so success and failure look the same to the
 * rest of the code.
 */
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests {
	public class UpdateServerRegionRequest {
		[System.Serializable]
		public class RequestParams {
			public string region;
		}
		static WebRequest.OnComplete mOnAnswer = Callback;

		public static int Send(string region)
		{
			RequestParams data = new RequestParams ();
			data.region = region;
			return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, "mm/me", data, mOnAnswer);
		}

		static void Callback(int id, string data, object userData)
		{
			// Both outcomes end here, so the return only marks the error branch.
			if (HttpRequestError.HandleError(id, data)) {
				return;
			}
		}
	}
}
