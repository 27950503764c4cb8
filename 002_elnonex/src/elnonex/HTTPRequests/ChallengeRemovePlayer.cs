/*
 * Removes one player from the challenge identified by key. It posts a single update with dismiss
 * set to challenges/players/{key}, the same endpoint that team changes use. Callback only logs the
 * reply.
 */
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class ChallengeRemovePlayer
    {
        [System.Serializable]
        public class RequestParams
        {
            public RequestUpdate[] updates;
        }

        [System.Serializable]
        public class RequestUpdate
        {
            public bool dismiss;
            public string team;
            public long userId;
        }
        
        public static int Send(string key, long userId)
        {
            RiDebug.Log($"@@@@@@ ChallengeRemovePlayer.Send. key={key}. userId={userId}.");
            // Only userId and dismiss are set and team stays null; the update is sent as a
            // one-element array.
            var update = new RequestUpdate();
            update.userId = userId;
            update.dismiss = true;
            var data = new RequestParams();
            data.updates = new RequestUpdate[1];
            data.updates[0] = update;
            return Services.Get<HttpRequestManager>().SendPost(
                HttpRequestManager.ServerBackend.Game, $"challenges/players/{key}", data, Callback, false);
        }

        private static void Callback(int id, string data, object userData)
        {
            RiDebug.Log($"@@@@@@ ChallengeRemovePlayer.Callback data={data}");
        }
        
        private static void OnHandledError(object userData)
        {
            RiDebug.Log($"@@@@@@ ChallengeRemovePlayer.OnHandledError");
        }
    }
}
