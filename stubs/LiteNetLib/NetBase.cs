// Stand-in for LiteNetLib (older API): the part NetServer and NetClient share, a small working
// replacement over a UDP socket bound on loopback. A background thread receives datagrams, answers
// connects, pings, acknowledges and resends reliable packets; the listener callbacks wait in a
// queue until PollEvents delivers them on the caller's thread.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LiteNetLib.Utils;

namespace LiteNetLib
{
    public abstract class NetBase
    {
        /// <summary>
        /// The connect retry interval, the number of connect tries, the ping interval and the
        /// disconnect timeout are fixed here at 500 ms, 10 tries, 1000 ms and 5000 ms. LiteNetLib
        /// instead lets the caller set its ping interval and disconnect timeout as properties.
        /// </summary>
        const int CONNECT_ATTEMPT_INTERVAL = 500;
        const int MAX_CONNECT_ATTEMPTS = 10;
        const int PING_INTERVAL = 1000;
        const int DISCONNECT_TIMEOUT = 5000;
        const int HEADER_SIZE = 5;

        internal readonly object m_lock = new object();
        readonly INetEventListener m_listener;
        readonly string m_connectionKey;
        readonly int m_maxPeers;
        readonly Dictionary<IPEndPoint, NetPeer> m_peers = new Dictionary<IPEndPoint, NetPeer>();
        readonly Queue<Action> m_events = new Queue<Action>();
        readonly List<KeyValuePair<long, KeyValuePair<IPEndPoint, byte[]>>> m_delayed = new List<KeyValuePair<long, KeyValuePair<IPEndPoint, byte[]>>>();
        readonly System.Random m_random = new System.Random();
        readonly Stopwatch m_clock = Stopwatch.StartNew();
        Socket m_socket;
        Thread m_thread;
        volatile bool m_running;

        internal NetBase(INetEventListener listener, string connectionKey, int maxPeers)
        {
            m_listener = listener;
            m_connectionKey = connectionKey ?? string.Empty;
            m_maxPeers = maxPeers;
            UpdateTime = 15;
            ReliableResendTime = 100;
        }

        /// <summary>
        /// In this stub NatPunchEnabled is only stored and never read, so no NAT punch-through ever
        /// happens. In LiteNetLib, setting it switches on the NAT punch module.
        /// </summary>
        public bool NatPunchEnabled { get; set; }
        /// <summary>Milliseconds between the background thread's resend, ping and timeout checks.</summary>
        public int UpdateTime { get; set; }
        /// <summary>Milliseconds before an unacknowledged reliable packet is sent again.</summary>
        public int ReliableResendTime { get; set; }
        public bool SimulateLatency { get; set; }
        public int SimulationMinLatency { get; set; }
        public int SimulationMaxLatency { get; set; }
        public bool SimulatePacketLoss { get; set; }
        /// <summary>Percent of outgoing datagrams dropped while SimulatePacketLoss is set.</summary>
        public int SimulationPacketLossChance { get; set; }

        internal virtual bool AcceptsDiscovery
        {
            get { return false; }
        }

        long Now
        {
            get { return m_clock.ElapsedMilliseconds; }
        }

        internal bool StartSocket(int port)
        {
            if (m_running)
            {
                return true;
            }
            try
            {
                m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                m_socket.ReceiveBufferSize = 1 << 20;
                // The socket is bound to IPv4 loopback only, so only programs on this same machine
                // can connect or send to it. LiteNetLib binds to all local interfaces, so peers on
                // other machines can reach it.
                m_socket.Bind(new IPEndPoint(IPAddress.Loopback, port));
            }
            catch (SocketException e)
            {
                if (m_socket != null)
                {
                    m_socket.Close();
                    m_socket = null;
                }
                NetEndPoint endPoint = new NetEndPoint(new IPEndPoint(IPAddress.Loopback, port));
                lock (m_lock)
                {
                    m_events.Enqueue(() => m_listener.OnNetworkError(endPoint, e.ErrorCode));
                }
                return false;
            }
            m_running = true;
            m_thread = new Thread(Run);
            m_thread.IsBackground = true;
            m_thread.Name = GetType().Name;
            m_thread.Start();
            return true;
        }

        /// <summary>
        /// Tells every connected peer, closes the socket and drops the events not yet polled.
        /// </summary>
        public void Stop()
        {
            lock (m_lock)
            {
                if (!m_running)
                {
                    return;
                }
                foreach (NetPeer peer in m_peers.Values)
                {
                    if (peer.m_connected)
                    {
                        SendRaw(peer.m_address, new byte[] { (byte)PacketKind.Disconnect });
                    }
                    peer.m_connected = false;
                    peer.m_removed = true;
                }
                m_peers.Clear();
                m_delayed.Clear();
                m_events.Clear();
                m_running = false;
                m_socket.Close();
            }
            if (m_thread != Thread.CurrentThread)
            {
                m_thread.Join(1000);
            }
        }

