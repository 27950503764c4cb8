// Stand-in for LiteNetLib.NetPeer (older API): the other end of one connection of the small UDP
// replacement in this folder, with its reliable and ordered delivery state.
using System.Collections.Generic;
using System.Net;
using LiteNetLib.Utils;

namespace LiteNetLib
{
    public class NetPeer
    {
        readonly NetBase m_owner;
        readonly NetEndPoint m_endPoint;

        internal readonly IPEndPoint m_address;
        internal bool m_connected;
        internal bool m_removed;
        internal int m_connectAttempts;
        internal long m_lastConnectAttempt = long.MinValue / 2;
        internal long m_lastReceived;
        internal long m_lastPing;

        internal int m_nextSequenced;
        internal int m_nextUnordered;
        internal int m_nextOrdered;
        internal int m_lastSequencedIn = -1;
        internal int m_orderedExpected;
        internal readonly Dictionary<int, byte[]> m_orderedWaiting = new Dictionary<int, byte[]>();
        internal readonly HashSet<int> m_unorderedReceived = new HashSet<int>();
        internal readonly Dictionary<long, PendingPacket> m_unacked = new Dictionary<long, PendingPacket>();

        internal NetPeer(NetBase owner, IPEndPoint address)
        {
            m_owner = owner;
            m_address = address;
            m_endPoint = new NetEndPoint(address);
        }

        public NetEndPoint EndPoint
        {
            get { return m_endPoint; }
        }

        /// <summary>
        /// Sends the first Length bytes of the writer; nothing is sent once the peer is
        /// disconnected.
        /// </summary>
        public void Send(NetDataWriter dataWriter, SendOptions options)
        {
            m_owner.SendToPeer(this, dataWriter.Data, dataWriter.Length, options);
        }
    }
}
