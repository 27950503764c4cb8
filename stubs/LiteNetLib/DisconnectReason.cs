// Stand-in for LiteNetLib (older API): why a peer connection ended, as reported by the small UDP
// replacement in this folder.
namespace LiteNetLib
{
    public enum DisconnectReason
    {
        /// <summary>The connect requests went unanswered.</summary>
        ConnectionFailed,
        /// <summary>Nothing was heard from the peer for the disconnect timeout.</summary>
        Timeout,
        /// <summary>The other side closed the connection.</summary>
        RemoteConnectionClose,
        /// <summary>This side closed the connection.</summary>
        DisconnectCalled,
        /// <summary>The socket refused to send to the peer.</summary>
        SocketSendError
    }
}
