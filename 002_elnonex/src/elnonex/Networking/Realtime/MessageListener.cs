using ELNONEX.Event;
using ELNONEX.Networking.Sockets;

namespace ELNONEX.Networking.Realtime
{
    /// <summary>
    /// The RTA service's listener: it parses the raw messages of its socket as RobotMsgListener
    /// does, taking the socket data from the SOCKET_DATA_RECEIVED events itself.
    /// </summary>
    public class MessageListener : RobotMsgListener
    {
        private EventListener m_evtListener;

        public MessageListener( int socketId )
            : base( socketId )
        {
            m_evtListener = new EventListener();
            m_evtListener.ListenForEvent( EGameEvents.SOCKET_DATA_RECEIVED, OnDataReceived );
        }

        private EventResult OnDataReceived( object evtData )
        {
            GotData( (SocketDataReceived)evtData );
            return null;
        }
    }
}
