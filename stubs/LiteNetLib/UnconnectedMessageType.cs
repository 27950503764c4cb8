// Stand-in for LiteNetLib (older API): kinds of message received from an address that is not a
// connected peer.
namespace LiteNetLib
{
    public enum UnconnectedMessageType
    {
        DiscoveryRequest,
        DiscoveryResponse
    }
}
