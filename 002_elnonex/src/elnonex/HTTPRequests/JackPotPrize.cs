/*
 * Requests one named app-data entry from the General backend and deserializes it as
 * JackPotPrizeDataRoot. After PostProcess, it publishes the result as OnGetJackPotPrize. Failures
 * raise a separate OnGetJackPotPrizeError event with null.
 */
using UnityEngine;
using ELNONEX.Networking;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class JackPotPrize
	{
        public JackPotPrize()
        {

        }

		public static int Send(string name)
		{
			return Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, 
				string.Format("appdata/data?names={0}", name), Callback);
		}

        private static void Callback(int id, string data, object userData)
        {
            JackPotPrizeDataRoot result;
			if (HttpRequestError.HandleError<JackPotPrizeDataRoot>(id, data, out result, OnErrorHandled))
                return;

			// Runs before listeners receive the object, so they see the post-processed form.
			result.PostProcess();
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.OnGetJackPotPrize, result);
        }

        private static void OnErrorHandled(object userData)
        {
			//data error
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.OnGetJackPotPrizeError, null);
        }
	}
}
