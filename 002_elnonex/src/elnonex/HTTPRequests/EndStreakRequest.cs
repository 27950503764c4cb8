/*
 * Posts a car unit id to end a match streak on the game backend. When HandleError does not stop
 * the reply, it requests the inventory again through GetInventory.Send.
 */
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	public class EndStreakRequest
	{
		[System.Serializable]
		public class RequestParams
		{
			public int carUnitId;
		}

		private static WebRequest.OnComplete s_OnCompleteCallback = OnEndStreakFinished;

		public static int Send(int carUnitID)
		{
			var parameters = new RequestParams();
			parameters.carUnitId = carUnitID;

			int requestID = Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, "/matches/streak/end", parameters, s_OnCompleteCallback);
			return requestID;
		}

		private static void OnEndStreakFinished(int id, string data, object userData)
		{
			ErrorCodeJson errorCodeJson;
			if (HttpRequestError.HandleError(id, data, out errorCodeJson))
			{
				return;
			}

			GetInventory.Send();
		}
	}
}
