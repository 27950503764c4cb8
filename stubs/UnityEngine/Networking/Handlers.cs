// Stand-in for Unity's UnityEngine.Networking download and upload handlers: they hold the bytes sent and received.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal bool m_Received;
        byte[] m_Data;

        internal virtual void Receive(byte[] data)
        {
            m_Data = data;
            m_Received = true;
        }

        public string text { get { return m_Received ? Encoding.UTF8.GetString(m_Data) : null; } }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    // No image format is decoded: the texture keeps its blank pixels and the received bytes.
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D m_Texture;

        internal override void Receive(byte[] data)
        {
            base.Receive(data);
            m_Texture = new Texture2D(2, 2);
            m_Texture.LoadImage(data);
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            www.CheckDone();
            return (www.downloadHandler as DownloadHandlerTexture)?.m_Texture;
        }
    }

    public class UploadHandler
    {
        internal byte[] m_Data;

        public byte[] data { get { return m_Data; } }
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            m_Data = data ?? new byte[0];
        }
    }
}
