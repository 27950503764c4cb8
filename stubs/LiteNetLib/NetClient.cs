// Stand-in for LiteNetLib.NetClient (older API): the client side of the small UDP replacement in
// this folder; one connection to a server, on loopback.
using System.Net;
using System.Net.Sockets;

namespace LiteNetLib
{
    public class NetClient : NetBase
    {
        NetPeer m_peer;

        public NetClient(INetEventListener listener, string connectionKey)
            : base(listener, connectionKey, 0)
        {
        }

        /// <summary>
        /// The server peer, from Connect until the connection ends.
        /// </summary>
        public NetPeer Peer
        {
            get
            {
                lock (m_lock)
                {
                    return m_peer != null && !m_peer.m_removed ? m_peer : null;
                }
            }
        }

        /// <summary>
        /// Binds a free local port.
        /// </summary>
        public bool Start()
        {
            return StartSocket(0);
        }

        public void Connect(string address, int port)
        {
            IPAddress ip;
            if (!IPAddress.TryParse(address, out ip))
            {
                ip = IPAddress.Loopback;
                foreach (IPAddress candidate in Dns.GetHostAddresses(address))
                {
                    if (candidate.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ip = candidate;
                        break;
                    }
                }
            }
            m_peer = BeginConnect(new IPEndPoint(ip, port));
        }

        public void Connect(NetEndPoint target)
        {
            m_peer = BeginConnect(target.m_endPoint);
        }
    }
}
