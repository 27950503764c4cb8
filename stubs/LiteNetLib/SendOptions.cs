// Stand-in for LiteNetLib (older API): how a packet is delivered by the small UDP replacement in
// this folder.
namespace LiteNetLib
{
    public enum SendOptions
    {
        /// <summary>Resent until acknowledged, handed on in the order sent.</summary>
        ReliableOrdered,
        /// <summary>Resent until acknowledged, handed on as it arrives, once.</summary>
        ReliableUnordered,
        /// <summary>Not resent; a packet older than the last one handed on is dropped.</summary>
        Sequenced
    }
}
