/*
 * Equips or unequips a skill card. Equipping POSTs the slot position to cards/{sku}/use and
 * reports through Callback, which raises SEND_USE_SKILL_CARD_COMPLETE with true, or with false
 * through OnErrorHandled on a handled error. Unequipping sends a DELETE to /cards/{sku}/use.
 * DeleteCallback then logs the data and raises SEND_UNREQUIP_SKILL_CARD_COMPLETE with true,
 * without checking the response.
 */
using System;
using ELNONEX.Event;
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.HTTPRequests
{
	public class SendUseSkillCard
	{
		[Serializable]
		public class RequestParams
		{
			public int position;
		}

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
				Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_HIDE_LOADING, false);
				return;
			}
			Services.Get<EventManager>().SendEvent((int)EGameEvents.SEND_USE_SKILL_CARD_COMPLETE, true);
		}

		private static void DeleteCallback(string data)
		{
			RiDebug.Log("@@@@@@ ChallengeUnsubscribe.Callback data=" + data);
			Services.Get<EventManager>().SendEvent((int)EGameEvents.SEND_UNREQUIP_SKILL_CARD_COMPLETE, true); 
		}

		private static void OnErrorHandled(object userData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.SEND_USE_SKILL_CARD_COMPLETE, false);
		}

		public static int Send(string sku, int position, bool equip)
		{
			RequestParams sendData = new RequestParams
			{
				position = position
			};

			// Only the equip path uses the position body.
			if (equip) {	
				return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, string.Format("cards/{0}/use", sku), sendData, Callback, false);
			} else {
            	Services.Get<HttpRequestManager>().SendDeleteRequest(string.Format("/cards/{0}/use", sku), DeleteCallback, false);
				// The caller gets 0 here rather than a request id.
				return 0;
			}
		}
	}
}
