/*
 * Tells the server this player is ready for match matchId, using a POST to mm/ready. Send stores
 * the caller's callback and raises UI_HIDE_LOADING with true before posting; Callback raises it
 * with false. Callback then reports true to the stored callback on success, or false through
 * OnErrorHandled on a handled error.
 */
using ELNONEX.Utils;
using UnityEngine;
using ELNONEX.Event;
using Tools;

namespace ELNONEX.HTTPRequests
{
	public class SendMatchMakingReady
	{
		[System.Serializable]
		public class RequestParams
		{
			public string matchId;
		}

		[System.Serializable]
		public class ResponseRoot
		{
			public bool valid;
		}

		/// <summary>
		/// Stays null when Send is given null, in which case neither outcome is reported to anyone.
		/// </summary>
		private System.Action<bool> m_requestFinishCb = null;

		public int Send(string matchId, System.Action<bool> requestFinish)
		{
			m_requestFinishCb = requestFinish;
			var sendData = new RequestParams
			{
				matchId = matchId
			};
			Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_HIDE_LOADING, true);
			return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, "mm/ready", sendData, Callback, false);
		}

		private void Callback(int id, string data, object userData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_HIDE_LOADING, false);
			ResponseRoot matchResult;
			// matchResult is parsed only so HandleError can run. The valid field is never read, so
			// the reported result depends only on whether an error was handled.
			if (HttpRequestError.HandleError<ResponseRoot>(id, data, out matchResult, new HttpRequestError.ErrorCallback(OnErrorHandled), null))
			{
				return;
			}
			if (m_requestFinishCb != null)
			{
				m_requestFinishCb(true);
			}
		}

		private void OnErrorHandled(object userData)
		{
			if (m_requestFinishCb != null)
			{
				m_requestFinishCb(false);
			}
		}
	}
}
