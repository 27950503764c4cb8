// Stand-in for LiteNetLib (older API): the callbacks that NetServer/NetClient.PollEvents delivers
// on the caller's thread.
using LiteNetLib.Utils;

namespace LiteNetLib
{
    public interface INetEventListener
    {
        void OnPeerConnected(NetPeer peer);
        void OnPeerDisconnected(NetPeer peer, DisconnectReason reason, int socketErrorCode);
        void OnNetworkError(NetEndPoint endPoint, int socketErrorCode);
        void OnNetworkReceive(NetPeer peer, NetDataReader reader);
        void OnNetworkReceiveUnconnected(NetEndPoint endPoint, NetDataReader reader, UnconnectedMessageType msgType);
        void OnNetworkLatencyUpdate(NetPeer peer, int latency);
    }
}
