/*
 * Cancels a pending matchmaking search by POSTing the pending match domain from CreateMatchService
 * to mm/cancel. If there is no pending domain, it raises SEND_MM_CANCEL_COMPLETE at once and
 * returns -1 without sending a request. Otherwise Callback hides the loading indicator and stops
 * on a handled error. On success it runs the stored OnComplete action and then raises the same
 * event.
 */
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Utils;
using Tools;
using UnityEngine;

namespace ELNONEX.HTTPRequests
{
	public class SendMatchMakingCancel
	{
		[System.Serializable]
		public class RequestParams
		{
			public string matchDomain;
		}

		/// <summary>
		/// Stored by Send and run only on a successful response.
		/// </summary>
		private System.Action OnComplete;

		public int Send(System.Action OnComplete = null)
		{
			this.OnComplete = OnComplete;

			var matchDomain = Services.Get<CreateMatchService>().GetPvpServerPendingDomain();
			// Null and empty both count as nothing to cancel. OnComplete has already been stored
			// but is not run on this path.
			if (string.IsNullOrEmpty(matchDomain))
			{
				Services.Get<EventManager>().SendEvent((int)EGameEvents.SEND_MM_CANCEL_COMPLETE, null, false);
				return -1;
			}

			var sendData = new RequestParams
			{
				matchDomain = matchDomain
			};

			return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, "mm/cancel", sendData, Callback, false);
		}

		private void Callback(int id, string data, object userData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_HIDE_LOADING, false);

			HttpRequestError.ErrorCallback errorCallback = new HttpRequestError.ErrorCallback(OnErrorHandled);
			// Code 4000 is passed to HandleError in its list. The error callback, OnErrorHandled,
			// raises the completion event without running OnComplete.
			if (HttpRequestError.HandleError(id, data, errorCallback, null, new List<int> { 4000 }))
			{
				return;
			}

			if (OnComplete != null)
			{
				OnComplete();
			}

			Services.Get<EventManager>().SendEvent((int)EGameEvents.SEND_MM_CANCEL_COMPLETE, null, false);
		}

		private void OnErrorHandled(object userData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.SEND_MM_CANCEL_COMPLETE, null, false);
		}
	}
}
