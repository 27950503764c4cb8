/*
 * Wraps a TcpClient as a polled text connection that reports through EventManager events. Start
 * connects and raises SOCKET_CONNECTED. Update is called repeatedly to read whatever chars have
 * arrived and raise SOCKET_DATA_RECEIVED, and Send writes a string and raises SOCKET_DATA_SENT.
 * Disconnect tears everything down and raises a data event with a null message, which is how
 * listeners learn that the connection ended. Received text is not framed: each event carries
 * whatever arrived, up to 1024 chars, so one message can be split across events or merged with
 * another.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net.Sockets;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.Networking.Sockets
{
    public class Socket
    {
        public enum State
        {
            NotConnected,
            Connected
        }

        private State m_state = State.NotConnected;

        private TcpClient m_client;
        private NetworkStream m_netStream;
        private StreamWriter m_writer;
        private StreamReader m_reader;

        /// <summary>
        /// Copied into every event so that listeners can tell sockets apart.
        /// </summary>
        private int m_id;

        private char[] msgBuffer = new char[1024];
        private bool m_readerFull;
        /// <summary>
        /// Starts at 1 and is never reset, so message ids are unique per Socket; 0 is what Send
        /// reports when nothing was sent.
        /// </summary>
        private long m_nextMsgId = 1;

        public Socket(int id)
        {
            m_id = id;
        }

        public State GetState()
        {
            return m_state;
        }

        // Chars already decoded by the reader are not visible through the stream's DataAvailable.
        private bool ReaderHasBufferedChars()
        {
            try
            {
                return m_reader.Peek() >= 0;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public State Update()
        {
            // A lost network tears the connection down first, so the state check below returns
            // NotConnected at once.
            if (!Tools.Network.CheckNetwork())
            {
                Disconnect();
            }

            if (m_state != State.Connected)
            {
                return m_state;
            }

            // Any exception from reading, such as a timeout from the 10 ms ReadTimeout set in
            // Start, is dropped, and the disconnect check below still runs.
            try
            {
                int bytesRead = 0;
                // Reads until nothing more is pending or msgBuffer is full. Example: with 1500
                // chars pending, this Update raises an event with 1024 of them and the next Update
                // delivers the remaining 476.
                while ((m_netStream.DataAvailable || (m_readerFull && ReaderHasBufferedChars())) && bytesRead < msgBuffer.Length)
                {
                    bytesRead += m_reader.Read(msgBuffer, bytesRead, msgBuffer.Length - bytesRead);
                }
                // Only a read that filled msgBuffer can leave chars in the reader; with none there,
                // Peek waits on the network.
                m_readerFull = bytesRead == msgBuffer.Length;

                if (bytesRead > 0)
                {
                    string msg = new string(msgBuffer, 0, bytesRead);
                    SocketDataReceived evt = new SocketDataReceived();
                    evt.socketId = m_id;
                    evt.message = msg;
                    Services.Get<EventManager>().SendEvent(EGameEvents.SOCKET_DATA_RECEIVED, evt);
                }
            }
            catch
            {
            }

            if (m_client == null)
            {
                RiDebug.LogError("m_client is null");
                return m_state;
            }
            // Connected only changes after a failed operation; a readable socket with nothing
            // to read is one the peer has closed.
            if (m_client.Connected == false || (m_client.Client.Poll(0, SelectMode.SelectRead) && m_client.Available == 0))
            {
                RiDebug.LogError("Got disconnected");
                Disconnect();
            }
            

            return m_state;
        }

        /// <summary>
        /// Returns false without connecting when the network is down or a connection is already up.
        /// The TcpClient constructor connects synchronously, so this call blocks until the
        /// connection succeeds or fails.
        /// </summary>
        public bool Start( string address, int port )
        {
            if (!Tools.Network.CheckNetwork())
            {
                return false;
            }

            if ( m_state != State.NotConnected )
            {
                return false;
            }

            // Clears anything left from an earlier session; this also raises the null-message data
            // event before the new connection exists.
            Disconnect();

            try
            {
                m_client = null;
                m_client = new TcpClient( address, port );
                m_client.NoDelay = true;
                
                m_netStream = m_client.GetStream();
                m_netStream.ReadTimeout = 10; // so it doesn't block forever trying to read
                
                m_writer = new StreamWriter( m_netStream );
                m_reader = new StreamReader( m_netStream );
                
                m_state = State.Connected;

                SocketConnectedEvent evt = new SocketConnectedEvent();
                evt.socketId = m_id;
                evt.didConnect = true;
                Services.Get<EventManager>().SendEvent(EGameEvents.SOCKET_CONNECTED, evt);
            }
            catch( System.Exception e )
            {
                // On failure, listeners get SOCKET_CONNECTED with didConnect false, followed by
                // the null-message event from Disconnect.
                SocketConnectedEvent evt = new SocketConnectedEvent();
                evt.socketId = m_id;
                evt.didConnect = false;
                Services.Get<EventManager>().SendEvent(EGameEvents.SOCKET_CONNECTED, evt);

                Disconnect();
                RiDebug.LogError("Socket error on connecting: " + e);
                return false;
            }

            return true;
        }

        public void Disconnect()
        {
            // State changes first, so Send and Update treat the socket as closed from here on; the
            // null message lets listeners handle this as the end of the connection.
            m_state = State.NotConnected;

            SocketDataReceived evt = new SocketDataReceived();
            evt.socketId = m_id;
            evt.message = null;
            Services.Get<EventManager>().SendEvent(EGameEvents.SOCKET_DATA_RECEIVED, evt);

            try
            {                
                if( m_writer != null )
                {
                    m_writer.Close();
                }
                
                if( m_reader != null )
                {
                    m_reader.Close();
                }

                if (m_client != null)
                {
                    m_client.Close();
                }                
            }
            catch (System.Exception e )
            {
                RiDebug.LogError("Socket error: " + e);
            }
            
            // The fields are cleared even if a Close threw, so a later Start begins from nothing.
            m_writer = null;
            m_reader = null;
            m_client = null;
            m_netStream = null;
        }

        public bool Send( string msg )
        {
            long msgId = 0;
            return Send (msg, out msgId);
        }

        /// <summary>
        /// Takes the next id even when the write then fails, so a failed send's event still carries
        /// a unique id. The string is written exactly as given with no terminator added, and a
        /// failed write drops the connection.
        /// </summary>
        public bool Send( string msg, out long msgId )
        {            
            if ( m_state != State.Connected )
            {
                msgId = 0;
                return false;
            }

            SocketDataSent evt = new SocketDataSent();
            evt.socketId = m_id;
            evt.dataId = m_nextMsgId;
            msgId = m_nextMsgId;
            ++m_nextMsgId;

            try
            {
                m_writer.Write( msg );
                m_writer.Flush();
                evt.didSend = true;
                Services.Get<EventManager>().SendEvent(EGameEvents.SOCKET_DATA_SENT, evt);
            }
            catch( System.Exception e )
            {
                RiDebug.LogErrorFormat("Socket failed to send: {0}", msg);
                RiDebug.LogErrorFormat("Socket Exception : {0}", e.ToString());
                evt.didSend = false;
                Services.Get<EventManager>().SendEvent(EGameEvents.SOCKET_DATA_SENT, evt);
                Disconnect();
                return false;
            }

            return true;
        }
    }
}
