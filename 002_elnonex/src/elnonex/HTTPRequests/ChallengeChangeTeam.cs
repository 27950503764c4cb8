/*
 * Posts caller-built team updates for the challenge identified by key to challenges/players/{key}
 * on the game backend. The caller fills RequestParams, where each RequestUpdate names a user, a
 * team and whether to dismiss that user. Callback only logs the raw reply.
 */
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class ChallengeChangeTeam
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
        
        public static int Send(string key, RequestParams data)
        {
            RiDebug.Log($"@@@@@@ ChangeTeamChallenge.Send. key={key}. data={Tools.Json.ToJson(data)}.");
            return Services.Get<HttpRequestManager>().SendPost(
                HttpRequestManager.ServerBackend.Game, $"challenges/players/{key}", data, Callback, false);
        }

        private static void Callback(int id, string data, object userData)
        {
            RiDebug.Log($"@@@@@@ ChangeTeamChallenge.Callback data={data}");
        }
        
        private static void OnHandledError(object userData)
        {
            RiDebug.Log($"@@@@@@ ChangeTeamChallenge.OnHandledError");
        }
    }
}
