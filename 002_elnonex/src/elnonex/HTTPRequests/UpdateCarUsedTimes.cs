/*
 * Posts to matches/cars/{carid} on the Game backend; carid 5 gives "matches/cars/5". The reply is
 * only checked for errors. Nothing is published, and the caller gets only the request id.
 */
using ELNONEX.Networking;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class UpdateCarUsedTimes
    {
        public UpdateCarUsedTimes()
        {
        }

        public static int Send(int carid)
        {
            return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, string.Format("matches/cars/{0}", carid), Callback);
        }

        private static void Callback(int id, string data, object userData)
        {
            HttpRequestError.HandleError(id, data);
        }
    }
}
