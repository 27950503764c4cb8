// Stand-in for LiteNetLib (older API): a reliable datagram kept until the peer acknowledges it.
namespace LiteNetLib
{
    internal class PendingPacket
    {
        public readonly byte[] Packet;
        public long SentAt;

        public PendingPacket(byte[] packet, long sentAt)
        {
            Packet = packet;
            SentAt = sentAt;
        }
    }
}
