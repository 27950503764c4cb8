/*
 * Spawns a batch of RobotClient objects when a RobotClient_Start event arrives, after registering
 * the shared services the robots look up. A coroutine creates robots one at a time with a
 * configurable delay and gives each run of m_gamePlayerNum consecutive robots the same id.
 * FixedUpdate broadcasts UpdateTime every physics tick for time-driven services such as timers.
 */
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LiteNetLib.Utils;
using ri.MainGame;

public class RobotClientContoller : MonoBehaviour
{
    private GameEventListener m_eventListener;

    /// <summary>
    /// Seconds between spawns; 0 or less skips the wait, so all robots are created in one frame.
    /// </summary>
    [SerializeField]
    private int m_robotCreateInteval = 1;
    /// <summary>
    /// How many consecutive robots share one id; it divides the loop index, so it must not be 0.
    /// </summary>
    [SerializeField]
    private int m_gamePlayerNum = 1;
    private List<RobotClient> m_robotClients = new List<RobotClient>();

    /// <summary>
    /// Registered in Awake so every service exists before any robot is created.
    /// </summary>
    void Awake()
    {
        Services.Set<EventManager>(new EventManager());
        Services.Set<ResourceManager>(new ResourceManager());
        Services.Set<PlayerManager>(new PlayerManager());
        Services.Set<MainGameDataManager>(new MainGameDataManager());
        Services.Set<NetworkDataManager>(new NetworkDataManager());
        Services.Set<ri.StadiumDataService>(new ri.StadiumDataService());
        Services.Set<ELNONEX.HTTPRequests.HttpRequestManager>(new ELNONEX.HTTPRequests.HttpRequestManager());
        Services.Set<ELNONEX.Service.CountlyService>(new ELNONEX.Service.CountlyService());
        Services.Set<TimerManager>(new TimerManager());
        Services.Set<CreateMatchService>(new CreateMatchService());
    }

    void Start()
    {
        m_eventListener = new GameEventListener();
        // The event supplies the robot count and the region the robots queue in.
        m_eventListener.ListenForEvent(EGameEvents.RobotClient_Start, (eventData) =>
        {
            var robotCreatEvt = (GameEventTypes.RobotManagerStart)eventData;
            StartCoroutine(GenerateRobotClients(robotCreatEvt.numClients, robotCreatEvt.serverAddr));
            return null;
        });
        // Connect and failure events are subscribed but take no action.
        m_eventListener.ListenForEvent(EGameEvents.NetworkClient_OnConnect, (eventData) =>
        {
            return null;
        });
        m_eventListener.ListenForEvent(EGameEvents.ConnectionFailed, (eventData) =>
        {
            return null;
        });
    }

    IEnumerator GenerateRobotClients(int numClients, string serverAddr)
    {
        int currentId = 0;
        for (int i = 0; i < numClients; i++)
        {
            if (m_robotCreateInteval > 0)
            {
                yield return new WaitForSeconds(m_robotCreateInteval);
            }
            var go = new GameObject();
            var robotClient = go.AddComponent<RobotClient>();

            // With m_gamePlayerNum 2, indexes 0, 1, 2, 3 give ids 1, 1, 2, 2.
            currentId = i / m_gamePlayerNum + 1;

            // serverAddr is the panel's server region, where the robots queue; they take the game
            // server address from match-ready data.
            robotClient.Init( currentId, 0, serverAddr);
            m_robotClients.Add(robotClient);
        }
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so each tick sends the
        // same step length.
        Services.Get<EventManager>().SendEvent(EGameEvents.UpdateTime, Time.deltaTime);
    }
}
