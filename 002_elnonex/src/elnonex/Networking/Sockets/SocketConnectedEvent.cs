namespace ELNONEX.Networking.Sockets
{
    /// <summary>
    /// Sent with SOCKET_CONNECTED when a connect attempt of a socket ends, with its outcome.
    /// </summary>
    public class SocketConnectedEvent
    {
        public int socketId;
        public bool didConnect;
    }
}
