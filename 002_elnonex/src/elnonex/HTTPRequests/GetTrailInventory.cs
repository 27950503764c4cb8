/*
 * Fetches all vehicle-part inventory items with owner data from the general backend,
 * post-processes the returned GarageData and broadcasts it as Network_GotTrailInventory; errors
 * broadcast Network_TrailError with no data.
 */
using System;

using ELNONEX.Event;

namespace ELNONEX.HTTPRequests
{
	public class GetTrailInventory
	{
		[Serializable]
		public class ResponseData
		{
			public int code;
			public GarageData data;
		};

		private static WebRequest.OnComplete m_webCallback;
		private static HttpRequestError.ErrorCallback m_errorCallback;

		public static int Send()
		{
			// The query filters items by the Category:VehiclePart tag and includes owner data.
			return Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, "inventory/all?tags=Category:VehiclePart&includeOwnerData=1", Callback, null, true);
		}

		static void Callback(int id, string data, object userData)
		{
			ResponseData dataRoot;
			if (HttpRequestError.HandleError(id, data, out dataRoot, OnErrorHandled))
			{
				return;
			}

			// PostProcess runs before the event so listeners get processed data.
			dataRoot.data.PostProcess();
			Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Network_GotTrailInventory, dataRoot.data);
		}

		static void OnErrorHandled(object userData)
		{
			Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Network_TrailError, null);
		}

	}
}