        /// <summary>
        /// Delivers the queued connect, disconnect, receive, error and latency callbacks on this
        /// thread.
        /// </summary>
        public void PollEvents()
        {
            Action[] pending;
            lock (m_lock)
            {
                if (m_events.Count == 0)
                {
                    return;
                }
                pending = m_events.ToArray();
                m_events.Clear();
            }
            for (int i = 0; i < pending.Length; i++)
            {
                pending[i]();
            }
        }

        internal NetPeer BeginConnect(IPEndPoint address)
        {
            lock (m_lock)
            {
                NetPeer peer;
                if (!m_peers.TryGetValue(address, out peer))
                {
                    peer = new NetPeer(this, address);
                    m_peers[address] = peer;
                }
                return peer;
            }
        }

        internal void Disconnect(NetPeer peer)
        {
            lock (m_lock)
            {
                if (peer.m_removed)
                {
                    return;
                }
                if (peer.m_connected)
                {
                    SendRaw(peer.m_address, new byte[] { (byte)PacketKind.Disconnect });
                }
                RemovePeer(peer, DisconnectReason.DisconnectCalled, 0);
            }
        }

        internal void SendUnconnected(PacketKind kind, byte[] data, IPEndPoint address)
        {
            byte[] packet = new byte[1 + data.Length];
            packet[0] = (byte)kind;
            Buffer.BlockCopy(data, 0, packet, 1, data.Length);
            lock (m_lock)
            {
                if (m_running)
                {
                    SendRaw(address, packet);
                }
            }
        }

        internal void SendToPeer(NetPeer peer, byte[] data, int length, SendOptions options)
        {
            lock (m_lock)
            {
                if (!m_running || !peer.m_connected)
                {
                    return;
                }
                PacketKind kind;
                int sequence;
                switch (options)
                {
                    case SendOptions.Sequenced:
                        kind = PacketKind.Sequenced;
                        sequence = peer.m_nextSequenced++;
                        break;
                    case SendOptions.ReliableUnordered:
                        kind = PacketKind.ReliableUnordered;
                        sequence = peer.m_nextUnordered++;
                        break;
                    default:
                        kind = PacketKind.ReliableOrdered;
                        sequence = peer.m_nextOrdered++;
                        break;
                }
                byte[] packet = new byte[HEADER_SIZE + length];
                packet[0] = (byte)kind;
                BinaryPrimitives.WriteInt32LittleEndian(new Span<byte>(packet, 1, 4), sequence);
                Buffer.BlockCopy(data, 0, packet, HEADER_SIZE, length);
                if (kind != PacketKind.Sequenced)
                {
                    peer.m_unacked[AckKey(kind, sequence)] = new PendingPacket(packet, Now);
                }
                SendToConnected(peer, packet);
            }
        }

        static long AckKey(PacketKind kind, int sequence)
        {
            return ((long)kind << 32) | (uint)sequence;
        }

        void RemovePeer(NetPeer peer, DisconnectReason reason, int socketErrorCode)
        {
            peer.m_connected = false;
            peer.m_removed = true;
            m_peers.Remove(peer.m_address);
            m_events.Enqueue(() => m_listener.OnPeerDisconnected(peer, reason, socketErrorCode));
        }

        void SendToConnected(NetPeer peer, byte[] packet)
        {
            int error = SendRaw(peer.m_address, packet);
            if (error != 0)
            {
                RemovePeer(peer, DisconnectReason.SocketSendError, error);
            }
        }

        /// <summary>
        /// Sends one datagram, or drops or delays it while loss or latency is simulated; returns
        /// the socket error code, 0 when sent.
        /// </summary>
        int SendRaw(IPEndPoint address, byte[] packet)
        {
            if (SimulatePacketLoss && m_random.Next(100) < SimulationPacketLossChance)
            {
                return 0;
            }
            if (SimulateLatency && SimulationMaxLatency > 0)
            {
                int delay = m_random.Next(Math.Min(SimulationMinLatency, SimulationMaxLatency), SimulationMaxLatency + 1);
                m_delayed.Add(new KeyValuePair<long, KeyValuePair<IPEndPoint, byte[]>>(Now + delay, new KeyValuePair<IPEndPoint, byte[]>(address, packet)));
                return 0;
            }
            return SendNow(address, packet);
        }

