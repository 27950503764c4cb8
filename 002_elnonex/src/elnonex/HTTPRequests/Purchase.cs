/*
 * Exchanges one currency for the other with a POST to economy/purchase and applies the result to
 * the local player. Send sets pay_with and product from the Type. It also passes the Type as user
 * data, which comes back in Callback and OnErrorHandled to choose the branch and the event. On
 * success, the cost the server reports is subtracted from the paid currency and purchased is added
 * to the received one. OnPlayerPurchase then fires, followed by the success event for that
 * direction.
 */
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;
using System;
using UnityEngine;

namespace ELNONEX.HTTPRequests
{
	/// <summary>
	/// Responsible for sending POST request on purchase.
	/// </summary>
	public class Purchase
	{
		[Serializable]
		public class RequestParams
		{
			public string pay_with;

			public string product;

            public string platform;

			/// <summary>
			/// The requested quantity. The balance changes applied in Callback come from the
			/// reply's cost and purchased, not from this value.
			/// </summary>
			public int amount;
		}

        public enum Type
        {
            HardToSoft,
            SoftToHard
        };

		private static WebRequest.OnComplete s_onComplete = Callback;

		private static HttpRequestError.ErrorCallback s_errorCallback = OnErrorHandled;

        public static int Send(int amount, Type type)
        {
			RequestParams jsonData = new RequestParams();
			jsonData.amount = amount;
            // SoftToHard sends pay_with soft_currency and product hard_currency; HardToSoft swaps
            // them. Callback treats gold as the hard currency and coins as the soft one.
            jsonData.pay_with = type == Type.SoftToHard ? "soft_currency" : "hard_currency";
            jsonData.product = type == Type.SoftToHard ? "hard_currency" : "soft_currency";
            jsonData.platform = "android";

			HttpRequestManager httpRequestManager = Services.Get<HttpRequestManager>();
            return httpRequestManager.SendPost(HttpRequestManager.ServerBackend.Game, "economy/purchase", jsonData, s_onComplete, false, type);
		}

		private static void Callback(int id, string data, object userData)
		{
            // userData must be the Type that Send passed. A null value makes this cast throw.
            Type type = (Type)userData;

			BillExchangeCoinDataRoot jsonReponse;
			if (HttpRequestError.HandleError(id, data, out jsonReponse, s_errorCallback, type))
			{
				return;
			}

			if (type == Type.HardToSoft)
			{
                PlayerManager playerManager = Services.Get<PlayerManager>();
                // Negating cost turns it into a debit. For example, cost 10 and purchased 1000
                // remove 10 gold and add 1000 coins.
                playerManager.GetLocalPlayer().AddGold(-jsonReponse.data.cost, "exchange", "0", true);
                playerManager.GetLocalPlayer().AddCoin(jsonReponse.data.purchased, "exchange", "0", true);

                CountlyService countlyService = Services.Get<CountlyService>();
                // Analytics are sent only for the HardToSoft direction.
                countlyService.SendGoldPlayerPaid("purchase", jsonReponse.data.cost);
                countlyService.SendCoinPlayerGot("purchase", jsonReponse.data.purchased);
			}
            else
            {
                PlayerManager playerManager = Services.Get<PlayerManager>();
                playerManager.GetLocalPlayer().AddCoin(-jsonReponse.data.cost, "exchange", "0", true);
                playerManager.GetLocalPlayer().AddGold(jsonReponse.data.purchased, "exchange", "0", true);
            }

			var eventManager = Services.Get<EventManager>();
			eventManager.SendEvent(EGameEvents.OnPlayerPurchase, null);

            if (type == Type.HardToSoft)
            {
                // The parsed reply is attached so listeners can read cost and purchased.
                eventManager.SendEvent(EGameEvents.OnPurchaseCoinsSucceed, jsonReponse);
            }
            else
            {
                eventManager.SendEvent(EGameEvents.OnPurchaseGoldsSucceed, jsonReponse);
            }
		}

		private static void OnErrorHandled(object userData)
		{
            Type type = (Type)userData;
			EventManager eventManager = Services.Get<EventManager>();
            if (type == Type.HardToSoft)
            {
                // Failure reuses the success event with a null payload. Listeners have to treat
                // null as a failed purchase.
                eventManager.SendEvent(EGameEvents.OnPurchaseCoinsSucceed, null);
            }
            else
            {
                eventManager.SendEvent(EGameEvents.OnPurchaseGoldsSucceed, null);
            }
		}
	}
}
