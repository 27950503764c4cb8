// Stand-in for LiteNetLib (older API): the first byte of every UDP datagram the replacement in
// this folder sends.
namespace LiteNetLib
{
    internal enum PacketKind : byte
    {
        ConnectRequest,
        ConnectAccept,
        Disconnect,
        Ping,
        Pong,
        Ack,
        Sequenced,
        ReliableUnordered,
        ReliableOrdered,
        DiscoveryRequest,
        DiscoveryResponse
    }
}
