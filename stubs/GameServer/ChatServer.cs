// Stand-in for the game's servers (which can't be had): the chat line, a small IRC server. It
// registers a client (NOTICE, NICK, PING/PONG, USER, MODE), answers JOIN and PART, relays PRIVMSG
// to a channel's other members or to one nick, and keeps each channel's history (texts in Base64, as the client reads them) for chat/{channel}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class ChatServer : LineServer
    {
        private readonly Dictionary<string, HashSet<LineConnection>> m_channels = new Dictionary<string, HashSet<LineConnection>>();

        /// <summary>The name the server gives itself in its own messages (the client tells server
        /// messages by this prefix).</summary>
        public string ServerName { get; set; } = "irc.chat-server.example";

        public ChatServer(StandInServer server) : base(server, "GameServer.Chat")
        {
        }

        public override void Stop()
        {
            base.Stop();
            lock (m_connections)
            {
                m_channels.Clear();
            }
        }

        protected override void OnAccepted(LineConnection connection)
        {
            connection.Send(":" + ServerName + " NOTICE * :*** Found your hostname");
        }

        /// <summary>The nicks in a channel (without the leading #).</summary>
        public List<string> Members(string channel)
        {
            lock (m_connections)
            {
                HashSet<LineConnection> members;
                return m_channels.TryGetValue(channel, out members) ? members.Select(m => m.Name).ToList() : new List<string>();
            }
        }

        private string Prefix(LineConnection connection)
        {
            return ":" + connection.Name + "!" + connection.Name + "@" + StandInServer.Host;
        }

        protected override void OnLine(LineConnection connection, string line)
        {
            m_server.Log("chat <- " + line);
            string command = line;
            string rest = string.Empty;
            int space = line.IndexOf(' ');
            if (space >= 0)
            {
                command = line.Substring(0, space);
                rest = line.Substring(space + 1);
            }
            // Commands outside this switch get no reply here, while an IRC server answers an
            // unknown command with 421 ERR_UNKNOWNCOMMAND.
            switch (command.ToUpperInvariant())
            {
                case "NICK":
                    connection.Name = rest.Trim();
                    connection.Tag = "ping-" + m_server.State.NewId();
                    connection.Send("PING :" + connection.Tag);
                    break;
                case "USER":
                    if (connection.Name != null)
                    {
                        // Registration ends with this MODE line alone; an RFC 2812 server sends
                        // the 001 RPL_WELCOME replies once NICK and USER complete it.
                        connection.Send(":" + connection.Name + " MODE " + connection.Name + " :+iwx");
                    }
                    break;
                case "PING":
                    connection.Send(":" + ServerName + " PONG " + ServerName + " " + rest);
                    break;
                case "JOIN":
                    foreach (string name in rest.Trim().Split(','))
                    {
                        Join(connection, name.Trim().TrimStart('#'));
                    }
                    break;
                case "PART":
                    Part(connection, rest.Trim().Split(' ')[0].TrimStart('#'));
                    break;
                case "PRIVMSG":
                    PrivateMessage(connection, rest);
                    break;
                case "QUIT":
                    // No QUIT line goes to the users sharing a channel with this client, as IRC
                    // relays one.
                    connection.Close();
                    break;
            }
        }

        private void Join(LineConnection connection, string channel)
        {
            List<LineConnection> members;
            lock (m_connections)
            {
                HashSet<LineConnection> set;
                if (!m_channels.TryGetValue(channel, out set))
                {
                    set = new HashSet<LineConnection>();
                    m_channels[channel] = set;
                }
                set.Add(connection);
                members = set.ToList();
            }
            // After the JOIN echo an IRC server also sends the topic and the 353/366 names list;
            // this one sends neither.
            string message = Prefix(connection) + " JOIN :#" + channel;
            foreach (var member in members)
            {
                member.Send(message);
            }
        }

        private void Part(LineConnection connection, string channel)
        {
            List<LineConnection> members;
            lock (m_connections)
            {
                HashSet<LineConnection> set;
                if (!m_channels.TryGetValue(channel, out set) || !set.Contains(connection))
                {
                    // Parting a channel the client is not in is ignored here, where IRC answers
                    // 442 ERR_NOTONCHANNEL.
                    return;
                }
                members = set.ToList();
                set.Remove(connection);
            }
            string message = Prefix(connection) + " PART #" + channel;
            foreach (var member in members)
            {
                member.Send(message);
            }
        }

        private void PrivateMessage(LineConnection connection, string rest)
        {
            int space = rest.IndexOf(' ');
            if (space < 0)
            {
                return;
            }
            string target = rest.Substring(0, space);
            string text = rest.Substring(space + 1);
            if (text.StartsWith(":"))
            {
                text = text.Substring(1);
            }
            string message = Prefix(connection) + " PRIVMSG " + target + " :" + text;
            List<LineConnection> receivers;
            lock (m_connections)
            {
                if (target.StartsWith("#"))
                {
                    HashSet<LineConnection> set;
                    receivers = m_channels.TryGetValue(target.Substring(1), out set) ? set.Where(c => c != connection).ToList() : new List<LineConnection>();
                }
                else
                {
                    // A nick no one holds gets no reply here, where IRC answers 401
                    // ERR_NOSUCHNICK.
                    receivers = m_connections.Where(c => c.Name == target).ToList();
                }
            }
            if (target.StartsWith("#"))
            {
                lock (m_server.State.SyncRoot)
                {
                    List<JsonObject> history;
                    if (!m_server.State.ChatHistory.TryGetValue(target.Substring(1), out history))
                    {
                        history = new List<JsonObject>();
                        m_server.State.ChatHistory[target.Substring(1)] = history;
                    }
                    history.Add(new JsonObject { ["sender"] = connection.Name, ["text"] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text)), ["Timestamp"] = GameServerState.Now() });
                }
            }
            foreach (var receiver in receivers)
            {
                receiver.Send(message);
            }
        }

        protected override void OnClosed(LineConnection connection)
        {
            lock (m_connections)
            {
                m_connections.Remove(connection);
                foreach (var set in m_channels.Values)
                {
                    set.Remove(connection);
                }
            }
        }
    }
}
