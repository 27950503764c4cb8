// Stand-in for Unity's UnityEngine.WWW and WWWForm: a real HTTP (or file://) download through HttpTransfer; a
// coroutine may yield it until done. Its asset bundle is a stand-in bundle opened from the downloaded bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpTransfer m_Transfer = new HttpTransfer();
        readonly string m_Url;
        AssetBundle m_Bundle;

        public WWW(string url)
        {
            m_Url = url;
            m_Transfer.Start(url, "GET", null, null, null);
        }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc)
        {
            return new WWW(url);
        }

        public override bool keepWaiting
        {
            get { return !m_Transfer.IsDone; }
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return m_Transfer.IsDone; } }
        public float progress { get { return m_Transfer.IsDone ? 1f : 0f; } }
        public float uploadProgress { get { return m_Transfer.UploadDone ? 1f : 0f; } }
        public int size { get { return m_Transfer.IsDone ? m_Transfer.Data.Length : 0; } }
        public byte[] bytes { get { return m_Transfer.IsDone ? m_Transfer.Data : new byte[0]; } }
        public string text { get { return m_Transfer.IsDone ? Encoding.UTF8.GetString(m_Transfer.Data) : ""; } }

        // A system error, or the status line of an HTTP error.
        public string error
        {
            get
            {
                if (!m_Transfer.IsDone)
                    return null;
                if (m_Transfer.Error != null)
                    return m_Transfer.Error;
                if (m_Transfer.ResponseCode >= 400)
                    return m_Transfer.ResponseCode + " " + m_Transfer.ReasonPhrase;
                return null;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (m_Bundle == null && m_Transfer.IsDone && error == null)
                    m_Bundle = AssetBundle.Open(Path.GetFileName(Uri.TryCreate(m_Url, UriKind.Absolute, out Uri uri) ? uri.AbsolutePath : m_Url), m_Transfer.Data);
                return m_Bundle;
            }
        }

        public void Dispose()
        {
            if (!m_Transfer.IsDone)
                m_Transfer.Abort();
        }

        // Form encoding: spaces become '+', other reserved bytes %XX.
        public static string EscapeURL(string s)
        {
            return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
        }
    }

    // Holds the files added to a form; the stand-in services it is handed to read them.
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, byte[]>> m_Files = new List<KeyValuePair<string, byte[]>>();

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Files.Add(new KeyValuePair<string, byte[]>(fieldName, contents ?? new byte[0]));
        }
    }
}