        int SendNow(IPEndPoint address, byte[] packet)
        {
            try
            {
                m_socket.SendTo(packet, address);
                return 0;
            }
            catch (SocketException e)
            {
                return e.ErrorCode;
            }
        }

        void Run()
        {
            byte[] buffer = new byte[65536];
            while (m_running)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    if (m_socket.Poll(Math.Max(1, UpdateTime) * 1000, SelectMode.SelectRead))
                    {
                        while (m_running && m_socket.Available > 0)
                        {
                            int received = m_socket.ReceiveFrom(buffer, ref from);
                            IPEndPoint address = (IPEndPoint)from;
                            Receive(new IPEndPoint(address.Address, address.Port), buffer, received);
                        }
                    }
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (SocketException e)
                {
                    if (!m_running)
                    {
                        break;
                    }
                    NetEndPoint endPoint = new NetEndPoint((IPEndPoint)from);
                    lock (m_lock)
                    {
                        m_events.Enqueue(() => m_listener.OnNetworkError(endPoint, e.ErrorCode));
                    }
                }
                lock (m_lock)
                {
                    if (m_running)
                    {
                        Tick();
                    }
                }
            }
        }

        /// <summary>
        /// Connect retries, pings, timeouts, resends and the sends held back by simulated latency.
        /// </summary>
        void Tick()
        {
            long now = Now;
            foreach (NetPeer peer in new List<NetPeer>(m_peers.Values))
            {
                if (!peer.m_connected)
                {
                    if (now - peer.m_lastConnectAttempt >= CONNECT_ATTEMPT_INTERVAL)
                    {
                        if (peer.m_connectAttempts >= MAX_CONNECT_ATTEMPTS)
                        {
                            RemovePeer(peer, DisconnectReason.ConnectionFailed, 0);
                            continue;
                        }
                        byte[] key = Encoding.UTF8.GetBytes(m_connectionKey);
                        byte[] request = new byte[1 + key.Length];
                        request[0] = (byte)PacketKind.ConnectRequest;
                        Buffer.BlockCopy(key, 0, request, 1, key.Length);
                        SendRaw(peer.m_address, request);
                        peer.m_connectAttempts++;
                        peer.m_lastConnectAttempt = now;
                    }
                    continue;
                }
                if (now - peer.m_lastReceived > DISCONNECT_TIMEOUT)
                {
                    RemovePeer(peer, DisconnectReason.Timeout, 0);
                    continue;
                }
                if (now - peer.m_lastPing >= PING_INTERVAL)
                {
                    byte[] ping = new byte[9];
                    ping[0] = (byte)PacketKind.Ping;
                    BinaryPrimitives.WriteInt64LittleEndian(new Span<byte>(ping, 1, 8), now);
                    peer.m_lastPing = now;
                    SendToConnected(peer, ping);
                }
                foreach (PendingPacket pending in peer.m_unacked.Values)
                {
                    if (peer.m_connected && now - pending.SentAt >= ReliableResendTime)
                    {
                        pending.SentAt = now;
                        SendToConnected(peer, pending.Packet);
                    }
                }
            }
            for (int i = m_delayed.Count - 1; i >= 0; i--)
            {
                if (m_delayed[i].Key <= now)
                {
                    SendNow(m_delayed[i].Value.Key, m_delayed[i].Value.Value);
                    m_delayed.RemoveAt(i);
                }
            }
        }

