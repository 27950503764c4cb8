using ELNONEX;
using ELNONEX.Networking.Realtime;
using ELNONEX.Networking.Sockets;
using System.Text;
using System.Collections.Generic;

namespace ELNONEX.Networking.Realtime
{
    /// <summary>
    /// This message listener is build to only handle raw messages sent by the RTA service. We do not expect this type of
    /// listener to be useful for other services.
    /// </summary>
    public class RobotMsgListener
    {
        /// <summary>
        /// The state of the listener.
        /// </summary>
        enum State
        {
            /// <summary>
            /// Waiting for input from the remote connection.
            /// </summary>
            Waiting,

            /// <summary>
            /// Recieving the header data of a message. Should be only a few bytes. Until we have enough data to know
            /// what the length of the message is, we will remain in this state.
            /// </summary>
            RecievingHeader,

            /// <summary>
            /// Once we know the exact content and length of the message we have recieved the header and are now
            /// recieving the actual message data itself. Once we have the full expected amount of data, we will
            /// go back to the waiting state.
            /// </summary>
            RecievingBytes,
        }

        private State m_state;

        private int m_socketId;
        private Queue<Message> m_messages = new Queue<Message>();

        private int m_messageSize;
        private int m_bytesStart;
        private StringBuilder m_sb = new StringBuilder();

        /// <summary>
        /// Constructs a new raw message listener.
        /// </summary>
        /// <param name="socketId">The socket to monitor for messages.</param>
        public RobotMsgListener( int socketId)
        {
            m_socketId = socketId;
        }

        /// <summary>
        /// Destroy the message listener. Could be used to close listening to events and/or clean up resources.
        /// </summary>
        public void Destroy()
        {
        }

        /// <summary>
        /// Process network data and syphon any messages.
        /// </summary>
        /// <param name="sme">The data itself from the websocket.</param>
        public void GotData( SocketDataReceived sme)
        {
            // Data from other sockets is ignored, so one listener can share the data feed.
            if (sme.socketId != m_socketId)
            {
                return;
            }
            // A null message resets the parser and drops any partial message.
            if (sme.message == null)
            {
                RiDebug.Log("Reseting message listener");
                StartNewMessage(string.Empty);
                return;
            }
            switch (m_state)
            {
                case State.Waiting:
                    StartNewMessage(sme.message);
                    break;
                case State.RecievingHeader:
                    ParseHeader(sme.message);
                    break;
                case State.RecievingBytes:
                    ParseBytes(sme.message);
                    break;
            }
        }

        /// <summary>
        /// Determines if we have a message we need to process.
        /// </summary>
        /// <returns>True if there is a message to process.</returns>
        public bool HasMessage()
        {
            return m_messages.Count > 0;
        }

        /// <summary>
        /// Get access to the next message we have to process.
        /// </summary>
        /// <param name="msg">The message we will process.</param>
        /// <returns>True if we had a message, false if we did not.</returns>
        public bool TakeNextMessage( out Message msg)
        {
            if (!HasMessage())
            {
                msg = null;
                return false;
            }

            msg = m_messages.Dequeue();
            return true;
        }

        /// <summary>
        /// Start processing a new message. We may have some characters before we process the message or we may need to
        /// start processing another message not long after we finish processing another one.
        /// </summary>
        /// <param name="msgPart">Any partial message we have to process.</param>
        private void StartNewMessage(string msgPart)
        {
            // Resets all parse state so nothing carries over from the previous message.
            m_state = State.RecievingHeader;
            m_messageSize = 0;
            m_bytesStart = 0;
            m_sb.Length = 0;
            ParseHeader(msgPart);
        }

        /// <summary>
        /// We parsed out partial data and need to see if there is a valid message coming in.
        /// </summary>
        /// <param name="msgPart">Partial message as sent over the network.</param>
        private void ParseHeader(string msgPart)
        {
            m_sb.Append(msgPart);
            char c;
            string s = m_sb.ToString();
            // Until the marker text has arrived there is nothing to parse, so the text is kept for
            // the next chunk.
            if (!s.ToUpperInvariant().Contains("MESG"))
            {
                // header is incomplete for now
                return;
            }
            int i = 0;
            int numberStart = 0;
            int numberStop = 0;
            for (; i < s.Length; i++)
            {
                // first we ignore MESG
                // we are sending uppercase MESG, but the real time api isn't following that protocol as of right now
                c = s[i];
                // The marker is matched by its last letter in either case; the size search starts
                // right after it.
                if (c == 'G' || c == 'g')
                {
                    break;
                }
            }
            i++;
            // now we look for the first digit of the message size
            for (; i < s.Length; i++)
            {
                c = s[i];
                if (IsDigit(c))
                {
                    numberStart = i;
                    break;
                }
            }
            i++;
            // now we look for the last digit of the message size
            for (; i < s.Length; i++)
            {
                c = s[i];
                if (!IsDigit(c))
                {
                    numberStop = i;
                    break;
                }
            }
            // The size only counts as complete when a non-digit follows it inside the buffer;
            // otherwise more data is needed.
            if (i < s.Length)
            {
                // we must have found all the correct header information, so start parsing bytes instead
                i++;
                // If parsing fails m_messageSize is zero, so an empty body is taken and parsing
                // goes on.
                if (!int.TryParse(s.Substring(numberStart, numberStop - numberStart), out m_messageSize))
                {
                    RiDebug.LogError("Failed to parse message from rt api. Will need to restart service");
                }
                m_bytesStart = i;
                m_state = State.RecievingBytes;
                ParseBytes(string.Empty);
            }
        }

        /// <summary>
        /// We enounter yet more bytes that we need to handle. This method will track the state of the entire message and
        /// will change the state accordingly parse a full message when appropriate. We may also not change state at all.
        /// </summary>
        /// <param name="msgPart">Any part of the message to continue parsing.</param>
        private void ParseBytes(string msgPart)
        {
            m_sb.Append(msgPart);
            string s = m_sb.ToString();
            // Waits until the buffer holds the whole body; for example a size of 12 with the body
            // starting at 10 needs at least 22 characters.
            if ((s.Length - m_bytesStart) >= m_messageSize)
            {
                m_state = State.Waiting;
                string json = s.Substring(m_bytesStart, m_messageSize);
                RiDebug.LogColorFormat("RTA message", "green", "Message: {0}", json);
                var m = Message.FromString(json);
                if (m == null)
                {
                    RiDebug.LogWarningFormat("Failed to parse message, ignoring '{0}'", json);
                }
                else
                {
                    m_messages.Enqueue(m);
                }
                // Text past the body already belongs to the next message and is fed into a fresh
                // header parse.
                string overflow = null;
                if (s.Length > m_bytesStart + m_messageSize)
                {
                    overflow = s.Substring(m_bytesStart + m_messageSize);
                }
                // Important that we start a new message _after_ we add the previous message to the queue
                if (!string.IsNullOrEmpty(overflow))
                {
                    StartNewMessage(overflow);
                }
            }
        }

        /// <summary>
        /// A simple test to determine if the passed in character is a digit or not.
        /// </summary>
        /// <param name="b">Character to test.</param>
        /// <returns>True if the character is a digit, false otherwise.</returns>
        private bool IsDigit( char b)
        {
            switch (b)
            {
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    return true;
                default:
                    return false;
            }
        }
    }
}
