/*
 * Upgrades a card by POSTing to cards/{sku} with no body. On success it raises
 * SEND_UPGRADE_SKILL_CARD_COMPLETE with true. OnErrorHandled, given to HandleError as the error
 * callback, raises the same event with false.
 */
using System;
using ELNONEX.Event;
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.HTTPRequests
{
	public class SendUpgradeCard
	{
		[Serializable]
		public class UpgradeCardsDataRoot
		{
			public int code;
		}

		private static void Callback(int id, string data, object userData)
		{
			UpgradeCardsDataRoot outData;
			if (HttpRequestError.HandleError(id, data, out outData, new HttpRequestError.ErrorCallback(OnErrorHandled), null))
			{
				// The loading indicator is hidden only on the error path.
				Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_HIDE_LOADING, false);
				return;
			}
			Services.Get<EventManager>().SendEvent((int)EGameEvents.SEND_UPGRADE_SKILL_CARD_COMPLETE, true);
		}

		private static void OnErrorHandled(object userData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.SEND_UPGRADE_SKILL_CARD_COMPLETE, false);
		}

		public static int Send(string sku)
		{
			// Returns the request id from SendPost. The response body is parsed into
			// UpgradeCardsDataRoot but its code is not read.
			return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, string.Format("cards/{0}", sku), Callback, null);
		}
	}
}
