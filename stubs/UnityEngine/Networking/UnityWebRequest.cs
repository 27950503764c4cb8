// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: a real HTTP request through HttpTransfer
// (HttpClient); Send gives an operation a coroutine can yield, and isDone is polled by the frames. isError tells of
// a system error only; an HTTP error status shows in responseCode (and error).
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        HttpTransfer m_Transfer;
        DownloadHandler m_DownloadHandler;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool isDone { get { return CheckDone(); } }
        public bool isError { get { return isDone && m_Transfer.Error != null; } }
        public long responseCode { get { return isDone ? m_Transfer.ResponseCode : 0; } }

        public DownloadHandler downloadHandler
        {
            get
            {
                CheckDone();
                return m_DownloadHandler;
            }
            set { m_DownloadHandler = value; }
        }

        public string error
        {
            get
            {
                if (!isDone)
                    return null;
                if (m_Transfer.Error != null)
                    return m_Transfer.Error;
                if (m_Transfer.ResponseCode >= 400)
                    return "HTTP/1.1 " + m_Transfer.ResponseCode + " " + m_Transfer.ReasonPhrase;
                return null;
            }
        }

        public void SetRequestHeader(string name, string value)
        {
            m_Headers[name] = value;
        }

        public AsyncOperation Send()
        {
            // A second Send here starts no new request and returns another operation on the same
            // transfer, whereas Unity throws when a request is sent twice.
            if (m_Transfer == null)
            {
                m_Transfer = new HttpTransfer();
                Dictionary<string, string> headers = new Dictionary<string, string>();
                string contentType = uploadHandler?.contentType;
                foreach (KeyValuePair<string, string> header in m_Headers)
                {
                    if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && uploadHandler != null)
                        contentType = header.Value;
                    else
                        headers[header.Key] = header.Value;
                }
                m_Transfer.Start(url, method, uploadHandler?.data, contentType, headers);
            }
            return new UnityWebRequestAsyncOperation(this);
        }

        // Hands the received bytes to the download handler once the transfer is done.
        internal bool CheckDone()
        {
            if (m_Transfer == null || !m_Transfer.IsDone)
                return false;
            if (m_DownloadHandler != null && !m_DownloadHandler.m_Received)
                m_DownloadHandler.Receive(m_Transfer.Data);
            return true;
        }

        public void Dispose()
        {
            if (m_Transfer != null && !m_Transfer.IsDone)
                m_Transfer.Abort();
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Delete(string uri)
        {
            return new UnityWebRequest(uri, "DELETE");
        }

        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest m_Request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            m_Request = request;
        }

        internal override bool CheckDone()
        {
            return m_Request.CheckDone();
        }
    }
}
