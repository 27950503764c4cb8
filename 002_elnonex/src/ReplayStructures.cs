/*
 * Holds serializable replay data for one match. A ReplayTimestep is one snapshot of transforms at
 * a match time. A ReplayTimestepGroup turns a queue of snapshots into an array and keeps, with it,
 * the battle and stadium data, its time range, the goal event and the last hit and focus cars.
 * LoopReplayList stores these groups in order and hands them back by index.
 */
using System.Collections.Generic;

using ELNONEX.RB.Data;
using static GameEvents;

using static ELNONEX.Networking.Messages.StartBattle;
using ri.MainGame;

[System.Serializable]
public struct ReplayTimestep
{
    public TransformData[] transformData;
    public float matchTime;

    public void SetMatchTime(float time)
    {
        matchTime = time;
    }
}

[System.Serializable]
public struct HitInfomation
{
    public byte PlayerId;
    public long UserID;
    public float LastHitTime;
    public AchievementSettings.AchievementType HitType;

    public void SetInfomation(byte _playerID, long _userID, float _hitTime, AchievementSettings.AchievementType _hitType)
    {
        PlayerId = _playerID;
        UserID = _userID;
        LastHitTime = _hitTime;
        HitType = _hitType;
    }
}

[System.Serializable]
public struct ReplayTimestepGroup
{
    public Data PlayerBattleData;
    public StadiumResData GameResData;

    /// <summary>
    /// Filled by SetReplayGroup and kept in the queue's order, front first.
    /// </summary>
    public ReplayTimestep[] ReplayGroup;
    public float CurrentTime;
    public float EndTime;
    public float GoalTime;             // 득점이 일어난 시간

    public HitInfomation LastHitCarInfo;
    public HitInfomation LastFocusCarInfo;

    public EventGoalData GoalData;

    public TeamType m_TeamType;

    public void SetStartBattle(Data _battle)
    {
        PlayerBattleData = _battle;
    }

    public void SetStadiumResData(StadiumResData _stadium)
    {
        GameResData = _stadium;
    }

    public void SetReplayGroup(Queue<ReplayTimestep> replayData)
    {
        // Sized to the queue count so CopyTo fills it exactly, oldest step first; an empty queue
        // gives an empty array and the queue itself is not drained.
        ReplayGroup = new ReplayTimestep[replayData.Count];
        replayData.CopyTo(ReplayGroup, 0);
    }

    public void SetGroupTime(float currentTime, float endTime)
    {
        CurrentTime = currentTime;
        EndTime = endTime;
    }

    public void SetLastHitData(LastHitData lastHitCar, LastHitData lastFocusCar, TeamType teamType)
    {
        if (lastHitCar == null)
        {
            RiDebug.LogError("lastHitCar is null");
        }
        if (lastFocusCar == null)
        {
            RiDebug.LogError("lastFocusCar is null");
        }

        // Player id and user id come from the stats data on each car's BulletVehicle component,
        // while hit time and type come from the LastHitData itself.
        ELNONEX.Networking.Messages.GamePlayerStats.PlayerData _lastHitData = lastHitCar.LastHitCar.GetComponent<BulletVehicle>().m_StatsData;
        ELNONEX.Networking.Messages.GamePlayerStats.PlayerData _lastFocusData = lastFocusCar.LastHitCar.GetComponent<BulletVehicle>().m_StatsData;

        LastHitCarInfo.SetInfomation(_lastHitData.playerId, _lastHitData.userID, lastHitCar.LastHitTime, lastHitCar.HitType);
        LastFocusCarInfo.SetInfomation(_lastFocusData.playerId, _lastFocusData.userID, lastFocusCar.LastHitTime, lastFocusCar.HitType);

        m_TeamType = teamType;
    }

    public void SetGoalInfo(EventGoalData goalData, float goalTime)
    {
        GoalData = goalData;
        GoalTime = goalTime;
    }
}

/// <summary>
/// Copies of this struct share one list reference, and Init must run before any other call because
/// the field starts null.
/// </summary>
[System.Serializable]
public struct LoopReplayList
{
    private List<ReplayTimestepGroup> replayList;
    public List<ReplayTimestepGroup> ReplyaList { get { return replayList; } }

    public void Init()
    {
        replayList = new List<ReplayTimestepGroup>();
    }

    public void AddReplayList(ReplayTimestepGroup groupData)
    {
        replayList.Add(groupData);
    }

    public void UpdataList(int index, ReplayTimestepGroup groupData)
    {
        replayList[index] = groupData;
    }

    public bool CheckContains(ReplayTimestepGroup groupData)
    {
        bool checker = false;

        for (int i = 0; i < replayList.Count; i++)
        {
            // Groups count as the same when their EndTime values are exactly equal; no other field
            // is compared.
            if (replayList[i].EndTime == groupData.EndTime)
            {
                checker = true;
                break;
            }
        }

        return checker;
    }

    /// <summary>
    /// Returns a copy of the stored struct, so edits must be written back with UpdataList; past the
    /// end it logs and yields a default group whose arrays are null.
    /// </summary>
    public ReplayTimestepGroup GetReplayGroup(int index)
    {
        if (index >= replayList.Count)
        {
            RiDebug.LogWarningFormat("no replay data can get, idx = {0}, count = {1}", index, replayList.Count);
            return default(ReplayTimestepGroup);
        }

        return replayList[index];
    }

    public int GetLoopCount()
    {
        return replayList.Count;
    }
}