        void Receive(IPEndPoint from, byte[] buffer, int length)
        {
            if (length < 1)
            {
                return;
            }
            lock (m_lock)
            {
                PacketKind kind = (PacketKind)buffer[0];
                NetPeer peer;
                m_peers.TryGetValue(from, out peer);
                switch (kind)
                {
                    case PacketKind.ConnectRequest:
                        ReceiveConnectRequest(from, peer, Encoding.UTF8.GetString(buffer, 1, length - 1));
                        return;
                    case PacketKind.DiscoveryRequest:
                        if (AcceptsDiscovery)
                        {
                            DeliverUnconnected(from, buffer, length, UnconnectedMessageType.DiscoveryRequest);
                        }
                        return;
                    case PacketKind.DiscoveryResponse:
                        DeliverUnconnected(from, buffer, length, UnconnectedMessageType.DiscoveryResponse);
                        return;
                }
                if (peer == null)
                {
                    return;
                }
                if (kind == PacketKind.ConnectAccept)
                {
                    if (!peer.m_connected)
                    {
                        peer.m_connected = true;
                        peer.m_lastReceived = Now;
                        m_events.Enqueue(() => m_listener.OnPeerConnected(peer));
                    }
                    return;
                }
                if (!peer.m_connected)
                {
                    return;
                }
                peer.m_lastReceived = Now;
                switch (kind)
                {
                    case PacketKind.Disconnect:
                        RemovePeer(peer, DisconnectReason.RemoteConnectionClose, 0);
                        break;
                    case PacketKind.Ping:
                        buffer[0] = (byte)PacketKind.Pong;
                        byte[] pong = new byte[length];
                        Buffer.BlockCopy(buffer, 0, pong, 0, length);
                        SendToConnected(peer, pong);
                        break;
                    case PacketKind.Pong:
                        if (length >= 9)
                        {
                            int latency = (int)((Now - BinaryPrimitives.ReadInt64LittleEndian(new ReadOnlySpan<byte>(buffer, 1, 8))) / 2);
                            m_events.Enqueue(() => m_listener.OnNetworkLatencyUpdate(peer, latency));
                        }
                        break;
                    case PacketKind.Ack:
                        if (length >= 6)
                        {
                            peer.m_unacked.Remove(AckKey((PacketKind)buffer[1], BinaryPrimitives.ReadInt32LittleEndian(new ReadOnlySpan<byte>(buffer, 2, 4))));
                        }
                        break;
                    case PacketKind.Sequenced:
                    case PacketKind.ReliableUnordered:
                    case PacketKind.ReliableOrdered:
                        if (length >= HEADER_SIZE)
                        {
                            ReceiveData(peer, kind, buffer, length);
                        }
                        break;
                }
            }
        }

        void ReceiveConnectRequest(IPEndPoint from, NetPeer peer, string key)
        {
            if (peer == null)
            {
                if (key != m_connectionKey || m_peers.Count >= m_maxPeers)
                {
                    return;
                }
                peer = new NetPeer(this, from);
                peer.m_connected = true;
                peer.m_lastReceived = Now;
                peer.m_lastPing = Now;
                m_peers[from] = peer;
                NetPeer connected = peer;
                m_events.Enqueue(() => m_listener.OnPeerConnected(connected));
            }
            if (peer.m_connected)
            {
                // Answered again for every repeated request, in case an earlier answer was lost.
                SendToConnected(peer, new byte[] { (byte)PacketKind.ConnectAccept });
            }
        }

        void ReceiveData(NetPeer peer, PacketKind kind, byte[] buffer, int length)
        {
            int sequence = BinaryPrimitives.ReadInt32LittleEndian(new ReadOnlySpan<byte>(buffer, 1, 4));
            byte[] payload = new byte[length - HEADER_SIZE];
            Buffer.BlockCopy(buffer, HEADER_SIZE, payload, 0, payload.Length);
            if (kind == PacketKind.Sequenced)
            {
                if (sequence > peer.m_lastSequencedIn)
                {
                    peer.m_lastSequencedIn = sequence;
                    Deliver(peer, payload);
                }
                return;
            }
            byte[] ack = new byte[6];
            ack[0] = (byte)PacketKind.Ack;
            ack[1] = (byte)kind;
            BinaryPrimitives.WriteInt32LittleEndian(new Span<byte>(ack, 2, 4), sequence);
            SendToConnected(peer, ack);
            if (kind == PacketKind.ReliableUnordered)
            {
                if (peer.m_unorderedReceived.Add(sequence))
                {
                    Deliver(peer, payload);
                }
                return;
            }
            if (sequence == peer.m_orderedExpected)
            {
                Deliver(peer, payload);
                peer.m_orderedExpected++;
                while (peer.m_orderedWaiting.TryGetValue(peer.m_orderedExpected, out payload))
                {
                    peer.m_orderedWaiting.Remove(peer.m_orderedExpected);
                    Deliver(peer, payload);
                    peer.m_orderedExpected++;
                }
            }
            else if (sequence > peer.m_orderedExpected)
            {
                peer.m_orderedWaiting[sequence] = payload;
            }
        }

        void Deliver(NetPeer peer, byte[] payload)
        {
            m_events.Enqueue(() => m_listener.OnNetworkReceive(peer, new NetDataReader(payload, 0, payload.Length)));
        }

        void DeliverUnconnected(IPEndPoint from, byte[] buffer, int length, UnconnectedMessageType type)
        {
            byte[] payload = new byte[length - 1];
            Buffer.BlockCopy(buffer, 1, payload, 0, payload.Length);
            NetEndPoint endPoint = new NetEndPoint(from);
            m_events.Enqueue(() => m_listener.OnNetworkReceiveUnconnected(endPoint, new NetDataReader(payload, 0, payload.Length), type));
        }
    }
}
