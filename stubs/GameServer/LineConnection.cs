// Stand-in for the game's servers (which can't be had): one TCP connection of the RTA or chat
// stand-in, reading text lines (ended by \n or \r) on its own thread and writing lines ended by \n.
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public class LineConnection
    {
        private readonly TcpClient m_client;
        private readonly NetworkStream m_stream;
        private readonly object m_writeLock = new object();
        private volatile bool m_closed;
        private volatile bool m_reading;

        public long UserId { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public bool IsClosed { get { return m_closed; } }

        /// <summary>Whether a line the peer sent is unread or being answered.</summary>
        public bool IsServing
        {
            get
            {
                try
                {
                    return m_reading || (!m_closed && m_client.Available > 0);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public LineConnection(TcpClient client)
        {
            m_client = client;
            m_client.NoDelay = true;
            m_stream = client.GetStream();
        }

        /// <summary>Reads lines until the peer closes, calling onLine for each non-empty line and
        /// onClosed once at the end.</summary>
        public void Run(Action<LineConnection, string> onLine, Action<LineConnection> onClosed)
        {
            var thread = new Thread(() =>
            {
                var buffer = new byte[4096];
                var line = new StringBuilder();
                var decoder = Encoding.UTF8.GetDecoder();
                var chars = new char[4096];
                try
                {
                    while (!m_closed)
                    {
                        // What the peer sent stays unread (Available) until it is taken, then it is being read.
                        if (!m_client.Client.Poll(100000, SelectMode.SelectRead))
                        {
                            continue;
                        }
                        m_reading = true;
                        int read = m_stream.Read(buffer, 0, buffer.Length);
                        if (read <= 0)
                        {
                            break;
                        }
                        int count = decoder.GetChars(buffer, 0, read, chars, 0);
                        for (int i = 0; i < count; i++)
                        {
                            char c = chars[i];
                            if (c == '\n' || c == '\r')
                            {
                                if (line.Length > 0)
                                {
                                    string text = line.ToString();
                                    line.Clear();
                                    onLine(this, text);
                                }
                            }
                            else
                            {
                                line.Append(c);
                            }
                        }
                        m_reading = false;
                    }
                }
                catch (Exception)
                {
                }
                m_reading = false;
                Close();
                onClosed(this);
            });
            thread.IsBackground = true;
            thread.Name = "GameServer.Line";
            thread.Start();
        }

        public bool Send(string line)
        {
            if (m_closed)
            {
                return false;
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(line + "\n");
                lock (m_writeLock)
                {
                    m_stream.Write(bytes, 0, bytes.Length);
                    m_stream.Flush();
                }
                return true;
            }
            catch (Exception)
            {
                Close();
                return false;
            }
        }

        public void Close()
        {
            if (m_closed)
            {
                return;
            }
            m_closed = true;
            try
            {
                m_client.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
