/*
 * Runs a party matchmaking test. It registers shared services, spawns one RobotMatchClient per
 * team slot, groups them into teams once all have logged in, has each team host invite its
 * members, and starts matchmaking for every robot once all are ready. Each callback scans every
 * client's ReadyToMatch or IsStartToMatch flag and returns early until the last one reports.
 */
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;
using System.Collections.Generic;
using UnityEngine;

public class RobotMatchController : MonoBehaviour
{
    public const float CREATE_ROBOT_INTERVAL_TIME = 0.5f;
    /// <summary>
    /// Team size that every robot sends with invitations and matchmaking starts.
    /// </summary>
    public const int TEST_TEAM_SIZE = 3;
    private int m_testRobotNum = 0;
 
    private Dictionary<int, RobotMatchClient> m_allClients = new Dictionary<int, RobotMatchClient>();
    /// <summary>
    /// Team sizes in creation order; the default {2, 1, 2, 1} makes 6 robots in four teams.
    /// </summary>
    private List<int> m_teamNumbers = new List<int>() { 2, 1, 2, 1 };

    /// <summary>
    /// Group index to members, with the host at index 0.
    /// </summary>
    private Dictionary<int, List<RobotMatchClient>> m_groupMembers = new Dictionary<int, List<RobotMatchClient>>();

    /// <summary>
    /// Totals the team sizes before any robot is created, so the robot count matches what
    /// GroupRobot consumes.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < m_teamNumbers.Count; i++)
        {
            m_testRobotNum += m_teamNumbers[i];
        }
        Init();
        StartCoroutine(CreateRobot());
    }

    private void FixedUpdate()
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.UpdateTime, Time.deltaTime);
    }

    private void Init()
    {
        Services.Set<EventManager>(new EventManager());
        Services.Set<ResourceManager>(new ResourceManager());
        Services.Set<PlayerManager>(new PlayerManager());
        Services.Set<MainGameDataManager>(new MainGameDataManager());
        Services.Set<NetworkDataManager>(new NetworkDataManager());
        Services.Set<ri.StadiumDataService>(new ri.StadiumDataService());
        Services.Set<ELNONEX.HTTPRequests.HttpRequestManager>(new ELNONEX.HTTPRequests.HttpRequestManager());
        Services.Set<ELNONEX.Service.CountlyService>(new ELNONEX.Service.CountlyService());
    }

    /// <summary>
    /// Robot ids run from 0 to m_testRobotNum - 1, which GroupRobot relies on when it reads
    /// m_allClients by consecutive id.
    /// </summary>
    private System.Collections.IEnumerator CreateRobot()
    {
        for (var i = 0; i < m_testRobotNum; ++i)
        {
            var go = new GameObject();
            var matchClient = go.AddComponent<RobotMatchClient>();
            matchClient.Init(i, OnInitFinish);
            yield return new WaitForSeconds(CREATE_ROBOT_INTERVAL_TIME);
        }
    }

    /// <summary>
    /// Keyed by RobotId, so the count reaches the total only once every robot has logged in, in any
    /// order.
    /// </summary>
    private void OnInitFinish(RobotMatchClient matchClient)
    {
        m_allClients[matchClient.RobotId] = matchClient;
        if (m_allClients.Count < m_testRobotNum)
        {
            return;
        }
        RiDebug.LogErrorFormat("[ROBOT MATCH CLIENT] create all robots finish");
        GroupRobot();
    }

    /// <summary>
    /// Assigns robots by consecutive id along m_teamNumbers: with {2, 1, 2, 1}, ids 0 and 1 form
    /// group 0, id 2 group 1, ids 3 and 4 group 2, id 5 group 3. The first robot of each group is
    /// HOST. Solo hosts are marked ready at once, and the others invite their members.
    /// </summary>
    private void GroupRobot()
    {
        m_groupMembers.Clear();
        int groupId = -1;
        int clientId = 0;
        for (int i = 0; i < m_teamNumbers.Count; ++i)
        {
            groupId++;
            List<RobotMatchClient> members = new List<RobotMatchClient>();
            for (int j = 0; j < m_teamNumbers[i]; ++j)
            {
                var curRebotInfo = m_allClients[clientId];
                if (j == 0)
                {
                    curRebotInfo.Type = RobotMatchType.HOST;
                }
                else
                {
                    curRebotInfo.Type = RobotMatchType.INVITEE;
                }
                members.Add(curRebotInfo);
                clientId++;

            }
            m_groupMembers[groupId] = members;
        }

        foreach (var group in m_groupMembers)
        {
            var host = group.Value[0];
            if (group.Value.Count > 1)
            {
                host.InvitePlayer(group.Value.GetRange(1, group.Value.Count - 1), TEST_TEAM_SIZE,OnHostInviteFinish);
            }
            else
            {
                host.ReadyToMatch = true;
            }
        }
    }

    /// <summary>
    /// Marks the finishing host ready, then gives every invitee in every group its invite callback;
    /// this runs once per inviting host.
    /// </summary>
    private void OnHostInviteFinish( RobotMatchClient matchClient)
    {
        RiDebug.LogErrorFormat( "OnHostInviteFinish name = {0}", matchClient.RobotName);
        matchClient.ReadyToMatch = true;
        foreach ( var group in m_groupMembers)
        {
            // host always index 0
            var host = group.Value[0];
            if (group.Value.Count > 1)
            {
                for (var i = 1; i < group.Value.Count; ++i)
                {
                    group.Value[i].OnHostInvitation( (int)host.UserId,OnInviteFinish);
                }
            }
        }
    }

    /// <summary>
    /// Marks one invitee ready and returns until every client is ready; the last one to finish
    /// starts matchmaking for all robots in group order.
    /// </summary>
    private void OnInviteFinish( RobotMatchClient matchClient)
    {
        matchClient.ReadyToMatch = true;
        foreach ( var client in m_allClients)
        {
            if ( !client.Value.ReadyToMatch)
            {
                return;
            }
        }
        RiDebug.LogErrorFormat( "All clients are ready to match!!");

        foreach (var group in m_groupMembers)
        {
            for (int i = 0; i < group.Value.Count; ++i)
            {
                var curClient = group.Value[i];
                 curClient.StartToMatch(OnStartToMatchFinish);
            }
        }
    }

    /// <summary>
    /// Only logs, once every client has its IsStartToMatch flag set.
    /// </summary>
    private void OnStartToMatchFinish( RobotMatchClient client)
    {
        foreach (var c in m_allClients)
        {
            if (!c.Value.IsStartToMatch)
            {
                return;
            }
        }
        RiDebug.LogErrorFormat("All clients are start to match!!!!!!!!!!!!");
    }
}
