/*
 * A LiteNetLib test server that accepts peers and, on each connection, sends one fixed sample of
 * every server-to-client message. Incoming messages are decoded by their leading type byte and
 * only logged. It is a plain class, not a MonoBehaviour, so its owner must call Start, then Update
 * on a regular basis, then Stop. Start comes first because it creates the server and the writer
 * that every callback uses. Callbacks run from PollEvents inside Update, and they share one
 * NetDataWriter, which each send clears with Reset first.
 */
using UnityEngine;
using LiteNetLib;
using LiteNetLib.Utils;

public class TestServer : INetEventListener
{
    /// <summary>
    /// Null until Start runs, so Update before Start throws, while Stop checks for null.
    /// </summary>
    NetServer m_server;
	/// <summary>
	/// Holds the latest peer to connect; a second connection overwrites it.
	/// </summary>
	NetPeer m_connectedPeer;
	/// <summary>
	/// One writer reused by every send below, so each message begins with Reset.
	/// </summary>
	NetDataWriter m_dataWriter;

	public TestServer()
	{ 
	}

	public void Start()
	{
		m_dataWriter = new NetDataWriter();
        // Accepts up to 4 peers, and only those whose connection key matches this string.
        m_server = new NetServer(this, 4, "connectionKey");
        m_server.Start(9001);
		// Lets clients find the server through discovery requests, answered in
		// OnNetworkReceiveUnconnected.
		m_server.DiscoveryEnabled = true;
        // Logic update interval of 15 ms.
        m_server.UpdateTime = 15;
	}

	public void Update()
	{
		// Dispatches the queued network events to the callbacks below on the calling thread.
		m_server.PollEvents ();
	}

	public void Stop()
	{
		if (m_server != null) {
			m_server.Stop();
		}
	}

    public void OnPeerConnected(NetPeer peer)
    {
        RiDebug.Log("[Server] peer connected: " + peer.EndPoint);
		m_connectedPeer = peer;

		// Sends a message with nothing written to it before the first real message.
		m_dataWriter.Reset ();
		peer.Send (m_dataWriter, SendOptions.ReliableOrdered);

		// Send SyncGoal
		m_dataWriter.Reset ();

		// Sample goal event: team Red earns 1 point, with an explosion at (1, 2, 4).
		var sg = new ELNONEX.Networking.Messages.SyncGoal.Data ();

		sg.EarnScore = 1;
		sg.GoalTeam = ri.MainGame.TeamType.Red;
		sg.ExplosionPosition = new Vector3 (1, 2, 4);

		ELNONEX.Networking.Messages.SyncGoal.Write (m_dataWriter, sg);
		// ReliableOrdered keeps the messages below in this order: SyncGoal, TimeFrameState,
		// InitClient, RoomState, GameStepChange, InitialLocations, GameTime.
		peer.Send(m_dataWriter, SendOptions.ReliableOrdered);


		// Send TimeFrameState
		m_dataWriter.Reset ();

		var tfs = new ELNONEX.Networking.Messages.TimeFrameState.Data ();

		tfs.serialNum = 34;
		// Two sample players, each filled field by field.
		var players = new ELNONEX.Networking.Messages.TimeFrameState.PlayerData[2];

		players [0].angularVelocity = new Vector3 (9, 4, 10);
		players [0].vehicleState.isBicycle = false;
		players [0].vehicleState.isDoubleJump = true;
		players [0].playerId = 1;
		players [0].position = new Vector3 (-8, 3, -9);
		players [0].rotation = new Quaternion (0, 1, 2, -4);
		var vehicleParams = new ELNONEX.VehicleInputParams ();
		vehicleParams.isBoost = true;
		vehicleParams.isBrake = false;
		vehicleParams.isJump = true;
		vehicleParams.steering = new Vector2 (-1, 12);
		vehicleParams.throttle = 3.12f;
		players [0].vehicleParams = vehicleParams;
		players [0].velocity = new Vector3 (-1, -2, -3);

		players [1].angularVelocity = new Vector3 (9, 4, 10);
		players [1].vehicleState.isBicycle = false;
		players [1].vehicleState.isDoubleJump = true;
		players [1].playerId = 1;
		players [1].position = new Vector3 (-8, 3, -9);
		players [1].rotation = new Quaternion (0, 1, 2, -4);
		// The same vehicleParams value is edited again for the second player after being assigned
		// to the first.
		vehicleParams.isBoost = false;
		vehicleParams.isBrake = true;
		vehicleParams.isJump = false;
		vehicleParams.steering = new Vector2 (21, 2);
		vehicleParams.throttle = 0.12f;
		players [1].vehicleParams = vehicleParams;
		players [1].velocity = new Vector3 (1, -2, 3);
		tfs.players = players;
		ELNONEX.Networking.Messages.TimeFrameState.Write (m_dataWriter, tfs);
		peer.Send(m_dataWriter, SendOptions.ReliableOrdered);


		// Send InitClient
		m_dataWriter.Reset ();

		var ic = new ELNONEX.Networking.Messages.InitClient.Data ();

		// Tells this client its player id is 2, which matches PlayerTwo in the room state below.
		ic.playerId = 2;
		ELNONEX.Networking.Messages.InitClient.Write (m_dataWriter, ic);
		peer.Send(m_dataWriter, SendOptions.ReliableOrdered);


		// Send RoomState
		m_dataWriter.Reset ();

		var rs = new ELNONEX.Networking.Messages.RoomState.Data ();

		rs.remainingTime = 669;
		// Three room players: ids 1 and 3 on Red, id 2 on Blue.
		var roomPlayers = new ELNONEX.Networking.Messages.RoomState.PlayerData[3];

		roomPlayers [0].playerId = 1;
		roomPlayers [0].playerName = "PlayerOne";
		roomPlayers [0].teamType = ri.MainGame.TeamType.Red;

		roomPlayers [1].playerId = 2;
		roomPlayers [1].playerName = "PlayerTwo";
		roomPlayers [1].teamType = ri.MainGame.TeamType.Blue;

		roomPlayers [2].playerId = 3;
		roomPlayers [2].playerName = "PlayerThree";
		roomPlayers [2].teamType = ri.MainGame.TeamType.Red;

		rs.players = roomPlayers;
		ELNONEX.Networking.Messages.RoomState.Write (m_dataWriter, rs);
		peer.Send(m_dataWriter, SendOptions.ReliableOrdered);


		// Send GameStepChange
		m_dataWriter.Reset ();
		// Moves the game step to Preparing.
		ELNONEX.Networking.Messages.GameStepChange.Write (m_dataWriter, ELNONEX.RB.Enums.GameStep.Preparing);
		peer.Send(m_dataWriter, SendOptions.ReliableOrdered);


		// Send InitialLocations
		m_dataWriter.Reset ();

		var il = new ELNONEX.Networking.Messages.InitialLocations.Data ();
		il.ballPos = new Vector3 (4, 30.5f, 6.2f);
		// Starting positions for the same three player ids as the room state.
		var positions = new ELNONEX.Networking.Messages.InitialLocations.PlayerData[3];

		positions [0].playerId = 1;
		positions [0].position = new Vector3 (1.1f, 2.1f, 3.1f);
		positions [0].rotation = new Quaternion (1.2f, 2.2f, 3.2f, 4.2f);

		positions [1].playerId = 2;
		positions [1].position = new Vector3 (4.1f, 5.1f, 6.1f);
		positions [1].rotation = new Quaternion (4.2f, 5.2f, 6.2f, 7.2f);

		positions [2].playerId = 3;
		positions [2].position = new Vector3 (7.1f, 8.1f, 9.1f);
		positions [2].rotation = new Quaternion (7.2f, 8.2f, 9.2f, 10.2f);

		il.positions = positions;
		ELNONEX.Networking.Messages.InitialLocations.Write (m_dataWriter, il);
		peer.Send(m_dataWriter, SendOptions.ReliableOrdered);


		// Send GameTime
		m_dataWriter.Reset ();
		// Sends the game time value 1050.
		ELNONEX.Networking.Messages.GameTime.Write (m_dataWriter, 1050);
		peer.Send(m_dataWriter, SendOptions.ReliableOrdered);
    }

