/*
 * Posts to ftue/career with no body. After any reply it runs the optional caller callback, carried
 * as the request's userData, and then refreshes the profile through GetProfile.Send.
 */
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests {
	public class UpdateCareerModeXP {
		public delegate void UpdateCareerModeXPCb();

		static WebRequest.OnComplete mOnAnswer = Callback;

		public static int Send(UpdateCareerModeXPCb cb = null){
			return Services.Get<HttpRequestManager> ().SendPost (HttpRequestManager.ServerBackend.Game, "ftue/career", null, mOnAnswer, false, cb);
		}

		private static void Callback(int id, string data, object userData) {

			// The result of HandleError is ignored, so the callback and the profile refresh run
			// whether or not the request failed.
			HttpRequestError.HandleError(id, data);

			if (userData != null) {
				UpdateCareerModeXPCb cb = (UpdateCareerModeXPCb)userData;
				cb();
			}

			GetProfile.Send();
		}
	}
}
