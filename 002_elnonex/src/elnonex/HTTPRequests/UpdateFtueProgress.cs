/*
 * Reports first-time-user progress to the game backend. Send posts the bills won to ftue/progress
 * and adds skipTo only when a skip target is given. SendReset posts to ftue/reset. Both share
 * UpdateProgressCallback, which runs the optional caller callback and then raises
 * EVENT_HTTP_FTUE_PROGRESS_UPDATED.
 */
using ELNONEX.Event;
using ELNONEX.Utils;
using System;

namespace ELNONEX.HTTPRequests {
	public class UpdateFtueProgress {
		static WebRequest.OnComplete mOnSuccess = UpdateProgressCallback;
		static WebRequest.OnComplete mOnReset = UpdateProgressCallback;

		public delegate void UpdateFtueProgressCb();

        [Serializable]
        public class RequestParams
        {
            public int billsWon;
        }

        [Serializable]
        public class RequestParamsWithSkip
        {
            public int billsWon;
            public int skipTo;
        }

        /// <summary>
        /// A skipTo of -1 means "no skip". Example: Send(null, 3) posts a RequestParams with
        /// billsWon 3, while Send(null, 3, 2) posts a RequestParamsWithSkip with skipTo 2.
        /// </summary>
        public static int Send(UpdateFtueProgressCb cb = null,int billsWon = 0,int skipTo = -1) {
			RiDebug.LogWarning("UpdateFtueProgress = " + billsWon);
            System.Object data = null;

            if (skipTo != -1)
            {
                data = new RequestParamsWithSkip { billsWon = billsWon, skipTo = skipTo };
            }
            else
            {
                data = new RequestParams { billsWon = billsWon };
            }
   
            return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, "ftue/progress", data, mOnSuccess,false,cb);
        }

		private static void UpdateProgressCallback(int id, string data, object userData){
			RiDebug.LogWarning ("UpdateFtueProgress callback = " + data);

			// The HandleError result is ignored, so the caller callback and the progress event
			// both fire even when the request failed.
			HttpRequestError.HandleError (id, data);

			if (userData != null) {
				((UpdateFtueProgressCb)userData).Invoke ();
			}
            EventManager em = Services.Get<EventManager>();
            em.SendEvent((int)EGameEvents.EVENT_HTTP_FTUE_PROGRESS_UPDATED, null);
        }

		/// <summary>
		/// Because mOnReset points at UpdateProgressCallback, a reset also raises
		/// EVENT_HTTP_FTUE_PROGRESS_UPDATED.
		/// </summary>
		public static int SendReset(UpdateFtueProgressCb cb = null){
			return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, "ftue/reset", mOnReset,cb);
		}
	}
}
