namespace Ri.Social
{
    /// <summary>
    /// Connection state of a chat service, as IChatService.getState reports it.
    /// </summary>
    public enum ChatServiceState
    {
        NotConnected,
        Connecting,
        Connected,
        Disconnected
    }
}
