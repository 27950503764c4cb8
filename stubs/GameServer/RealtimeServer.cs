// Stand-in for the game's servers (which can't be had): the RTA realtime line. A TCP text protocol:
// the client sends "AUTH <product> <session>", "PING" and "QUIT" lines; the server sends JSON lines
// {category, topic, payload} (control/ping with the server time, me, user_status, challenge).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public class RealtimeServer
    {
        private readonly StandInServer m_server;
        private TcpListener m_listener;
        private volatile bool m_running;
        private readonly List<LineConnection> m_connections = new List<LineConnection>();

        /// <summary>Every message pushed, in order: {userId, category, topic, payload}.</summary>
        public List<JsonObject> Sent { get; } = new List<JsonObject>();

        public int Port { get; private set; }

        public RealtimeServer(StandInServer server)
        {
            m_server = server;
        }

        public void Start()
        {
            m_listener = new TcpListener(IPAddress.Loopback, 0);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            m_running = true;
            var thread = new Thread(Accept) { IsBackground = true, Name = "GameServer.Rta" };
            thread.Start();
        }

        public void Stop()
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

        public bool IsConnected(long userId)
        {
            lock (m_connections)
            {
                return m_connections.Any(c => c.UserId == userId && !c.IsClosed);
            }
        }

        /// <summary>Frames a message as the client's listener reads it: "MESG <size>" and a newline, then the JSON.</summary>
        static string Frame(string json)
        {
            return "MESG " + json.Length + "\n" + json;
        }

        /// <summary>Sends {category, topic, payload} to every authenticated line of the user.</summary>
        public bool Push(long userId, string category, string topic, JsonNode payload)
        {
            var message = new JsonObject { ["category"] = category, ["topic"] = topic, ["payload"] = payload == null ? null : payload.DeepClone() };
            string line = message.ToJsonString(StandInJson.Options);
            lock (Sent)
            {
                Sent.Add(new JsonObject { ["userId"] = userId, ["category"] = category, ["topic"] = topic, ["payload"] = payload == null ? null : payload.DeepClone() });
            }
            List<LineConnection> targets;
            lock (m_connections)
            {
                targets = m_connections.Where(c => c.UserId == userId && !c.IsClosed).ToList();
            }
            bool sent = false;
            foreach (var connection in targets)
            {
                sent |= connection.Send(Frame(line));
            }
            m_server.Log("rta -> " + userId + " " + category + "/" + topic + (sent ? string.Empty : " (not connected)"));
            return sent;
        }

        /// <summary>Sends a user_status message about a user to the users who follow him or are his friends.</summary>
        public void PushStatus(Account account, JsonObject payload)
        {
            List<long> watchers;
            lock (m_server.State.SyncRoot)
            {
                watchers = m_server.State.Accounts.Values
                    .Where(a => a.UserId != account.UserId && (a.Following.Contains(account.UserId) || a.Friends.Contains(account.UserId)))
                    .Select(a => a.UserId).ToList();
            }
            foreach (long watcher in watchers)
            {
                Push(watcher, "user_status", account.UserId.ToString(), payload);
            }
        }

        private void Accept()
        {
            while (m_running)
            {
                TcpClient client;
                try
                {
                    client = m_listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    break;
                }
                var connection = new LineConnection(client);
                lock (m_connections)
                {
                    m_connections.Add(connection);
                }
                connection.Run(OnLine, OnClosed);
            }
        }

        private void OnLine(LineConnection connection, string line)
        {
            string[] parts = line.Trim().Split(' ');
            string command = parts[0].ToUpperInvariant();
            m_server.Log("rta <- " + (command == "AUTH" ? "AUTH" : line.Trim()));
            switch (command)
            {
                case "AUTH":
                    Authenticate(connection, parts.Length > 2 ? parts[2] : null);
                    break;
                case "PING":
                    JsonNode payload;
                    if (connection.UserId != 0)
                    {
                        payload = JsonValue.Create(GameServerState.Now().ToString());
                    }
                    else
                    {
                        payload = new JsonObject { ["error"] = "not_authenticated" };
                    }
                    connection.Send(Frame(new JsonObject { ["category"] = "control", ["topic"] = "ping", ["payload"] = payload }.ToJsonString(StandInJson.Options)));
                    break;
                case "QUIT":
                    connection.Close();
                    break;
            }
        }

        private void Authenticate(LineConnection connection, string session)
        {
            Account account;
            lock (m_server.State.SyncRoot)
            {
                account = m_server.State.FindBySession(session);
                if (account != null)
                {
                    account.Online = true;
                }
            }
            if (account == null)
            {
                return;
            }
            List<LineConnection> older;
            lock (m_connections)
            {
                older = m_connections.Where(c => c != connection && c.UserId == account.UserId && !c.IsClosed).ToList();
            }
            foreach (var old in older)
            {
                old.Send(Frame(new JsonObject { ["category"] = "control", ["topic"] = "duplicate_connection", ["payload"] = null }.ToJsonString(StandInJson.Options)));
                old.UserId = 0;
                old.Close();
            }
            connection.UserId = account.UserId;
            PushStatus(account, new JsonObject { ["online"] = true });
        }

        private void OnClosed(LineConnection connection)
        {
            lock (m_connections)
            {
                m_connections.Remove(connection);
            }
            if (connection.UserId == 0 || IsConnected(connection.UserId))
            {
                return;
            }
            Account account;
            lock (m_server.State.SyncRoot)
            {
                account = m_server.State.Get(connection.UserId);
                if (account != null)
                {
                    account.Online = false;
                }
            }
            if (account != null && m_running)
            {
                PushStatus(account, new JsonObject { ["online"] = false });
            }
        }
    }
}
