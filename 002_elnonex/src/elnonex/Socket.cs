/*
 * Wraps a TcpClient as a polled text connection. Start connects, Update must be called repeatedly
 * to drain incoming text, and Send writes and flushes a string. Results are reported through
 * EventManager: APP_ON_SOCKET_CONNECTED carries a success flag, APP_ON_SOCKET_READ carries each
 * chunk read, and APP_ON_SOCKET_WRITE carries each send's outcome. Disconnect returns to
 * NotConnected, raises APP_ON_SOCKET_READ with null, and closes the reader, writer and client. It
 * runs on a failed connect, a failed send, or a dropped peer seen by Update. Each Update reads at
 * most 1024 characters, and what is left waits for the next call.
 */
using System;
using System.Net.Sockets;
using System.IO;
using Debug = RiDebug;

namespace ELNONEX
{
    namespace Networking
    {
        namespace Realtime
        {
            public class Socket
            {
                #region Enum
                public enum State
                {
                    NotConnected = 0, // need connect
                    Connected = 1,    // ok
                }
                #endregion Enum

                #region variables
                /// <summary>
                /// Update and Send do nothing unless this is Connected. Only Start sets it to
                /// Connected, and only Disconnect resets it.
                /// </summary>
                State m_state = State.NotConnected;

                TcpClient   m_client;       // TCP 
                NetworkStream m_netStream;  // Stream
                StreamWriter m_writer;      // Write
                StreamReader m_reader;      // Read

                /// <summary>
                /// A message longer than 1024 characters reaches listeners as several
                /// APP_ON_SOCKET_READ events, split at arbitrary points.
                /// </summary>
                char[] msgBuffer = new char[1024];
                bool m_readerFull;          // last poll filled msgBuffer
                #endregion

                #region functions
                public State GetState()
                {
                    return m_state;
                }

                /// <summary>
                /// Each call handles one batch of reads and one liveness check.
                /// </summary>
                public void Update()
                {
                    if (m_state != State.Connected)
                    {
                        return;
                    }

                    // Exceptions from reading are swallowed, including the IOException a
                    // NetworkStream read throws when it hits the 1 ms timeout. The disconnect
                    // check after this block still runs.
                    try
                    {
                        int read = 0;
                        // Reads while data is waiting in the stream, or may be left in the reader
                        // by a poll that filled msgBuffer; Peek on an empty reader waits on the network.
                        bool readerFull = m_readerFull;
                        // Cleared at once so the flag describes only this call's outcome.
                        m_readerFull = false;
                        // Example: 3000 waiting characters are delivered as 1024, 1024 and 952
                        // over three Updates. The StreamReader may already have buffered bytes the
                        // stream no longer reports, which is why the Peek path exists.
                        while (read < msgBuffer.Length && (m_netStream.DataAvailable || (readerFull && m_reader.Peek() >= 0)))
                        {
                            // Read can return fewer characters than asked for, so the loop adds
                            // them up at the current offset.
                            read += m_reader.Read(msgBuffer, read, msgBuffer.Length - read);
                        }
                        // Set only when the buffer filled exactly. The next Update then also
                        // checks the reader's own buffer.
                        m_readerFull = read == msgBuffer.Length;

                        if (read > 0)
                        {
                            string msg = new String(msgBuffer, 0, read);
                            Debug.LogFormat("Got msg from socket: {0}", msg);

                            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.APP_ON_SOCKET_READ, msg);
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // Poll(0, SelectRead) returning true while Available is 0 is the usual sign
                    // that the peer has closed the connection.
                    if (!m_client.Connected || (m_client.Client.Poll(0, SelectMode.SelectRead) && m_client.Available == 0))
                    {
                        Debug.LogError("Got disconnected");
                        Disconnect();
                    }
                }

                /// <summary>
                /// Returns false at once if already connected, and also returns false when
                /// connecting fails.
                /// </summary>
                public bool Start(string address, int port)
                {
                    if (m_state != State.NotConnected)
                        return false;

                    // Clears objects from an earlier attempt. It also raises APP_ON_SOCKET_READ
                    // with null before the new connection opens.
                    Disconnect();

                    try
                    {
                        // This constructor connects synchronously, so the calling thread waits
                        // until the connection succeeds or fails.
                        m_client = new TcpClient(address, port);
                        // Disables Nagle's algorithm so short messages are sent without waiting to
                        // be batched.
                        m_client.NoDelay = true;

                        m_netStream = m_client.GetStream();
                        // make reading none-blocking
                        m_netStream.ReadTimeout = 1;

                        m_writer = new StreamWriter(m_netStream);
                        m_reader = new StreamReader(m_netStream);

                        m_state = State.Connected;
                        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.APP_ON_SOCKET_CONNECTED, true);
                    }
                    catch (Exception e)
                    {
                        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.APP_ON_SOCKET_CONNECTED, false);
                        Disconnect();
                        Debug.LogError("Socket error on connecting: " + e);
                        return false;
                    }
                    return true;
                }

                public void Disconnect()
                {
                    // Set first so that Update and Send stop touching the stream even if closing
                    // throws.
                    m_state = State.NotConnected;
                    ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.APP_ON_SOCKET_READ, null);
                    try
                    {
                        if(null != m_writer)
                            m_writer.Close();
                        if(null != m_reader)
                            m_reader.Close();
                        if(null != m_client)
                            m_client.Close();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Socket error: " + e);
                    }
                    // The fields are cleared even when a Close call threw. Closing the reader and
                    // writer also closes the network stream they wrap.
                    m_writer = null;
                    m_reader = null;
                    m_client = null;
                    m_netStream = null;
                }

                /// <summary>
                /// Returns false without raising any event when not connected.
                /// </summary>
                public bool Send(string msg)
                {
                    if (m_state != State.Connected)
                    {
                        return false;
                    }

                    Debug.LogFormat("Socket sending: {0}", msg);

                    try
                    {
                        m_writer.Write(msg);
                        // Without Flush, the text could stay in the StreamWriter's buffer and
                        // never reach the socket.
                        m_writer.Flush();
                        Debug.LogFormat("Socket Sent: {0}", msg);
                        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.APP_ON_SOCKET_WRITE, true);
                    }
                    catch (Exception e)
                    {
                        Debug.LogFormat("Socket failed to send: {0}", msg);
                        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.APP_ON_SOCKET_WRITE, false);
                        // A failed write drops the whole connection, so Start must be called again
                        // before sending.
                        Disconnect();
                        Debug.LogException(e);
                        return false;
                    }
                    return true;
                }
                #endregion
            }
        }
    }
}
