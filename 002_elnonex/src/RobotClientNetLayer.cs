/*
 * Adapts NetLayer to a robot by reading the first byte of each server packet as a message type and
 * routing the types a robot reacts to back to its owning RobotClient. SetRobotClient must be
 * called before packets arrive, or those routed cases are skipped. Connects and disconnects are
 * reported as console log events, and a connect also raises RobotClient_Connected.
 */
using LiteNetLib;
using LiteNetLib.Utils;
using ELNONEX;
using ELNONEX.Networking;
using ELNONEX.Networking.Client;
using ELNONEX.Networking.Messages;
using ELNONEX.Networking.Realtime;
using ELNONEX.Networking.Sockets;
using ELNONEX.RB;
using static ELNONEX.RB.Enums;
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Networking.Realtime.Messages;
using ELNONEX.Utils;

public class RobotClientNetLayer : NetLayer
{
    private int m_id;
    private RobotClient robotClientObj;
    /// <summary>
    /// Binds the owning robot and the id shown in logs and connect events.
    /// </summary>
    public void SetRobotClient(int id, RobotClient client)
    {
        m_id = id;
        robotClientObj = client;
    }

    public override void OnNetworkReceive(NetPeer peer, NetDataReader reader)
    {
        // The type byte is read first, so each reader below starts at the message body.
        NetworkType type = (NetworkType)reader.GetByte();
        switch (type)
        {
            // Answers preload by reporting the main game created and then the loading transition
            // finished, without loading anything.
            case NetworkType.MainGamePreloaded:
                {
                    SendMainGameCreated();
                    SendLoadingTransitionFinish();
                }
                break;
            case NetworkType.ClientConnected:
                {
                    if (null != robotClientObj)
                    {
                        ClientConnected.Data data = new ClientConnected.Data();
                        // If the ClientConnected body cannot be read, a default-constructed Data
                        // with version 1 is passed on, so the robot still sets up its match.
                        try
                        {
                            data = ClientConnected.Read(reader);
                        }
                        catch
                        {
                            data.version = 1;
                        }

                        robotClientObj.OnClientInit(data);
                    }
                }
                break;
            case NetworkType.GameStepChange:
                {
                    if (null != robotClientObj)
                    {
                        GameStep point = GameStepChange.Read(reader);
                        robotClientObj.OnServerGameStepChanged(point);
                    }
                }
                break;
            // The server's SetUpCustomMatch reply only triggers sending player info; its body is
            // not read.
            case NetworkType.SetUpCustomMatch:
                {
                    if (null != robotClientObj)
                    {
                        robotClientObj.OnMatchDataSetup();
                    }
                }
                break;
        }
    }

    public override void OnPeerConnected(NetPeer peer)
    {
        base.OnPeerConnected(peer);

        Services.Get<EventManager>().SendEvent(EGameEvents.AddConsoleLog, string.Format("[Client] id:{0} connected to {1}", m_id, peer.EndPoint.ToString()));
        // The peer's port is reported as the match id.
        Services.Get<EventManager>().SendEvent(EGameEvents.RobotClient_Connected, new GameEventTypes.RobotClientConnected() { clientId = m_id,matchId=peer.EndPoint.Port });
    }

    /// <summary>
    /// Only logs; the robot is not told about the disconnect.
    /// </summary>
    public override void OnPeerDisconnected(NetPeer peer, DisconnectReason reason, int socketErrorCode)
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.AddConsoleLog, string.Format("[Client] id:{0} disconnected from because {1}", m_id, reason.ToString()));
    }
}
