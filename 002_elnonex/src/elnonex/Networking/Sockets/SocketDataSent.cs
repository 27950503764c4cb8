namespace ELNONEX.Networking.Sockets
{
    /// <summary>
    /// Sent with SOCKET_DATA_SENT after a send on a socket: the id Send gave the data and whether
    /// it was written.
    /// </summary>
    public class SocketDataSent
    {
        public int socketId;
        public long dataId;
        public bool didSend;
    }
}
