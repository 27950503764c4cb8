// Stand-in for the game's servers (which can't be had): a TCP server of text lines on loopback, the part the RTA
// realtime line and the chat line share (listen on a free port, accept connections, close them all on stop).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public abstract class LineServer
    {
        protected readonly StandInServer m_server;
        private readonly string m_threadName;
        private TcpListener m_listener;
        private volatile bool m_running;
        private volatile bool m_accepting;
        protected readonly List<LineConnection> m_connections = new List<LineConnection>();

        public int Port { get; private set; }

        protected bool Running
        {
            get { return m_running; }
        }

        protected LineServer(StandInServer server, string threadName)
        {
            m_server = server;
            m_threadName = threadName;
        }

        public void Start()
        {
            m_listener = new TcpListener(IPAddress.Loopback, 0);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            m_running = true;
            var thread = new Thread(Accept) { IsBackground = true, Name = m_threadName };
            thread.Start();
            // The client's frames wait while a connection or a line it sent is not yet served, as a device's frames
            // would take their time meanwhile.
            UnityEngine.EngineRuntime.AddPendingWork(IsServing);
        }

        private bool IsServing()
        {
            try
            {
                lock (m_connections)
                {
                    return m_running && (m_accepting || m_listener.Pending() || m_connections.Exists(connection => connection.IsServing));
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public virtual void Stop()
        {
            m_running = false;
            try
            {
                m_listener.Stop();
            }
            catch (Exception)
            {
            }
            lock (m_connections)
            {
                foreach (var connection in m_connections)
                {
                    connection.Close();
                }
                m_connections.Clear();
            }
        }

        private void Accept()
        {
            while (m_running)
            {
                TcpClient client;
                try
                {
                    // The connection waits in the backlog (Pending) until it is taken, then it is being accepted.
                    if (!m_listener.Server.Poll(100000, SelectMode.SelectRead))
                    {
                        continue;
                    }
                    m_accepting = true;
                    client = m_listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    m_accepting = false;
                    break;
                }
                var connection = new LineConnection(client);
                lock (m_connections)
                {
                    m_connections.Add(connection);
                }
                connection.Run(OnLine, OnClosed);
                OnAccepted(connection);
                m_accepting = false;
            }
        }

        protected virtual void OnAccepted(LineConnection connection)
        {
        }

        protected abstract void OnLine(LineConnection connection, string line);

        protected abstract void OnClosed(LineConnection connection);
    }
}
