namespace ELNONEX.Networking.Sockets
{
    /// <summary>
    /// Sent with SOCKET_DATA_RECEIVED: text read from a socket, or a null message when the socket
    /// disconnects.
    /// </summary>
    public class SocketDataReceived
    {
        public int socketId;
        public string message;
    }
}
