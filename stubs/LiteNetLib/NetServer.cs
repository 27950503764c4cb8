// Stand-in for LiteNetLib.NetServer (older API): the server side of the small UDP replacement in
// this folder; accepts up to maxClients peers that present the connection key.

namespace LiteNetLib
{
    public class NetServer : NetBase
    {
        public NetServer(INetEventListener listener, int maxClients, string connectionKey)
            : base(listener, connectionKey, maxClients)
        {
        }

        /// <summary>
        /// When set, discovery requests reach OnNetworkReceiveUnconnected.
        /// </summary>
        public bool DiscoveryEnabled { get; set; }

        internal override bool AcceptsDiscovery
        {
            get { return DiscoveryEnabled; }
        }

        /// <summary>
        /// Binds the port on loopback; false when it is taken.
        /// </summary>
        public bool Start(int port)
        {
            return StartSocket(port);
        }

        public void DisconnectPeer(NetPeer peer)
        {
            Disconnect(peer);
        }

        public void SendDiscoveryResponse(byte[] data, NetEndPoint remoteEndPoint)
        {
            SendUnconnected(PacketKind.DiscoveryResponse, data, remoteEndPoint.m_endPoint);
        }
    }
}
