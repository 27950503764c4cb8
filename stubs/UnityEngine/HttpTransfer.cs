// Part of the Unity stand-in: one HTTP transfer for WWW and UnityWebRequest, run for real through HttpClient on a
// worker; the frames poll IsDone. file:// addresses are read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal sealed class HttpTransfer
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        int m_StartFrame;

        public long ResponseCode;
        public byte[] Data = new byte[0];
        public string Error;            // a system error (no connection, no host, aborted)
        public string ReasonPhrase = "";
        public volatile bool UploadDone;

        // As in Unity, a request is not seen done in the frame that started it, however fast the worker is.
        public bool IsDone
        {
            get { return m_Done && Time.frameCount != m_StartFrame; }
        }

        public void Start(string url, string method, byte[] body, string contentType, Dictionary<string, string> headers)
        {
            m_StartFrame = Time.frameCount;
            Task task = Task.Run(() => Run(url, method, body, contentType, headers));
            EngineRuntime.AddPendingTask(task);
        }

        public void Abort()
        {
            m_Cancel.Cancel();
        }

        async Task Run(string url, string method, byte[] body, string contentType, Dictionary<string, string> headers)
        {
            try
            {
                if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                    if (File.Exists(path))
                    {
                        Data = File.ReadAllBytes(path);
                        ResponseCode = 200;
                    }
                    else
                        Error = "Cannot open file " + path;
                    return;
                }
                using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                        if (!string.IsNullOrEmpty(contentType))
                            request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    if (headers != null)
                        foreach (KeyValuePair<string, string> header in headers)
                            if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                                request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    // UploadDone turns true before the request is sent, not as the body goes out,
                    // as Unity's upload progress does.
                    UploadDone = true;
                    using (HttpResponseMessage response = await s_Client.SendAsync(request, m_Cancel.Token).ConfigureAwait(false))
                    {
                        ResponseCode = (long)response.StatusCode;
                        ReasonPhrase = response.ReasonPhrase ?? "";
                        Data = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token).ConfigureAwait(false);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Error = "Request aborted";
            }
            catch (HttpRequestException e)
            {
                Error = e.InnerException is System.Net.Sockets.SocketException socket && socket.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound
                    ? "Cannot resolve destination host"
                    : "Cannot connect to destination host";
            }
            catch (Exception e)
            {
                Error = e.Message;
            }
            finally
            {
                UploadDone = true;
                m_Done = true;
            }
        }
    }
}