    public void OnPeerDisconnected(NetPeer peer, DisconnectReason reason, int socketErrorCode)
    {
        RiDebug.Log("[Server] peer disconnected: " + peer.EndPoint + " because " + reason);
        // Clears the stored peer only when that peer is the one leaving, so disconnects from other
        // peers leave it alone.
        if (m_connectedPeer == peer)
        {
            m_connectedPeer = null;
        }
    }

    public void OnNetworkError(NetEndPoint endPoint, int socketErrorCode)
    {
        RiDebug.Log("[Server] Network error from " + endPoint + " because " + socketErrorCode);
    }

    public void OnNetworkReceive(NetPeer peer, NetDataReader reader)
    {
        // The first byte is the message type. The Read calls below then decode the rest of the
        // reader.
        byte msgType = reader.GetByte();
        switch ((ELNONEX.Networking.Messages.MsgType)msgType) {
			case ELNONEX.Networking.Messages.MsgType.InputCommand:
				var input = ELNONEX.Networking.Messages.InputCommand.Read(reader);
				RiDebug.Log("[Server] got InputCommand " + input);
				break;
			case ELNONEX.Networking.Messages.MsgType.PlayerInfo:
				var info = ELNONEX.Networking.Messages.PlayerInfo.Read(reader);
				RiDebug.Log("[Server] got player info " + info);
				break;
			case ELNONEX.Networking.Messages.MsgType.SkipReplay:
				RiDebug.Log("[Server] got skip replay");
				break;
			case ELNONEX.Networking.Messages.MsgType.MainGameCreated:
				RiDebug.Log("[Server] got main game created");
				break;
			// These types only go from server to client, so getting one here is logged as
			// unexpected.
			case ELNONEX.Networking.Messages.MsgType.SyncGoal:
			case ELNONEX.Networking.Messages.MsgType.TimeFrameState:
			case ELNONEX.Networking.Messages.MsgType.InitClient:
			case ELNONEX.Networking.Messages.MsgType.RoomState:
			case ELNONEX.Networking.Messages.MsgType.GameStepChange:
			case ELNONEX.Networking.Messages.MsgType.InitialLocations:
			case ELNONEX.Networking.Messages.MsgType.GameTime:
			case ELNONEX.Networking.Messages.MsgType.Handshake:
				RiDebug.Log("[Server] Got message that is known but shouldn't have been sent to the server.");
				break;
		default:
				RiDebug.Log("[Server] Got message that is unknown.");
				break;
		}
    }

    public void OnNetworkReceiveUnconnected(NetEndPoint endPoint, NetDataReader reader, UnconnectedMessageType msgType)
    {
        // Other unconnected message types are ignored.
        if(msgType == UnconnectedMessageType.DiscoveryRequest)
        {
            RiDebug.Log("[Server] recieved discovery response. connecting to:" + endPoint);
            // Replies to the requester with a one-byte payload so it can connect.
            m_server.SendDiscoveryResponse(new byte[] { 1 }, endPoint);
        }
    }

    public void OnNetworkLatencyUpdate(NetPeer peer, int latency)
    {
    }
}
