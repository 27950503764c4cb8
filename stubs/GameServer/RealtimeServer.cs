// Stand-in for the game's servers (which can't be had): the RTA realtime line. A TCP text protocol:
// the client sends "AUTH <product> <session>", "PING" and "QUIT" lines; the server sends JSON lines
// {category, topic, payload} (control/ping with the server time, me, user_status, challenge).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class RealtimeServer : LineServer
    {
        /// <summary>Every message pushed, in order: {userId, category, topic, payload}.</summary>
        public List<JsonObject> Sent { get; } = new List<JsonObject>();

        public RealtimeServer(StandInServer server) : base(server, "GameServer.Rta")
        {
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

        protected override void OnLine(LineConnection connection, string line)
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

        protected override void OnClosed(LineConnection connection)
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
            if (account != null && Running)
            {
                PushStatus(account, new JsonObject { ["online"] = false });
            }
        }
    }
}
