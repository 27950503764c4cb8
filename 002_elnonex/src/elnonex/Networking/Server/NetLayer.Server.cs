/*
 * Runs the server side of a networked match over LiteNetLib, keeping a list of connected clients
 * and a list of those that left. Init starts the socket; each Update call polls it, which runs the
 * INetEventListener callbacks below on the caller's thread. Callbacks register new peers with a
 * byte player id and relay lifecycle messages to the game through EventManager events, and they
 * answer or relay some client messages straight away. The many Send methods share one
 * NetDataWriter, and each resets it before writing, so a message must be fully sent before the
 * next one is built.
 */
using System.Collections.Generic;
using LiteNetLib;
using LiteNetLib.Utils;
using ELNONEX.Event;
using ELNONEX.Networking.Messages;
using static ELNONEX.RB.Enums;
using ELNONEX.Utils;
using ri.MainGame;
using ri.Networking.Server;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace ELNONEX.Networking.Server
{
/// <summary>
/// Game code sees clients through ClientInfo entries. A client counts as inited only after a valid
/// PlayerInfo message; until then it holds placeholder values set at connect time.
/// </summary>
public class NetLayer : INetEventListener
{
	/// <summary>
	/// Null before Init and after Stop. Several Send methods check for null and return, and Update
	/// skips polling while it is null.
	/// </summary>
	private NetServer m_server;

	/// <summary>
	/// Shared scratch buffer for every outgoing message. Each sender resets it, writes one message
	/// and sends it before returning.
	/// </summary>
	private NetDataWriter m_dataWriter;

	private List<ClientInfo> m_connectedClients = new List<ClientInfo>();

	/// <summary>
	/// Clients removed by a network disconnect are moved here. The Kick methods drop clients
	/// without adding them here.
	/// </summary>
	private List<ClientInfo> m_disconnectedClients = new List<ClientInfo>();

	/// <summary>
	/// Next id to hand out. It increases once per accepted connection and is never reused, so after
	/// 255 the byte wraps to 0.
	/// </summary>
	private byte m_nextConnectionId = 1;

	/// <summary>
	/// Only rejects peers once the DedicatedServer reports setup finished. OnPeerConnected also
	/// clears it when the room fills.
	/// </summary>
	public bool AcceptConnections = true;

	/// <summary>
	/// Read-only wrapper over the live list, so its contents change as peers connect and leave.
	/// </summary>
	public IList<ClientInfo> ConnectedPlayers {
		get {
			return m_connectedClients.AsReadOnly();
		}
	}

	public IList<ClientInfo> DisconnectedPlayers {
		get {
			return m_disconnectedClients.AsReadOnly();
		}
	}

	/// <summary>
	/// Must be called before Update or any Send method, because it creates both the writer and the
	/// server. NAT punch is always on; LAN discovery answers are controlled by lanDiscoverable.
	/// </summary>
	public void Init(string connectionKey, int maxClients, int port, int updateTime, bool lanDiscoverable)
	{
		m_dataWriter = new NetDataWriter();
		m_server = new NetServer(this, maxClients, connectionKey);
		m_server.NatPunchEnabled = true;

		m_server.DiscoveryEnabled = lanDiscoverable;
		m_server.UpdateTime = updateTime;
		m_server.Start (port);
	}

	/// <summary>
	/// Drives all callbacks in this class. No connect, receive or disconnect handling happens
	/// unless this is called regularly.
	/// </summary>
	public void Update()
	{
		if (m_server != null) {
			m_server.PollEvents ();
		}
	}

	/// <summary>
	/// Clears both client lists before stopping the socket. After this the null-guarded senders
	/// return early, and the unguarded ones that only loop over the emptied list send nothing.
	/// </summary>
	public void Stop()
	{
		m_connectedClients.Clear ();
		m_disconnectedClients.Clear ();

		if (m_server != null) {
			m_server.Stop ();
			m_server = null;
		}

		Services.Get<NetworkDataManager> ().Clear ();
	}

	#region LiteLib Event Functions

	/// <summary>
	/// Registers a new peer with defaults; its real identity and team come later through
	/// handlePlayerInfo.
	/// </summary>
	public void OnPeerConnected(NetPeer peer)
	{
		// Both conditions must hold. While setup is still unfinished, peers are accepted even when
		// AcceptConnections is false.
		if (!AcceptConnections && Services.Get<DedicatedServer> ().IsServerSetupFinish ()) {
			RiDebug.Log ("[Server] peer " + peer.EndPoint.ToString () + " tried to connect but server is no longer allowing connections");
			m_server.DisconnectPeer (peer);
			return;
		}

		RiDebug.Log ("[Server] peer connected: " + peer.EndPoint.ToString ());
		ClientInfo ci = new ClientInfo ();
		ci.playerId = m_nextConnectionId;
		ci.peer = peer;
		// Placeholder values until PlayerInfo arrives. The team is picked from the teams of the
		// clients already connected.
		ci.playerName = "???";
		ci.selectedCarId = 0x1;
		ci.selectedBoost = 0x1;
		ci.apiUserId = 0;
		ci.teamType = Utils.GetNextAvailableTeam (m_connectedClients);

		//send a welcome message
		m_connectedClients.Add(ci);

		Services.Get<EventManager> ().SendEvent((int)EGameEvents.NetworkServer_ClientConnect, ci, waitUnit: false);
		SendClientConnect (ci);

		// Incremented after the welcome message, so the id sent to the client matches ci.playerId.
		m_nextConnectionId++;

		// Closes the room once the count reaches the room size. For example, with a room of 4, the
		// fourth connection switches the status to InProgress and later peers are turned away.
		if (m_connectedClients.Count >= Services.Get<DedicatedServer>().GetRoomNumer())
		{
			ServerStatus.ChangeStatus(ServerStatus.Status.InProgress);
			AcceptConnections = false;
		}
	}

	/// <summary>
	/// Only the first entry matching the peer is handled. A peer already removed by a Kick method
	/// finds no entry, so nothing is broadcast and no event is raised.
	/// </summary>
	public void OnPeerDisconnected(NetPeer peer, DisconnectReason reason, int socketErrorCode)
	{
		RiDebug.Log ("[Server] peer disconnected: " + peer.EndPoint.ToString () + " because " + reason.ToString ());
		
		byte playerId = 0;

		for (int i = 0; i < m_connectedClients.Count; i++) 
		{
			if (m_connectedClients[i].peer == peer) {
				playerId = m_connectedClients [i].playerId;
				GameEventTypes.EventPlayerDisconnectData options = new GameEventTypes.EventPlayerDisconnectData ();
				options.playerId = playerId;
				options.userId = m_connectedClients [i].apiUserId;

				// Removed before the broadcast, so the leaving peer is not among the recipients of
				// its own PlayerDisconnected message.
				m_disconnectedClients.Add(m_connectedClients [i]);
				m_connectedClients.RemoveAt (i);

				m_dataWriter.Reset ();
				PlayerDisconnected.Write (m_dataWriter, playerId);
				SendToClients (m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);

				Services.Get<EventManager> ().SendEvent((int)EGameEvents.Network_PlayerDisconnected, options);

				break;
			}
		}
	}

	public void OnNetworkError(NetEndPoint endPoint, int socketErrorCode)
	{
		RiDebug.Log ("[Server] Network error from " + endPoint.ToString () + " because " + socketErrorCode.ToString ());
	}

	/// <summary>
	/// The first byte of every client packet is the message type; the rest is read by the matching
	/// message class.
	/// </summary>
	public void OnNetworkReceive(NetPeer peer, NetDataReader reader)
	{
		byte packetType = reader.GetByte();

		switch (packetType)
		{
		case (byte)NetworkMessageType.CancelPrivateMatchRequest:
			{
				// GetPlayerIdByPeer yields -1 for a peer that is not in the connected list, and
				// that -1 is passed on in the event unchanged.
				int cancelRequestCsId = GetPlayerIdByPeer(peer);
				RiDebug.Log("[Server] got cancel private match from " + cancelRequestCsId);
				Services.Get<EventManager>().SendEvent((int)EGameEvents.NetworkServer_ClientCancelMatch, cancelRequestCsId);
				break;
			}
		case (byte)NetworkMessageType.InputCommand:
			{
				ELNONEX.Networking.Messages.InputCommand.Data d = ELNONEX.Networking.Messages.InputCommand.Read (reader);
				ClientInfo ci = GetClientForPeer (peer);
				if (ci != null) {
					// Inputs are queued per client, not applied here; game code consumes
					// lastInputs later. Inputs from unknown peers are dropped.
					ci.lastInputs.Enqueue (d);
				}
				break;
			}
		case (byte)NetworkMessageType.PlayerInfo:
			{
				ELNONEX.Networking.Messages.PlayerInfo.Data d = ELNONEX.Networking.Messages.PlayerInfo.Read (reader);
				handlePlayerInfo (d, peer);
				break;
			}
		case (byte)NetworkMessageType.SkipReplayRequest:
			{
				int skipRequestCsId = -1;
				ClientInfo ci = GetClientForPeer (peer);
				if (ci != null) {
					skipRequestCsId = ci.playerId;
				} 
				RiDebug.Log ("[Server] got skip replay from " + skipRequestCsId);
				Services.Get<EventManager> ().SendEvent ((int)EGameEvents.NetworkServer_ClientSkipReplay, skipRequestCsId);
				break;
			}
		case (byte)NetworkMessageType.MainGameCreated:
			{
				RiDebug.Log ("[Server] got main game created");
				ClientInfo ci = GetClientForPeer (peer);
				if (ci != null) {
					Services.Get<EventManager> ().SendEvent ((int)EGameEvents.NetworkServer_ClientMainGameCreated, ci.playerId);
				}
				break;
			}
            case (byte)NetworkMessageType.LoadingTransitionFinish:
            {
                RiDebug.Log("[Server] got LoadingTransitionFinish created");
                ClientInfo ci = GetClientForPeer(peer);
                if (ci != null)
                {
                    Services.Get<EventManager>().SendEvent((int)EGameEvents.NetworkServer_ClientLoadingTransitionFinish, ci.playerId);
                }
                break;
            }
		case (byte)NetworkMessageType.SendChatMessage:
			{
				RiDebug.Log ("[Server] got chat message");
				// The message is read before the sender is looked up. Unknown senders are ignored,
				// and known ones are relayed to every connected client, the sender included,
				// tagged with the sender's player id.
				string message = SendChatMsg.Read (reader);
				ClientInfo ci = GetClientForPeer (peer);
				if (ci == null) {
					break;
				}
				RecieveChatMsg.Data recieveChat = new RecieveChatMsg.Data ();
				recieveChat.playerId = ci.playerId;
				recieveChat.message = message;    
				m_dataWriter.Reset ();
				RecieveChatMsg.Write (m_dataWriter, recieveChat);
				SendToClients (m_connectedClients, m_dataWriter, SendOptions.ReliableUnordered);      
				break;
			}
		case (byte)NetworkMessageType.HandleMatchData:
			{
				GameEventTypes.MatchInfoEventData data = new GameEventTypes.MatchInfoEventData ();
				// The peer is passed with the data, so the handler can reply to the requester, for
				// example through SendInitClient.
				data.data = SetUpCustomMatch.Read (reader);
				data.peer = peer;
				RiDebug.Log ("[Server] got match data: " + Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(data.data));
				Services.Get <EventManager> ().SendEvent ((int)EGameEvents.NetworkServer_OnGetMatchSetting, data);
				break;
			}
		case (byte)NetworkMessageType.TryAgainPrivateMatchRequest:
			{
				int tryAgainPrivateMatchCsId = GetPlayerIdByPeer (peer);
				RiDebug.Log ("[Server] got try again match from " + tryAgainPrivateMatchCsId);
				Services.Get<EventManager>().SendEvent((int)EGameEvents.OnPeerTryAgain, tryAgainPrivateMatchCsId);
				break;
			}
		case (byte)NetworkMessageType.AddAiPrivateMatchRequest:
			{
				int addAiCsId = GetPlayerIdByPeer (peer);
				RiDebug.Log ("[Server] got add ai match from " + addAiCsId);
				Services.Get<EventManager>().SendEvent((int)EGameEvents.NetworkServer_ClientAddAiMatch, addAiCsId);
				break;
			}
		case (byte)NetworkMessageType.ScoreboardInfoQuery:
			{
				int idx = GetPlayerIdByPeer (peer);
				RiDebug.Log ("[Server] got scoreboard requset "+ idx);
				// The event carries no player id; the requester's id is computed only for the log.
				Services.Get<EventManager>().SendEvent((int)EGameEvents.NetworkServer_ClientScoreboardRequset);
				break;
			}
		case (byte)NetworkMessageType.DebugWin:
			{
				TeamType teamType = ELNONEX.Networking.Messages.DebugWin.Read (reader);
				RiDebug.Log ("[Server] got debug win :" + teamType);
				Services.Get<EventManager>().SendEvent((int)EGameEvents.NetworkServer_DebugWin, teamType);
				break;
			}
            case (byte)NetworkMessageType.EmojiRequest:
                {
                    int playerId = GetPlayerIdByPeer(peer);
                    RiDebug.Log("[Server] got emoji requset :" + playerId);

                    // The relayed emoji keeps the name and team written in the request itself, not
                    // the values stored for this peer.
                    ELNONEX.Networking.Messages.EmojiRequset.Data data = EmojiRequset.Read(reader);

                    SendEmoji(data);
                    break;
                }
		// These types flow from server to client. Receiving one only logs it, and the rest of the
		// packet is not read.
		case (byte)NetworkMessageType.CarBoostState:
		case (byte)NetworkMessageType.TimeFrame:
		case (byte)NetworkMessageType.MetaData:
		case (byte)NetworkMessageType.GameStep:
		case (byte)NetworkMessageType.GoalScored:
		case (byte)NetworkMessageType.InitialLocation:
		case (byte)NetworkMessageType.GamePlayerStatus:
		case (byte)NetworkMessageType.PlayerJoined:
		case (byte)NetworkMessageType.KeepAlive:
			RiDebug.Log ("[Server] Got message that is known but shouldn't have been sent to the server.");
			break;
		default:
			RiDebug.Log ("[Server] Got message that is unknown.");
			break;
		}
	}

	public void OnNetworkReceiveUnconnected(NetEndPoint endPoint, NetDataReader reader, UnconnectedMessageType msgType)
	{
		// Only discovery requests get an answer, a fixed one-byte payload. It is only sent when
		// discovery was enabled in Init.
		if (msgType == UnconnectedMessageType.DiscoveryRequest) {
			RiDebug.Log ("[Server] recieved discovery response. connecting to:" + endPoint.ToString ());
			m_server.SendDiscoveryResponse (new byte[]{ 0x01 }, endPoint);
		}
	}

	public void OnNetworkLatencyUpdate(NetPeer peer, int latency)
	{

	}

	#endregion
	
	public int ConnectedPlayersCount()
	{
		return m_connectedClients.Count;
	}

	/// <summary>
	/// Returns the number of inited clients, not a bool.
	/// </summary>
	public int HasInitedPlayers()
	{
		int count = 0;
		for (int i = 0; i < m_connectedClients.Count; i++) {
			if (m_connectedClients [i].inited) {
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Builds a new list on each call, so callers may change it without touching the connected
	/// list.
	/// </summary>
	public List<ClientInfo> GetInitedPlayers()
	{
		List<ClientInfo> list = new List<ClientInfo> ();
		for (int i = 0; i < m_connectedClients.Count; i++) {
			if (m_connectedClients [i].inited) {
				list.Add(m_connectedClients [i]);
			}
		}
		return list;
	}

	/// <summary>
	/// Walks backwards so that RemoveAt(i) does not shift entries that are still to be checked.
	/// </summary>
	public void KickUnInitedPlayer()
	{
		for (int i = m_connectedClients.Count-1; i >= 0; i--) {
			if (!m_connectedClients [i].inited) {
				NetPeer peer = m_connectedClients [i].peer;
				RiDebug.Log ("[Server] peer " + peer.EndPoint.ToString () + " server is started, but player doesn't inited at all");
				m_server.DisconnectPeer (m_connectedClients [i].peer);
				// Looked up before RemoveAt, while the entry is still in the list, so the lookup
				// succeeds and the user id can be released through DedicatedServer.
				ClientInfo ci = GetClientForPeer (peer);
				if (ci != null) {
					Services.Get<DedicatedServer>().AWSDisconnectPlayer (ci.apiUserId);
				}                
				m_connectedClients.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Removes every entry with this id. With forceDisconnect false the entry is only dropped from
	/// the list; the peer stays connected and DedicatedServer is not told.
	/// </summary>
	public void KickPlayer(byte playerId, bool forceDisconnect = true)
	{
		for (int i = m_connectedClients.Count-1; i >= 0; i--) 
		{
			if (playerId == m_connectedClients [i].playerId) 
			{
				NetPeer peer = m_connectedClients [i].peer;
				RiDebug.LogFormat("[Server] KickPlayer id = {0}, forceDisconnect = {1}", playerId, forceDisconnect);

				if (forceDisconnect)
				{
					m_server.DisconnectPeer (m_connectedClients [i].peer);
					ClientInfo ci = GetClientForPeer (peer);
					if (ci != null) {
						Services.Get<DedicatedServer>().AWSDisconnectPlayer (ci.apiUserId);
					}
				}

				m_connectedClients.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Disconnects every peer and releases each user id, then empties both lists, so the
	/// disconnected history is lost as well.
	/// </summary>
	public void KickAllPlayers()
	{
		for (int i = m_connectedClients.Count-1; i >= 0; i--) 
		{
			NetPeer peer = m_connectedClients [i].peer;
			RiDebug.Log ("[Server] peer " + peer.EndPoint.ToString () + " server is started, but player doesn't inited at all");
			m_server.DisconnectPeer (m_connectedClients [i].peer);
			ClientInfo ci = GetClientForPeer (peer);
			if (ci != null) {
				Services.Get<DedicatedServer>().AWSDisconnectPlayer (ci.apiUserId);
			}
		}
		m_connectedClients.Clear();
		m_disconnectedClients.Clear();
	}

	/// <summary>
	/// Uninited clients still have apiUserId 0 from OnPeerConnected, which is why they are skipped
	/// here.
	/// </summary>
	public List<long> GetInitedPlayerUserIds()
	{
		List<long> list = new List<long> ();
		for (int i = 0; i < m_connectedClients.Count; i++) {
			if (m_connectedClients[i].inited) {
				list.Add(m_connectedClients [i].apiUserId);
			}
		}
		return list;
	}

    /// <summary>
    /// Lists the inited humans first, in connection order, then the AI players with userId -1. For
    /// example, 3 connected clients of which 2 are inited plus 1 AI give an array of 3 entries. The
    /// state is sent to every connected client, inited or not.
    /// </summary>
    public void SendRoomState(int remainingTime, IList<ClientInfo> aiPlayers)
    {
        m_dataWriter.Reset();

        RoomState.Data d = new RoomState.Data();
        d.remainingTime = remainingTime;
        int inited = HasInitedPlayers();
        RoomState.PlayerData[] pds = new RoomState.PlayerData[inited + aiPlayers.Count];

        int count = 0;
        for (int i = 0; i < m_connectedClients.Count; i++)
        {
            if (!m_connectedClients[i].inited)
                continue;
            pds[count].userId = m_connectedClients[i].apiUserId;
            pds[count].playerId = m_connectedClients[i].playerId;
            pds[count].playerName = m_connectedClients[i].playerName;
            pds[count].teamType = m_connectedClients[i].teamType;
            pds[count].selectedCarId = m_connectedClients[i].selectedCarId;
            count++;
        }

        for (int i = 0; i < aiPlayers.Count; i++)
        {
            pds[count].userId = -1;
            pds[count].playerId = aiPlayers[i].playerId;
            pds[count].playerName = aiPlayers[i].playerName;
            pds[count].teamType = aiPlayers[i].teamType;
            pds[count].selectedCarId = aiPlayers[i].selectedCarId;
            count++;
        }

        d.players = pds;

        RoomState.Write(m_dataWriter, d);
        SendToClients(m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);
    }

	public void SendSyncGoal(SyncGoal.Data data)
	{
		m_dataWriter.Reset ();
		SyncGoal.Write (m_dataWriter, data);
		SendToClients (m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);
	}

	public void SendGameOverInfo(GamePlayerStats.Data data)
	{
		m_dataWriter.Reset ();
		GamePlayerStats.Write (m_dataWriter, data);
		SendToClients (m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);
	}

	public void SendScoreboardInfo(GamePlayerStats.Data data)
	{
		m_dataWriter.Reset ();
		GamePlayerStats.WriteScoreboard (m_dataWriter, data);
		SendToClients (m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);
	}

	/// <summary>
	/// Built by hand as a type byte followed by an int and sent to one client only. An unknown id
	/// returns without sending anything.
	/// </summary>
	public void SendAchievementInfo(byte playerID, int type)
	{
		m_dataWriter.Reset ();
        m_dataWriter.Put((byte)(NetworkMessageType.PlayAckevementSound));
        m_dataWriter.Put(type);
        ClientInfo clientInfo = GetClientForId (playerID);
		if (clientInfo == null) {
			return;
		}
		clientInfo.peer.Send (m_dataWriter, SendOptions.ReliableOrdered);
	}

	/// <summary>
	/// Sends only to clients whose lastSerial has moved past the serial last sent to them. For
	/// example, lastSerial 12 with SendSerial 10 sends serial 12 and records 12, and the next call
	/// skips that client until a newer serial arrives.
	/// </summary>
	public void SendTimeFrameState(TimeFrameState.Data data)
	{
		for (int i = 0; i < m_connectedClients.Count; i++) {
			ClientInfo ci = m_connectedClients [i];
			if (ci.lastSerial <= ci.SendSerial) {
				continue;
			}

			m_dataWriter.Reset ();

			// The same data object is stamped with each client's own serial just before it is
			// written, so every client receives its own value.
			data.serialNum = ci.lastSerial;
			ci.SendSerial = ci.lastSerial;
			TimeFrameState.Write (m_dataWriter, data);
			// Sequenced delivery lets late frames be dropped instead of delaying newer ones.
			m_connectedClients [i].peer.Send (m_dataWriter, SendOptions.Sequenced);
		}
	}

    public void SendUpdateBoostNode(UpdateBoostNode.Data bnd)
    {
		m_dataWriter.Reset ();
        UpdateBoostNode.Write (m_dataWriter, bnd);
		SendToClients (m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);
    }

    public void SendGameTime(int time)
    {
        m_dataWriter.Reset();
        GameTime.Write(m_dataWriter, time);
        SendToClients(m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);
    }

	/// <summary>
	/// Sent only to the new peer, carrying the id it was assigned and a fixed version value.
	/// </summary>
	public void SendClientConnect(ClientInfo ci)
	{
		m_dataWriter.Reset ();
        ClientConnected.Data cc = new ClientConnected.Data();
        cc.playerId = ci.playerId;
        cc.version = 60;
        ClientConnected.Write (m_dataWriter, cc);
		ci.peer.Send (m_dataWriter, SendOptions.ReliableOrdered);
	}

	public void SendInitClient(ClientInfo ci, SetUpCustomMatch.Data data)
	{
		m_dataWriter.Reset ();
		SetUpCustomMatch.Write (m_dataWriter, data);
		ci.peer.Send(m_dataWriter, SendOptions.ReliableOrdered);
	}

	public void SendBattleStart(StartBattle.Data data)
	{
		m_dataWriter.Reset ();
		StartBattle.Write (m_dataWriter, data);
		SendToClients (m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);
	}

    public void SendGameStepChanged(GameStep step)
    {
        SendStepChangedToClient(m_connectedClients, step);
    }

    /// <summary>
    /// Wraps the single client in a list so it can reuse the same path as the broadcast. An unknown
    /// id sends nothing.
    /// </summary>
    public void SendGameStepChangedToSpecificClient(GameStep step, byte playerId)
    {
        ClientInfo clientInfo = GetClientForId(playerId);
        if (clientInfo == null)
        {
            return;
        }
        List<ClientInfo> targetClient = new List<ClientInfo>();
        targetClient.Add(clientInfo);

        SendStepChangedToClient(targetClient, step);
    }

    private void SendStepChangedToClient(List<ClientInfo> clients, GameStep step)
    {
        m_dataWriter.Reset();
        GameStepChange.Write(m_dataWriter, step);
        SendToClients(clients, m_dataWriter, SendOptions.ReliableOrdered);
    }

    /// <summary>
    /// Entries follow the order of vehicles and take each vehicle's stored start position and
    /// rotation, along with the ball's start position and force.
    /// </summary>
    public void SendInitialLocations(List<BulletVehicle> vehicles, Vector3 ballPos, Vector3 ballStartForce)
	{
		m_dataWriter.Reset ();
		InitialLocations.Data d = new InitialLocations.Data ();
		d.ballPos = ballPos;
		d.ballStartForce = ballStartForce;
		InitialLocations.PlayerData[] pds = new InitialLocations.PlayerData[vehicles.Count];

		for (int i = 0; i < vehicles.Count; i++) {
			BulletVehicle bv = vehicles [i];
			InitialLocations.PlayerData pd = new InitialLocations.PlayerData ();
			pd.playerId = bv.playerId;
			pd.position = bv.VehicleData.startPos;
			pd.rotation = bv.VehicleData.startRotate;
			pds [i] = pd;
		}

		d.positions = pds;

		InitialLocations.Write (m_dataWriter, d);
		SendToClients (m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);
	}

    public void SendCaptureFlag(CaptureFlagMessage.Data data)
    {
        m_dataWriter.Reset();
        CaptureFlagMessage.Write(m_dataWriter, data);
        SendToClients(m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);
    }

    

    public void SendCarCrash(CarCrash.Data bnd)
	{
		m_dataWriter.Reset ();
		CarCrash.Write (m_dataWriter, bnd);
		SendToClients (m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);
	}

	public void SendCarRespawn(CarRespawn.Data bnd)
	{
		m_dataWriter.Reset ();
		CarRespawn.Write (m_dataWriter, bnd);
		SendToClients (m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);
	}

	/// <summary>
	/// Written by hand as a type byte followed by the remaining time as an int.
	/// </summary>
	public void SendCountdown(int remainTime)
	{
		m_dataWriter.Reset ();
        m_dataWriter.Put((byte)(NetworkMessageType.CountdownStart));
        m_dataWriter.Put(remainTime);
		SendToClients (m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);
	}

    public void SendMatchId(long matchId)
    {
        m_dataWriter.Reset();
        Messages.MatchId.Write(m_dataWriter, matchId);
        SendToClients(m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);
    }

	public void SendSFXIndex(int soundIndex)
	{
		if (m_server == null) {
			return;
		}
		m_dataWriter.Reset ();
		m_dataWriter.Put ((byte)NetworkMessageType.PlaySFX);
		// Narrowed to a byte, so indexes above 255 wrap; for example, 256 is sent as 0.
		m_dataWriter.Put ((byte)soundIndex);
		SendToClients (m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);
	}

    public void SendEmoji(EmojiRequset.Data emojiRequset)
    {
        if (m_server == null)
        {
            return;
        }
        m_dataWriter.Reset();
        EmojiResponse.Data emojirespone = new EmojiResponse.Data();
        emojirespone.playerName = emojiRequset.playerName;
        emojirespone.teamType = emojiRequset.teamType;
        emojirespone.index = emojiRequset.index;
        EmojiResponse.Write(m_dataWriter, emojirespone);
        SendToClients(m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);
    }

	#region helpers
	/// <summary>
	/// Sends the same writer contents to each client in turn. The caller must not reset the writer
	/// until this returns.
	/// </summary>
	private void SendToClients(List<ClientInfo> clients, NetDataWriter dw, SendOptions options)
	{
		for (int i = 0; i < clients.Count; i++) {
			clients [i].peer.Send (dw, options);
		}
	}

	/// <summary>
	/// Skips by playerId rather than by reference, so any client sharing that id is skipped too.
	/// </summary>
	private void SendToAllClientsExcept(ClientInfo exceptionClient, NetDataWriter dw, SendOptions options)
	{
		for (int i = 0; i < m_connectedClients.Count; i++) {
			if (m_connectedClients [i].playerId == exceptionClient.playerId) {
				continue;
			}
			m_connectedClients [i].peer.Send (dw, options);
		}
	}

	/// <summary>
	/// Searches only the connected list, so peers that were kicked or already disconnected give
	/// null.
	/// </summary>
	public ClientInfo GetClientForPeer(NetPeer peer)
	{
		for (int i = 0; i < m_connectedClients.Count; i++) {
			ClientInfo ci = m_connectedClients [i];

			if (ci.peer == peer) {
				return ci;
			}
		}
		return null;
	}

	public ClientInfo GetClientForId(byte playerId)
	{
		for (int i = 0; i < m_connectedClients.Count; i++) {
			ClientInfo ci = m_connectedClients [i];
		
			if (ci.playerId == playerId) {
				return ci;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first match. Uninited clients have apiUserId 0, so a lookup for 0 can return one
	/// of them.
	/// </summary>
	public ClientInfo GetClientByUserId(long userId)
	{
		for (int i = 0; i < m_connectedClients.Count; i++) {
			ClientInfo ci = m_connectedClients [i];
			
			if (ci.apiUserId == userId) {
				return ci;
			}
		}
		return null;
	}

	/// <summary>
	/// Gives -1 instead of null for an unknown peer, which lets callers log or send the id without
	/// a null check.
	/// </summary>
	public int GetPlayerIdByPeer(NetPeer peer)
	{
		int returnId = -1;
		ClientInfo client = GetClientForPeer (peer);
		if (client != null) {
			returnId = client.playerId;
		}

		return returnId;
	}

	public void DisconnectByPeer(NetPeer peer)
	{
		m_server.DisconnectPeer (peer);
	}
	#endregion

	/// <summary>
	/// Checks run in a fixed order: the peer must be known, the team must not be NONE,
	/// DedicatedServer must accept the user id and session key, and the user id must not already be
	/// taken. Any failure after the first disconnects the peer and leaves ci uninited.
	/// </summary>
	void handlePlayerInfo(PlayerInfo.Data pid, NetPeer peer)
	{
		RiDebug.Log ("[Server] got player info " + pid.ToString ());
		ClientInfo ci = GetClientForPeer (peer);
		if (ci == null) {
			RiDebug.LogError ("this client doesn't connect to the pvpServer");
			return;
		}

		if (pid.team == TeamType.NONE) {
			RiDebug.LogError ("this client team type is invalid");
			m_server.DisconnectPeer (peer);
			return;
		}

        // This runs before the duplicate check, so a peer that is then refused as a duplicate has
        // already passed AWSConnectPlayer.
        if (!Services.Get<DedicatedServer>().AWSConnectPlayer(pid.userId, pid.gameliftsessionkey)) {
            RiDebug.LogError("[AWS] AwsConnectPlayer Failed");
            m_server.DisconnectPeer (peer);
			return;
		}

		// ci is in the list too, and its apiUserId is 0 until set below, so a first PlayerInfo
		// does not match itself. A second PlayerInfo with the same non-zero userId from the same
		// peer does match and disconnects it. A userId of 0 never counts as a duplicate.
		for (int i = 0; i < m_connectedClients.Count; i++) {
			if (pid.userId != 0 && m_connectedClients [i].apiUserId == pid.userId) {
				RiDebug.Log ("[Server] player connect to the same match, disconnecting");

				m_server.DisconnectPeer (peer);
				return;
			}
		}

		ci.inited = true;
		ci.selectedCarId = pid.selectedCarId;
        ci.selectedUnitId = pid.selectedUnitId;
		ci.selectedBoost = pid.selectedBoostTrail;
        ci.selectedCarDamage = pid.selectedCarDamage;
        ci.selectedCarLevel = pid.selectedCarLevel;
        ci.selectedTrailSku = pid.selectedTrailSku;
        ci.selectedTopperSku = pid.selectedTopperSku;
        ci.selectedWheelSku = pid.selectedWheelSku;
        ci.teamType = pid.team;
		ci.apiUserId = pid.userId;
		ci.skillCards = pid.skillCards;
		ci.GameLiftPlayerSessionId = pid.gameliftsessionkey;

		// A missing name falls back to the id, so player 3 becomes "Guest3".
		if (string.IsNullOrEmpty (pid.playerName)) {
			ci .playerName = "Guest" + ci.playerId;
		} else {
			ci.playerName = pid.playerName;
		}
        
        m_dataWriter.Reset ();
		PlayerJoined.Data pj = new PlayerJoined.Data ();
		pj.name = ci.playerName;
		pj.playerId = ci.playerId;
		pj.team = ci.teamType;
		pj.userId = ci.apiUserId;
		PlayerJoined.Write (m_dataWriter, pj);
		// The joining client is left out of this broadcast; it learns about the other players from
		// messages such as RoomState.
		SendToAllClientsExcept (ci, m_dataWriter, SendOptions.ReliableUnordered);

		// Raised only after the client is fully filled in and announced, so handlers see its final
		// team, user id and name.
		Services.Get<EventManager> ().SendEvent((int)EGameEvents.NetworkServer_ClientInited, ci);
	}

    /// <summary>
    /// Like the senders below, it does nothing after Stop or before Init because of the null check.
    /// </summary>
    public void SendChangeBallMovingPos(Vector3 startPos, Vector3 endPos)
    {
        if (m_server == null)
        {
            return;
        }
        m_dataWriter.Reset();
        ChangeBallMovingPos.Data changeBallMovingPos = new ChangeBallMovingPos.Data();
        changeBallMovingPos.StartPos = startPos;
        changeBallMovingPos.EndPos = endPos;
        ChangeBallMovingPos.Write(m_dataWriter, changeBallMovingPos);
        SendToClients(m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);

    }

    public void SendChangeScore(TeamType team, int changeScore)
    {
        if (m_server == null)
        {
            return;
        }
        m_dataWriter.Reset();
        ChangeSocre.Data changeSocreData = new ChangeSocre.Data();
        changeSocreData.changeScore = changeScore;
        changeSocreData.team = team;
        ChangeSocre.Write(m_dataWriter, changeSocreData);
        SendToClients(m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);
    }

    public void SendBallExplosion(CoinGameClientFlowManager.ExplosionType type,Vector3 explosionPos)
    {
        if (m_server == null)
        {
            return;
        }
        m_dataWriter.Reset();
        PlayBallExplosion.Data data = new PlayBallExplosion.Data();
        data.ExplosionType = type;
        data.ExplosionPos = explosionPos;
        PlayBallExplosion.Write(m_dataWriter, data);
        SendToClients(m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);
    }

    /// <summary>
    /// Broadcasts the reset time as given, without checking its value.
    /// </summary>
    public void SendResetBallTime(float resetTime)
    {
        if (m_server == null)
        {
            return;
        }
        m_dataWriter.Reset();
        MiniGameResetBallTime.Data resetTimeData = new MiniGameResetBallTime.Data();
        resetTimeData.ResetTime = resetTime;
        MiniGameResetBallTime.Write(m_dataWriter, resetTimeData);
        SendToClients(m_connectedClients, m_dataWriter, SendOptions.ReliableOrdered);
    }
}
}
