/*
 * Wraps a UnityWebRequest for JSON POST, GET and texture downloads, giving each wrapper an integer
 * id and a callback. A factory method builds the request and applies headers, and Send starts it
 * and records the start time. IsDone and IsOverTime report progress to whoever drives the request,
 * and Finish reports the result and disposes it. Finish treats host-resolution failures and 503
 * responses as connection errors with their own dialog; otherwise it runs the text through
 * RequestChecker before the callback. Clone rebuilds a request with the same URL, body, headers
 * and callback for another attempt.
 */
using System.Collections.Generic;
using System.Text;
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace ELNONEX.HTTPRequests
{
    public class WebRequest
    {
        /// <summary>
        /// Both callback kinds receive the request id and the userData given at creation.
        /// </summary>
        public delegate void OnComplete(int id, string payload, object userData);

        public delegate void OnTextureComplete(int id, Texture texture, object userData);

        /// <summary>
        /// Compared with a difference of Timer.EpocTime values in IsOverTime. GetMessage reports it
        /// divided by 1000 as seconds, so 40*1000 is shown as 40.
        /// </summary>
        private const long TIME_OUT = 40*1000;
        private UnityWebRequest m_request;
        private OnComplete m_callback;
        private OnTextureComplete m_texCallback;
        private int m_reqId;
        private int m_timesRetried;
        private long m_timeStarted;
        private object m_userData;
        private bool m_isTextureRequest;
        private bool m_cancelled;
        private bool m_needResend;
        private Dictionary<string, string> m_headers;
        private static object jsonData;
        /// <summary>
        /// Starts at 1 and advances with every constructor call, so a Clone gets a new id rather
        /// than its source's id.
        /// </summary>
        private static int m_nextReqId = 1;

        private WebRequest(OnComplete callback, object userData)
        {
            m_callback = callback;
            m_userData = userData;
            m_reqId = m_nextReqId;
            m_nextReqId++;
        }

        /// <summary>
        /// Texture requests report through m_texCallback and skip the text handling in Finish.
        /// </summary>
        private WebRequest(OnTextureComplete callback, object userData)
        {
            m_isTextureRequest = true;
            m_texCallback = callback;
            m_userData = userData;
            m_reqId = m_nextReqId;
            m_nextReqId++;
        }

        public int RequestId
        {
            get { return m_reqId; }
        }

        public string Url
        {
            get { return m_request.url; }
        }

        public bool IsNeedResend
        {
            get { return m_needResend; }
        }

        public int TimesRetried
        {
            // Only this setter and Clone change the retry count.
            set { m_timesRetried = value; }
            get { return m_timesRetried; }
        }

        public static WebRequest MakeTexture(string url, OnTextureComplete callback, object userData)
        {
            // GetTexture attaches a texture download handler, which Finish reads through
            // DownloadHandlerTexture.GetContent.
            return new WebRequest(callback, userData) { m_request = UnityWebRequest.GetTexture(url) };
        }

        /// <summary>
        /// Drops both callbacks and marks the request cancelled. The underlying UnityWebRequest is
        /// not aborted, but IsDone now reports true and Finish only disposes it.
        /// </summary>
        public void Cancel()
        {
            m_callback = null;
            m_texCallback = null;
            m_cancelled = true;
        }

        public void Dispose()
        {
            if (m_request != null)
            {
                m_request.Dispose();
            }
        }

        public static WebRequest MakeJsonPost(string server, string apiVer, string endPoint, object json,
            Dictionary<string, string> headers, OnComplete callback, object userData)
        {
            // Example: server "S", apiVer "2" and endPoint "user/login" give "S/v2/user/login".
            var url = string.Format("{0}/v{1}/{2}", server, apiVer, endPoint);

            byte[] bytes = null;
            if (json != null)
            {
                jsonData = json;
                // The body is the object serialized by Tools.Json and encoded as UTF-8.
                bytes = System.Text.Encoding.UTF8.GetBytes(Tools.Json.ToJson(json));

                RiDebug.LogColorFormat("Send Http Post", "#6D00CCFF", "Url: {0}\nJson Data: {1}", url,
                    Tools.Json.ToJson(json));
            }
            else
            {
                RiDebug.LogColorFormat("Send Http Post", "#6D00CCFF", "Url: {0}", url);
            }
            var request = new WebRequest(callback, userData);
            request.m_request = new UnityWebRequest(url, "POST");
            var uploadHandle = new UploadHandlerRaw(bytes);
            uploadHandle.contentType = "application/json";
            request.m_request.uploadHandler = uploadHandle;
            request.m_request.downloadHandler = new DownloadHandlerBuffer();

            request.m_headers = headers;

            // headers must not be null. Each pair is copied onto the request, and the dictionary
            // is kept for Clone and GetMessage.
            foreach (var header in headers)
            {
                request.m_request.SetRequestHeader(header.Key, header.Value);
            }

            // POST requests are never marked for resend, while MakeGet takes the flag from its
            // caller.
            request.m_needResend = false;
            return request;
        }

        public static WebRequest MakeGet(string server, string apiVer, string endPoint,
            Dictionary<string, string> headers, OnComplete callback, object userData, bool needResend)
        {
            var url = string.Format("{0}/v{1}/{2}", server, apiVer, endPoint);
            RiDebug.LogColorFormat("Send Http Get", "#6D00CCFF", "Url: {0}", url);

            var request = new WebRequest(callback, userData);
            request.m_request = UnityWebRequest.Get(url);
            request.m_headers = headers;
            foreach (var header in headers)
            {
                request.m_request.SetRequestHeader(header.Key, header.Value);
            }
            request.m_needResend = needResend;
            return request;
        }

        /// <summary>
        /// An upload handler marks a POST, whose body bytes and content type are copied into a new
        /// request; anything else becomes a GET of the same URL. The callback, userData, headers,
        /// resend flag and retry count carry over, and the id is a new one from the counter.
        /// </summary>
        public WebRequest Clone()
        {
            var obj = new WebRequest(m_callback, m_userData);
            if (m_request.uploadHandler != null)
            {
                obj.m_request = new UnityWebRequest(Url, "POST");
                var uploadHandle = new UploadHandlerRaw(m_request.uploadHandler.data);
                uploadHandle.contentType = m_request.uploadHandler.contentType;
                obj.m_request.uploadHandler = uploadHandle;
                obj.m_request.downloadHandler = new DownloadHandlerBuffer();
            }
            else
            {
                obj.m_request = UnityWebRequest.Get(Url);
            }

            foreach (var header in m_headers)
            {
                obj.m_request.SetRequestHeader(header.Key, header.Value);
            }

            obj.m_headers = m_headers;
            obj.m_needResend = m_needResend;
            obj.m_timesRetried = m_timesRetried;
            return obj;
        }

        public void Send()
        {
            m_request.Send();
            // The clock starts after Send, so IsOverTime measures from dispatch.
            m_timeStarted = Timer.EpocTime();
        }

        public bool IsOverTime()
        {
            var curTime = Timer.EpocTime();
            // True once more than TIME_OUT has passed since Send.
            if (curTime - m_timeStarted > TIME_OUT)
            {
                return true;
            }
            return false;
        }

        public bool IsDone()
        {
            // A cancelled request counts as done at once, so it can be finished without waiting on
            // the network.
            return m_request.isDone || m_cancelled;
        }

        public bool HasError()
        {
            return m_request.isError;
        }

        public string GetError()
        {
            return m_request.error;
        }

        /// <summary>
        /// Cancelled requests are only disposed. Texture requests call back with null on error.
        /// Text requests first check for a connection failure, which shows a dialog instead of
        /// calling back; otherwise the text goes through RequestChecker and then to the callback.
        /// Every path disposes the UnityWebRequest.
        /// </summary>
        public void Finish()
        {
            if (m_cancelled)
            {
                Dispose();
                return;
            }

            if (m_isTextureRequest)
            {
                Texture tex = null;
                if (!m_request.isError)
                {
                    tex = DownloadHandlerTexture.GetContent(m_request);
                }

                if (m_texCallback != null)
                {
                    m_texCallback(m_reqId, tex, m_userData);
                }
                m_request.Dispose();
                return;
            }
            else
            {
                string text = null;
                // A missing handler or missing text leaves text null, and null is still passed on
                // below.
                if (m_request.downloadHandler != null && m_request.downloadHandler.text != null)
                {
                    text = m_request.downloadHandler.text;
                }
                else
                {
                    RiDebug.LogWarning("Unity webrequest screwed up, no text given" + m_request.responseCode);
                }

                int errorId = -1;

                // Only this exact error string or HTTP 503 selects message 111. Any other error,
                // including other status codes, falls through to the callback path with whatever
                // text arrived.
                if (m_request.error == "Cannot resolve destination host" || m_request.responseCode == 503)
                {
                    errorId = 111;
                }

                if (errorId != -1)
                {
                    var errorMessage = LocalizationManager.Localize(errorId) + "[" + m_request.responseCode + "]";
                    // The dialog's right button sends Http_ClearResendQueue.
                    UIEventListener.VoidDelegate Func = delegate
                    {
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.Http_ClearResendQueue, null);
                    };

                    // The UI canvas is switched on and the loading UI closed so the dialog can be
                    // seen.
                    MainUiManager.Instance.UiCanvas.gameObject.SetActive(true);
                    PopupManager.Instance.CloseLoadingUI();
                    PopupManager.Instance.LoadDialoguePopup(
                        delegate(DialoguePopup p_popup)
                        {
                            p_popup.transform.SetAsLastSibling();
                            p_popup.SetTitleText(LocalizationManager.Localize(110));
                            p_popup.SetBodyText(errorMessage);
                            p_popup.SetRightButtonCallback(Func);
                        }, false);

                    m_request.Dispose();
                    return;
                }

                try
                {
                    // When NeedUpdating returns true, the callback is not called and the request
                    // log entry stays.
                    if (RequestChecker.NeedUpdating(text))
                    {
                    }
                    else if (m_callback != null)
                    {
                        m_callback(m_reqId, text, m_userData);
                        // The log entry is removed only after the callback returns without
                        // throwing.
                        Services.Get<HttpRequestManager>().RemoveRequestLog(m_reqId);
                    }
                }
                catch (System.Exception e)
                {
                    // Exceptions from the check or the callback are logged and swallowed, so the
                    // disposal below still happens.
                    RiDebug.LogException(e);
                }
            }


            m_request.Dispose();
        }

        /// <summary>
        /// Builds a diagnostic text with the URL, the body from jsonData, the resend flag, the
        /// headers, the timeout and the retry count, plus the current stack trace. The format
        /// string places argument 6, the retry count, before argument 5, the stack trace.
        /// </summary>
        public string GetMessage()
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (m_headers != null)
            {
                foreach (var header in m_headers)
                {
                    stringBuilder.Append(string.Format("Headers key:{0}, value:{1}\n", header.Key, header.Value));
                }
            }

            var data = string.Empty;
            if (jsonData != null)
            {
                data = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(jsonData);
            }

            return string.Format("Url:{0}\nData:{1},\nIsNeedResend:{2},\nHeaders:{3},\nTmeOut(s):{4},\nRetriedTimes:{6},\n\nStackTrace:{5}",
                m_request.url, data, m_needResend, stringBuilder.ToString(), TIME_OUT / 1000, System.Environment.StackTrace, m_timesRetried);
        }
    }
}
