/*
 * Queues, throttles and polls HTTP requests to two backend servers, and holds the user id and
 * session token that go into their headers. SendGet, SendPost and GetTexture build a WebRequest
 * and add it to a waiting list, returning its id, or 0 if it could not be built. OnUpdate, driven
 * by the PostRenderFix event, starts waiting requests up to a cap, watches running ones for
 * timeouts and finishes completed ones. OnAuth fills the session from the AuthSession event,
 * per-request log strings are kept for HttpRequestError's reports, and DELETE calls skip the queue
 * and run as a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.Countly;
using Pathfinding.Serialization.JsonFx;

namespace ELNONEX.HTTPRequests
{
	public class HttpRequestManager
	{
        private const string m_fixedHeaderKey = "Authorization";
        private const string m_fixedSessionKey = "X-Authentication";
        private const string m_clientVersionHeaderKey = "X-Client-Version";

        public const string m_FixedHeaderContentTypeKey = "Content-Type";
        public const string m_FixedHeaderContentType = "application/json";

        internal static float  REQUEST_TIMEOUT_GET = 15;

        public enum ServerBackend
        {
            /// <summary>
            /// General maps to GEN_API_Server and Game to SC_API_Server in SendGet and both
            /// SendPost overloads.
            /// </summary>
            General = 0,
            Game,
        }

        /// <summary>
        /// The base URLs are read from environment variables in the constructor, with fixed
        /// fallbacks when a variable is unset.
        /// </summary>
        private string   GEN_API_Server = string.Empty;
        private string   SC_API_Server = string.Empty;
        private string   FIXED_HEADER_APP_ID = string.Empty;
        public static string SERVER_HOST_NAME;
        public static int SERVER_PVP_PORT;

        /// <summary>
        /// Starts as the string 0 until OnAuth or SetUserId replaces it; OnAuth with null data sets
        /// it to null.
        /// </summary>
        private string m_userId = "0";
        /// <summary>
        /// Empty until authentication; BuildHeaders sends it unchanged, so a request made before
        /// auth carries an empty session header.
        /// </summary>
        private string m_session = string.Empty;

        /// <summary>
        /// Inserted into URLs as /v plus this value, as SendDeleteRequest builds it.
        /// </summary>
        private string API_VERSION = "1";
        /// <summary>
        /// The upper bound on m_InProgressRequests in OnUpdate; further requests stay in
        /// m_waitingRequests.
        /// </summary>
        private int MAX_REQUESTS = 5;
        internal int MAX_RETRY_COUNT = 3;

        /// <summary>
        /// Requests not yet started; OnUpdate takes them from the end of this list, so the most
        /// recently queued request starts first.
        /// </summary>
        private List<WebRequest> m_waitingRequests = new List<WebRequest>();
        private List<WebRequest> m_InProgressRequests = new List<WebRequest>();

        /// <summary>
        /// Keyed by request id, written by the Send methods and read by HttpRequestError when it
        /// reports a server error; in this class only RemoveRequestLog deletes entries.
        /// </summary>
        private Dictionary<int, string> m_requestLogs = new Dictionary<int, string>();
        
        private EventListener    m_listener;
        private bool             m_paused;

        internal int  currentServerIndex;
		/// <summary>
		/// The highest request id queued so far; CancelRequest and GetRequest reject ids above it.
		/// </summary>
		private int  m_requestID;

        public HttpRequestManager()
		{
            GEN_API_Server = System.Environment.GetEnvironmentVariable("GAME_API_URL") ?? "https://api.live.game.example";
            SC_API_Server = System.Environment.GetEnvironmentVariable("GAME_SC_API_URL") ?? "https://sc-api.live.game.example";
            FIXED_HEADER_APP_ID     = "HMACC <APP_ID>";

            m_listener = new EventListener();
			// OnUpdate runs on every PostRenderFix event and is what moves the queues along, so
			// without that event no request starts.
			m_listener.ListenForEvent((int)EGameEvents.PostRenderFix,  OnUpdate, 0);
            m_listener.ListenForEvent((int)EGameEvents.AuthSession, OnAuth, 99);
		}

		static public string GetBucketUrl()
		{
            return System.Environment.GetEnvironmentVariable("GAME_BUCKET_URL") ?? "https://cdn.game.example";
        }
        
        public string Session { get { return m_session; } }

        /////////////////////////////////// Publish functions ///////////////////////////////////

        public void Pause(bool pause = true)
        {
            // Takes effect at the next OnUpdate; pausing cancels nothing, and running requests are
            // checked again once unpaused.
            m_paused = pause;
        }

        /// <summary>
        /// Cancels and disposes every waiting and running request and empties both lists; request
        /// logs, user id and session are kept.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < m_waitingRequests.Count; i++)
            {
                WebRequest wr = m_waitingRequests[i];
                if (wr != null)
                {
                    wr.Cancel();
                    wr.Dispose();
                }
            }
            for (int i = 0; i < m_InProgressRequests.Count; i++)
            {
                WebRequest wr = m_InProgressRequests[i];
                if (wr != null)
                {
                    wr.Cancel();
                    wr.Dispose();
                }
            }
            m_waitingRequests.Clear();
            m_InProgressRequests.Clear(); 
        }

        public string GetUserId()
        {
            return m_userId;
        }

        /// <summary>
        /// Destroys the listener so OnUpdate and OnAuth stop running; the null check makes a repeat
        /// call harmless, though StopListenAuth would then fail on the null listener.
        /// </summary>
        private void OnDestroy()
        {
            if (m_listener != null)
            {
                m_listener.Destroy();
                m_listener = null;
            }
        }

        /////////////////////////////////// Private functions ///////////////////////////////////

        private Dictionary<string, string> BuildHeaders(bool isAuth, bool isJson)
        {
            // Every header set carries the app authorization value and the client version,
            // unity-android- plus CurrentBundleVersion.versionShort. The session header is added
            // only when isAuth is false, and Content-Type only for JSON bodies.
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add(m_fixedHeaderKey, FIXED_HEADER_APP_ID);
            headers.Add(m_clientVersionHeaderKey, "unity-android-" + CurrentBundleVersion.versionShort);
            if(isJson == true)
            {
                headers.Add(m_FixedHeaderContentTypeKey, m_FixedHeaderContentType);
            }
            if (isAuth == false)
            {
                headers.Add(m_fixedSessionKey, m_session);
            }
            return headers;
        }
        
        /// <summary>
        /// Queued like any other request but with no request log; when MakeTexture returns null,
        /// the callback runs at once with id 0 and a null texture, and 0 is returned.
        /// </summary>
        public int GetTexture(string url, WebRequest.OnTextureComplete callback, object userData)
        {
            WebRequest wr = WebRequest.MakeTexture(url, callback, userData);
            if (wr == null)
            {
                if (callback != null)
                {
                    callback(0, null, userData);
                }
                return 0;
            }
            m_requestID = Math.Max(m_requestID, wr.RequestId);
            m_waitingRequests.Add(wr);
            return wr.RequestId;
        }

        /// <summary>
        /// The log stores the URL together with the body serialized by JsonFx, so HttpRequestError
        /// can report what was sent; isAuth true leaves out the session header.
        /// </summary>
        public int SendPost(ServerBackend backend, string endPoint, object jsonData, WebRequest.OnComplete callback, bool isAuth = false, object userData = null)
        {
            WebRequest wr = WebRequest.MakeJsonPost(backend == ServerBackend.Game ? SC_API_Server : GEN_API_Server, API_VERSION, endPoint,
                jsonData,
                BuildHeaders(isAuth, true),
                callback,
                userData);
            // A request that cannot be built calls back synchronously with id 0 and null data
            // before Send returns, so callers cannot assume the callback comes later.
            if (wr == null)
            {
                if (callback != null)
                {
                    callback(0, null, userData);
                }
                return 0;
            }
            SetRequestLog(wr.RequestId, string.Format("Url = {0}, data = {1}", wr.Url, JsonWriter.Serialize(jsonData)));
            m_requestID = Math.Max(m_requestID, wr.RequestId);
            m_waitingRequests.Add(wr);
            return wr.RequestId;
        }

        /// <summary>
        /// Posts with no body and always includes the session header.
        /// </summary>
        public int SendPost(ServerBackend backend, string endPoint, WebRequest.OnComplete callback, object userData = null)
        {
            WebRequest wr = WebRequest.MakeJsonPost(backend == ServerBackend.Game ? SC_API_Server : GEN_API_Server, API_VERSION, endPoint,
                null,
                BuildHeaders(false, true),
                callback,
                userData);
            if (wr == null)
            {
                if (callback != null)
                {
                    callback(0, null, userData);
                }
                return 0;
            }
            SetRequestLog(wr.RequestId, wr.Url);
            m_requestID = Math.Max(m_requestID, wr.RequestId);
            m_waitingRequests.Add(wr);
            return wr.RequestId;
        }

        /// <summary>
        /// No response cache is kept, so a get with useCache goes to the server like any other.
        /// </summary>
        public int SendGet(ServerBackend backend, string endPoint, WebRequest.OnComplete callback, object userData = null, bool needResend = false, bool useCache = false)
        {
            // needResend makes OnUpdate queue a clone if this request times out while the network
            // check passes; GETs carry no Content-Type header.
            WebRequest wr = WebRequest.MakeGet(backend == ServerBackend.Game ? SC_API_Server : GEN_API_Server, API_VERSION, endPoint,
                BuildHeaders(false, false),
                callback,
                userData, needResend);
            if (wr == null)
            {
                if (callback != null)
                {
                    callback(0, null, userData);
                }
                return 0;
            }
            SetRequestLog(wr.RequestId, wr.Url);
            m_requestID = Math.Max(m_requestID, wr.RequestId);
            m_waitingRequests.Add(wr);
            return wr.RequestId;
        }

        public delegate void OnHttpRequestComplete(string data);

        /// <summary>
        /// The DELETE skips the queue, so it gets no request id, no concurrency cap, no pause and
        /// no timeout handling. p_secondUrl selects SC_API_Server, and url is appended straight
        /// after the version segment, so it needs its own leading slash: /items/7 gives the general
        /// server plus /v1/items/7.
        /// </summary>
        public void SendDeleteRequest(string url, OnHttpRequestComplete onReady = null, bool blocker = false, int priority = 0, bool p_secondUrl = false)
        {
            string runUrl = string.Empty;

            if (p_secondUrl)
            {
                runUrl = SC_API_Server + "/v" + API_VERSION;
            }
            else
            {
                runUrl = GEN_API_Server + "/v" + API_VERSION;
            }
            RiEngine.Instance.StartCoroutine(SendDelete(runUrl + url, onReady));
        }

        /// <summary>
        /// Unlike BuildHeaders, this sends the session header only when a session is set and always
        /// sends Content-Type. onReady runs only on success, with the response text; a transport
        /// error is logged and onReady is never called.
        /// </summary>
        private IEnumerator SendDelete(string url, OnHttpRequestComplete onReady = null)
        {
            RiDebug.Log("@@@@@@ SendDelete. url=" + url);

            UnityWebRequest req = UnityWebRequest.Delete(url);
            req.downloadHandler = new DownloadHandlerBuffer();

            req.SetRequestHeader(m_fixedHeaderKey, FIXED_HEADER_APP_ID);
            if (!string.IsNullOrEmpty(m_session))
                req.SetRequestHeader(m_fixedSessionKey, m_session);
            req.SetRequestHeader(m_clientVersionHeaderKey, "unity-android-" + CurrentBundleVersion.versionShort);
            req.SetRequestHeader(m_FixedHeaderContentTypeKey, m_FixedHeaderContentType);

            yield return req.Send();

            if (req.isError)
            {
                RiDebug.LogError(req.error);
            }
            else
            {
                string response = req.downloadHandler.text;

                RiDebug.Log("success code : " + req.responseCode + "\n" + response);

                if (onReady != null)
                    onReady(response);
            }
        }

        /// <summary>
        /// Cancellation reaches only requests that are still waiting, because GetRequest searches
        /// m_waitingRequests alone; an unknown id does nothing.
        /// </summary>
        internal void CancelRequest(int idx)
        {
            // Ids above m_requestID, the highest id queued so far, are rejected.
            if (idx < 0 || idx > m_requestID)
            {
                return;
            }

            WebRequest task = GetRequest(idx);
            if (task != null)
            {
                task.Cancel();
            }
        }

        internal WebRequest GetRequest(int idx)
        {
            if (idx < 0 || idx > m_requestID)
            {
                return null;
            }

            for (int i = 0; i < m_waitingRequests.Count; ++i)
            {
                WebRequest wr = m_waitingRequests[i];
                if (wr != null && wr.RequestId == idx)
                {
                    return wr;
                }
            }

            return null;
        }

        /// <summary>
        /// True while any request is waiting or running; DELETE coroutines are not counted.
        /// </summary>
        public bool IsProcessingRequests()
        {
            return m_waitingRequests.Count > 0 || m_InProgressRequests.Count > 0;
        }
		/////////////////////////////////// Event functions ///////////////////////////////////

        private EventResult OnUpdate(object evtData)
        {
            // Runs once per PostRenderFix event and does all queue work; while paused it returns
            // at once, so nothing starts, times out or finishes.
            if (m_paused)
            {
                return null;
            }

            // Walks the waiting list from the end while fewer than MAX_REQUESTS are running: with
            // 3 running and 4 waiting, the last two queued are sent and moved, and the other two
            // wait for a later update.
            for (int i = m_waitingRequests.Count - 1; m_InProgressRequests.Count < MAX_REQUESTS && i >= 0; --i)
            {
                WebRequest wr = m_waitingRequests[i];

                wr.Send();
                m_waitingRequests.RemoveAt(i);
                m_InProgressRequests.Add(wr);
            }

            // A callback that restarts the game empties the list (Reset); the walk goes on from what is left.
            for (int i = m_InProgressRequests.Count - 1; i >= 0; i = Math.Min(i, m_InProgressRequests.Count) - 1)
            {
                WebRequest wr = m_InProgressRequests[i];
                if (wr == null)
                {
                    m_InProgressRequests.RemoveAt(i);
                    continue;
                }

                if (wr.IsDone() == false)
                {
                    // A request past its time limit is acted on only when the network check
                    // passes; otherwise it keeps waiting and is checked again on the next update.
                    if (wr.IsOverTime() && Tools.Network.CheckNetwork())
                    {
                        // For a resend, a clone joins the waiting list and the original is
                        // cancelled but left in the running list for later passes.
                        if(wr.IsNeedResend)
                        {
                            Debug.LogWarning("Resend : " + wr.Url);
                            m_waitingRequests.Add(wr.Clone());
                            wr.Cancel();
                        }
                        else
                        {
                            // Without resend, the request is cancelled and a timeout popup is
                            // shown whose button raises RestartInit.
                            wr.Cancel();
                            UIEventListener.VoidDelegate errorHandler = () =>
                            {
                                Services.Get<EventManager>().SendEvent((int)EGameEvents.RestartInit);
                            };
                            MainUiManager.Instance.UiCanvas.gameObject.SetActive(true);
                            PopupManager.Instance.CloseLoadingUI();
                            PopupManager.Instance.LoadDialoguePopup(p_popup =>
                                {
                                    p_popup.transform.SetAsLastSibling();
                                    p_popup.SetTitleText(LocalizationManager.Localize((int)TextId.TIME_OUT_TITLE));
                                    p_popup.SetBodyText(LocalizationManager.Localize((int)TextId.TIME_OUT_MSG));
                                    p_popup.SetRightButtonCallback(errorHandler);
                                });
                        }

                        // Every timeout that is acted on, resent or not, is reported to Countly.
                        CountlyNative.SendException("[WebRequest TimeOut] " + wr.GetMessage());
                    }
                    continue;
                }

                // A request with an error is only reported here; Finish still runs for it below.
                if (wr.HasError())
                {
                    CountlyNative.SendException(string.Format("[WebRequest Error] Error:{0},\n{1}",wr.GetError(),wr.GetMessage()));
                }

                wr.Finish();
                // Removed by reference rather than with RemoveAt(i), because Finish can change the
                // list and i may no longer point at wr.
                m_InProgressRequests.Remove(wr);
            }
            return null;
        }

        /// <summary>
        /// Null session data sets both the user id and the session to null; otherwise both come
        /// from the event. Only whether a session exists is logged, never the token itself.
        /// </summary>
        private EventResult OnAuth(object evtData)
        {
            Auth.SessionData authSession = (Auth.SessionData)evtData;
            if (authSession == null)
            {
                m_userId = null;
                m_session = null;
            }
            else
            {
                m_userId = authSession.userId;
                m_session = authSession.sessionToken;

                RiDebug.LogWarningFormat("Session is set: {0}", !string.IsNullOrEmpty(m_session));
            }

            return null;
        }

        /// <summary>
        /// After this, AuthSession events no longer change the session, and SetUserId and
        /// SetSession are the only way left to set them.
        /// </summary>
        public void StopListenAuth()
        {
            m_listener.StopListeningForEvent((int)EGameEvents.AuthSession);
        }

        public void SetUserId(string userId)
        {
            m_userId = userId;
        }

        public void SetSession(string session)
        {
            m_session = session;
        }

        /// <summary>
        /// Disposes and drops waiting requests without calling Cancel, and leaves running requests
        /// alone, unlike Reset.
        /// </summary>
        internal void ClearQueue()
        {
            for (int i = 0; i < m_waitingRequests.Count; ++i)
            {
                WebRequest wr = m_waitingRequests[i];
                if (wr == null)
                {
                    continue;
                }
                wr.Dispose();
                RiDebug.Log(".ClearQueue() Request " + wr.RequestId + " cancelled.");
            }

            m_waitingRequests.Clear();
        }

        /// <summary>
        /// Overwrites any earlier log for the same id.
        /// </summary>
        public void SetRequestLog(int reqId,string log)
        {
            m_requestLogs[reqId] = log;
        }
        public void RemoveRequestLog(int reqId)
        {
            if(m_requestLogs.ContainsKey(reqId))
            {
                m_requestLogs.Remove(reqId);
            }
        }
        /// <summary>
        /// An unknown id gives an empty string, so error reports still format.
        /// </summary>
        public string GetRequestLog(int reqId)
        {
            if (!m_requestLogs.ContainsKey(reqId))
            {
                return string.Empty;
            }
            return m_requestLogs[reqId];
        }
    }
}
