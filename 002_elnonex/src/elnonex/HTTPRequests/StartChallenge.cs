/*
 * Posts a state change for one of the player's own challenges to challenges/my/{key}. The
 * one-argument Send always requests state "started" and delegates to the two-argument form, which
 * logs the JSON and posts it. A successful reply is parsed and logged and raises no event. Only a
 * handled error raises EVENT_HTTP_CHALLENGE_START_FAILED.
 */
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests {
public class StartChallenge {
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
        public string state = string.Empty;
    }

    static WebRequest.OnComplete mOnSuccess = Callback;
    static HttpRequestError.ErrorCallback mOnHandledError = OnHandledError;

    //---------------------------------------
    public static int Send(string key, RequestParams data) {
        RiDebug.Log(string.Format("[StartChallenge] Send. json={0}",Tools.Json.ToJson(data)));
        return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, MakeURL(key), data, mOnSuccess);
    }
    //---------------------------------------
    public static int Send(string key) {
        RiDebug.Log(string.Format("[StartChallenge] SendCancel. key={0}",key));
        var data = new RequestParams();
        data.state = "started";
        return Send(key, data);
    }
    //---------------------------------------
    static void Callback(int id, string data, object userData) {
        RiDebug.Log(string.Format("[StartChallenge] .Callback data={0}",data));
        RequestResult retData = null;
        if (HttpRequestError.HandleError(id, data, out retData, mOnHandledError, null))
        {
            return;
        }
    }
    //---------------------------------------
    static void OnHandledError(object userData) {
        RiDebug.Log(string.Format("[StartChallenge] OnHandledError"));
        EventManager er = Services.Get<EventManager>();
        er.SendEvent((int)EGameEvents.EVENT_HTTP_CHALLENGE_START_FAILED,null);
    }
    //---------------------------------------
    static string MakeURL(string key) {
        return string.Format("challenges/my/{0}",key);
    }
}
}
