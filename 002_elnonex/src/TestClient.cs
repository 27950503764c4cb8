/*
 * Runs a test client for TestServer and only logs what the server sends. Start creates the client
 * and connects it. Each Update call polls the client, and the polling invokes the listener methods
 * below. Stop shuts the client down. OnNetworkReceive takes the first byte as the message type and
 * passes the rest of the reader to that message type's Read, then logs the result.
 */
using LiteNetLib;
using LiteNetLib.Utils;
using ELNONEX;

/// <summary>
/// Test client for TestServer: connects to port 9001 on this machine with the server's key and
/// only logs the messages the server pushes.
/// </summary>
public class TestClient : INetEventListener
{
    /// <summary>
    /// Stays null until Start runs; Stop checks for that.
    /// </summary>
    NetClient m_client;

    public TestClient()
    {
    }

    public void Start()
    {
        m_client = new NetClient(this, "connectionKey");
        m_client.Start();
        m_client.UpdateTime = 15;
        m_client.Connect("localhost", 9001);
    }

    /// <summary>
    /// Start must run first, because m_client is created there and this dereferences it without a
    /// check.
    /// </summary>
    public void Update()
    {
        // All listener callbacks run inside this call.
        m_client.PollEvents();
    }

    public void Stop()
    {
        // Calling Stop before Start does nothing.
        if (m_client != null)
        {
            m_client.Stop();
        }
    }

    public void OnPeerConnected(NetPeer peer)
    {
        RiDebug.Log("[Client] connected to " + peer.EndPoint);
    }

    public void OnPeerDisconnected(NetPeer peer, DisconnectReason reason, int socketErrorCode)
    {
        RiDebug.Log("[Client] disconnected from " + peer.EndPoint + " because " + reason);
    }

    public void OnNetworkError(NetEndPoint endPoint, int socketErrorCode)
    {
        RiDebug.Log("[Client] Network error from " + endPoint + " because " + socketErrorCode);
    }

    public void OnNetworkReceive(NetPeer peer, NetDataReader reader)
    {
        // The server opens with an empty message, which has no type byte.
        if (reader.AvailableBytes == 0)
        {
            RiDebug.Log("[Client] got empty message");
            return;
        }

        // Consumes only the type byte, so the reader is positioned at the payload that the
        // matching Read parses.
        byte msgType = reader.GetByte();
        // For example, when the first byte equals MsgType.SyncGoal, the remaining bytes go to
        // SyncGoal.Read and its result is logged.
        switch ((ELNONEX.Networking.Messages.MsgType)msgType)
        {
            case ELNONEX.Networking.Messages.MsgType.SyncGoal:
                RiDebug.Log("[Client] got SyncGoal " + ELNONEX.Networking.Messages.SyncGoal.Read(reader));
                break;
            case ELNONEX.Networking.Messages.MsgType.TimeFrameState:
                RiDebug.Log("[Client] got TimeFrameState " + ELNONEX.Networking.Messages.TimeFrameState.Read(reader));
                break;
            case ELNONEX.Networking.Messages.MsgType.InitClient:
                RiDebug.Log("[Client] got InitClient " + ELNONEX.Networking.Messages.InitClient.Read(reader));
                break;
            case ELNONEX.Networking.Messages.MsgType.RoomState:
                RiDebug.Log("[Client] got RoomState " + ELNONEX.Networking.Messages.RoomState.Read(reader));
                break;
            case ELNONEX.Networking.Messages.MsgType.GameStepChange:
                RiDebug.Log("[Client] got GameStepChange " + ELNONEX.Networking.Messages.GameStepChange.Read(reader));
                break;
            case ELNONEX.Networking.Messages.MsgType.InitialLocations:
                RiDebug.Log("[Client] got InitialLocations " + ELNONEX.Networking.Messages.InitialLocations.Read(reader));
                break;
            case ELNONEX.Networking.Messages.MsgType.GameTime:
                RiDebug.Log("[Client] got GameTime " + ELNONEX.Networking.Messages.GameTime.Read(reader));
                break;
            // An unknown type byte is logged, and the rest of its bytes are left unread.
            default:
                RiDebug.Log("[Client] Got message that is unknown.");
                break;
        }
    }

    /// <summary>
    /// Unconnected messages and latency updates are ignored; these empty bodies only satisfy
    /// INetEventListener.
    /// </summary>
    public void OnNetworkReceiveUnconnected(NetEndPoint endPoint, NetDataReader reader, UnconnectedMessageType msgType)
    {
    }

    public void OnNetworkLatencyUpdate(NetPeer peer, int latency)
    {
    }
}
