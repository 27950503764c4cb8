/*
 * Sends partial updates for one of the player's own challenges, all posted to challenges/my/{key}
 * with the same callback. Each Send helper fills only the RequestParams fields it names and passes
 * the object to Send, which logs the JSON and posts it. Fields not set keep their defaults: 0 for
 * numbers and an empty string for state and access. SendAccess posts a RequestAccess object
 * instead, whose only field is access. Replies are parsed and logged, and neither success nor a
 * handled error raises an event.
 */
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests {
    public class UpdateChallenge {
        [System.Serializable]
        public class RequestResultData {
            public string name = string.Empty;
            public string description = string.Empty;
        }
        [System.Serializable]
        public class RequestResult {
            public int                  code;
            public RequestResultData    data;
        }
        [System.Serializable]
        public class RequestParams {
            public int teamSize;
            public int arenaId;
            public int mapId;
            public int matchDuration;
            public int team1Bots = 0;
            public int team2Bots = 0;
            public string state = string.Empty;
            public string access = string.Empty;
        }
        [System.Serializable]
        public class RequestAccess {
            public string access = string.Empty;
        }

        static WebRequest.OnComplete mOnSuccess = Callback;
        static HttpRequestError.ErrorCallback mOnHandledError = OnHandledError;

        //---------------------------------------
        public static int Send(string key, RequestParams data) {
            RiDebug.Log(string.Format("[UpdateChallenge] Send. json={0}",Tools.Json.ToJson(data)));
            return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, MakeURL(key), data, mOnSuccess);
        }
        //---------------------------------------
        public static int SendDetails(string key, int map, int duration, int teamSize, int teamBlueBots, int teamRedBots) {
            RiDebug.Log(string.Format("[UpdateChallenge] SendDetails. key={0}. map={1}. duration={2}. teamSize={3}. teamBlueBots={4}. teamRedBots={5}.",key,map,duration,teamSize,teamBlueBots,teamRedBots));
            var data = new RequestParams();
            data.mapId = map;
            data.matchDuration = duration;
            data.teamSize = teamSize;
            data.team1Bots = teamRedBots;//virtual index red(team2)
            data.team2Bots = teamBlueBots;//virtual index blue(team1)
            return Send(key, data);
        }
        //---------------------------------------
        public static int SendTeamSizeAndTeamBots(string key, int teamSize, int teamBlueBots, int teamRedBots) {
            RiDebug.Log(string.Format("[UpdateChallenge] SendTeamSizeAndTeamBots. key={0}. teamSize={1}. teamBlueBots={2}. teamRedBots={3}.",key,teamSize,teamBlueBots,teamRedBots));
            var data = new RequestParams();
            data.teamSize = teamSize;
            data.team1Bots = teamRedBots;
            data.team2Bots = teamBlueBots;
            return Send(key, data);
        }
        //---------------------------------------
        public static int SendMap(string key, int map) {
            RiDebug.Log(string.Format("[UpdateChallenge] SendMap. key={0}. map={1}.",key,map));
            var data = new RequestParams();
            data.mapId = map;
            return Send(key, data);
        }
        //---------------------------------------
        public static int SendDuration(string key, int duration) {
            RiDebug.Log(string.Format("[UpdateChallenge] SendDuration. key={0}. duration={1}.",key,duration));
            var data = new RequestParams();
            data.matchDuration = duration;
            return Send(key, data);
        }
        //---------------------------------------
        public static int SendAccess(string key, bool bPublic) {
            RiDebug.Log(string.Format("[UpdateChallenge] SendAccess. key={0}. public={1}.", key, bPublic));
            var data = new RequestAccess();
            if (bPublic) {
                data.access = "public";
            } else {
                data.access = "private";
            }
            RiDebug.Log(string.Format("[UpdateChallenge] Send. json={0}", Tools.Json.ToJson(data)));
            return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, MakeURL(key), data, mOnSuccess);
        }
        //---------------------------------------
        static void Callback(int id, string data, object userData) {
            RiDebug.Log(string.Format("[UpdateChallenge] .Callback data={0}",data));
            RequestResult retData = null;
            if (HttpRequestError.HandleError(id, data, out retData, mOnHandledError, null))
            {
                return;
            }
        }
        //---------------------------------------
        static void OnHandledError(object userData) {
            RiDebug.Log(string.Format("[UpdateChallenge] OnHandledError"));
        }
        //---------------------------------------
        static string MakeURL(string key) {
            return string.Format("challenges/my/{0}",key);
        }
    }
}
