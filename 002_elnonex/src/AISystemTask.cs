/*
 * Creates the AI-driven cars for a match and moves them through its phases in response to game
 * events. The constructor builds the six field zones and ten shooting buckets, registers the
 * behaviour node types with the BehaviorParser, creates every AI car for both teams, flags
 * CarManager that all AI cars exist, and then subscribes to the match events. Cars start paused:
 * countdown start sets their tip-off flag, countdown over frees their physics and unpauses them, a
 * ball hit clears tip-off, and game over stops them. Every handler works over the shared m_carsAi
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
using static GameEvents;
using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX.AI;
using ELNONEX.AI.Parser;

public class AISystemTask : ELNONEX.StateManagement.Task
{
    /// <summary>
    /// Six areas along the z axis that each car receives through SetZones; index 0 and 1 are the
    /// goal areas and 2 to 5 split the field into four bands 9 units deep.
    /// </summary>
    private Bounds[] m_zones;
    /// <summary>
    /// Ten buckets of shooting values, indexed by the shoot power level given to each car.
    /// </summary>
    private ELNONEX.Collections.Bucket<float>[] m_shootingBuckets;
    private List<VehicleAI> m_carsAi = new List<VehicleAI>();
    /// <summary>
    /// Per-team running count of created cars, used to give each car a per-team Serial starting at
    /// 1.
    /// </summary>
    private Dictionary<ri.MainGame.TeamType, int> m_numTeamCars = new Dictionary<ri.MainGame.TeamType, int>();

    public AISystemTask()
    {
        m_zones = new Bounds[6];
        // bottom goal area
        m_zones[0] = new Bounds(new Vector3(0, 0, -20.5f), new Vector3(9, 100, 5));
        // top goal area
        m_zones[1] = new Bounds(new Vector3(0, 0, 20.5f), new Vector3(9, 100, 5));
        // bottom field
        m_zones[2] = new Bounds(new Vector3(0, 0, -13.5f), new Vector3(30, 100, 9));
        // mid bottom field
        m_zones[3] = new Bounds(new Vector3(0, 0, -4.5f), new Vector3(30, 100, 9));
        // mid top field
        m_zones[4] = new Bounds(new Vector3(0, 0, 4.5f), new Vector3(30, 100, 9));
        // top field
        m_zones[5] = new Bounds(new Vector3(0, 0, 13.5f), new Vector3(30, 100, 9));

        m_shootingBuckets = new ELNONEX.Collections.Bucket<float>[10];
        float max = 2.0f;
        float min = 10.0f;
        // sub is 2/10 = 0.2, so bucket i holds two copies of 2 - (i+1)*0.2: index 0 holds 1.8,
        // index 4 holds 1.0 and index 9 holds 0.
        float sub = max/min;
        for (int i = 0; i < 10; i++)
        {
            ELNONEX.Collections.Bucket<float> bucket = new ELNONEX.Collections.Bucket<float>(2);
            bucket.AddItem(max - (i+1)*sub);
            bucket.AddItem(max - (i+1)*sub);
            m_shootingBuckets[i] = bucket;
        }

        // Node types are registered before any car is created and built.
        RegisterAIBehaviour();
        CreateCar();
        // OnGameReset reads this flag to choose between creating the cars and resetting the ones
        // that already exist.
        ELNONEX.ServiceLocator<CarManager>.Instance.m_AllAiCarsCreated = true;

		ListenForEvent(EGameEvents.MainGame_Goal,           OnGoalExplosion, false, 99);
		ListenForEvent(EGameEvents.MainGame_CountDownOver,  OnCountdownOver, false, 0);
        ListenForEvent(EGameEvents.MainGame_GameReset,      OnGameReset,     true,  98);
        ListenForEvent(EGameEvents.MainGame_DebugValueChange, OnDebugValueChanged, true, 0);
        ListenForEvent(EGameEvents.MainGame_CountDownStarted, OnCountdownStarted, true, 99);
        ListenForEvent(EGameEvents.MainGame_OnHitBall,      OnBallHit,       true,  99);
        ListenForEvent(EGameEvents.MainGame_GameOver, OnGameOver, true, 0);
    }

    public List<VehicleAI> CarsAi
    {
        get{
            return m_carsAi;
        }
    }

    void RegisterAIBehaviour()
    {
        BehaviorParser behaviorParser = ELNONEX.Utils.Services.Get<BehaviorParser>();
        behaviorParser.addNodeBank<AmIClosestTeamMemberToBall>();
        behaviorParser.addNodeBank<AmIInZone>();
        behaviorParser.addNodeBank<DefendGoal>();
        behaviorParser.addNodeBank<DistanceToBallLT>();
        behaviorParser.addNodeBank<DistanceToGoalCenterGT>();
        behaviorParser.addNodeBank<DistanceToGoalLT>();
        behaviorParser.addNodeBank<FaceBall>();
        behaviorParser.addNodeBank<FaceGoal>();
        behaviorParser.addNodeBank<HaveBoostPercent>();
        behaviorParser.addNodeBank<IsBallInZone>();
        behaviorParser.addNodeBank<IsBallNearXCenter>();
        behaviorParser.addNodeBank<IsBoostCloserThanBall>();
        behaviorParser.addNodeBank<IsBoostCloserThanCenter>();
        behaviorParser.addNodeBank<IsBoostCloserThanGoal>();
        behaviorParser.addNodeBank<IsTipOff>();
        behaviorParser.addNodeBank<Jump>();
        behaviorParser.addNodeBank<Log>();
        behaviorParser.addNodeBank<MoveToCenter>();
        behaviorParser.addNodeBank<MoveToClosestBoost>();
        behaviorParser.addNodeBank<MoveToFrontOfZone>();
        behaviorParser.addNodeBank<MoveToGoalCenter>();
        behaviorParser.addNodeBank<PersueBallTillHit>();
        behaviorParser.addNodeBank<PersueBallWithin>();
        behaviorParser.addNodeBank<PositionSelfToHitballInZone>();
        behaviorParser.addNodeBank<ELNONEX.AI.Random>();
        behaviorParser.addNodeBank<ShootOnGoal>();
        behaviorParser.addNodeBank<IsBallInFrontHalfOfZone>();
        behaviorParser.addNodeBank<PositionSelfToHitFromSide>();
        behaviorParser.addNodeBank<IsTeammateInZone>();
        behaviorParser.addNodeBank<SwapRoles>();
    }
    
    public override void Pause(){}

    public override void Resume(){}

    public override void Show(bool show){}

    public override void Update (float deltaTime)
    {
    }

    public override void Destroy()
    {
        base.Destroy();

        DestroyCar();
    }

    /// <summary>
    /// Adds one team's AI cars to m_carsAi and configures each one. The team's count restarts at 0,
    /// but the list is not cleared, so a second call for the same team adds more cars.
    /// </summary>
    public void CreateCarByTeam(ri.MainGame.TeamType teamType)
    {
        if(!m_numTeamCars.ContainsKey(teamType))
        {
            m_numTeamCars.Add(teamType, 0);
        }
        m_numTeamCars[teamType] = 0;

        int loopCount = 0;
        int aiIdStartNo = 0;

        // The player's team takes its own size less the player; the other team takes the size of
        // the colour the player is not on.
        if(teamType == ELNONEX.Utils.Services.Get<MainGameDataManager>().m_RealPlayerTeamType )
        {
            if(ELNONEX.Utils.Services.Get<MainGameDataManager>().m_RealPlayerTeamType == ri.MainGame.TeamType.Red)
            {
                loopCount = ELNONEX.Utils.Services.Get<MainGameDataManager>().NumTeamRedMember - 1;
            }
            else if(ELNONEX.Utils.Services.Get<MainGameDataManager>().m_RealPlayerTeamType == ri.MainGame.TeamType.Blue)
            {
                loopCount = ELNONEX.Utils.Services.Get<MainGameDataManager>().NumTeamBlueMember -1;
            }
            aiIdStartNo = 0;
        }
        else
        {
            if(ELNONEX.Utils.Services.Get<MainGameDataManager>().m_RealPlayerTeamType == ri.MainGame.TeamType.Red)
            {
                loopCount = ELNONEX.Utils.Services.Get<MainGameDataManager>().NumTeamBlueMember;
            }
            else if(ELNONEX.Utils.Services.Get<MainGameDataManager>().m_RealPlayerTeamType == ri.MainGame.TeamType.Blue)
            {
                loopCount = ELNONEX.Utils.Services.Get<MainGameDataManager>().NumTeamRedMember;
            }
            aiIdStartNo = 1;
        }
        // The player's team gets 10 - 5 = 5, so both teams end up with a range of 5.
        float hittingRange = 5.0f;
        if(ELNONEX.Utils.Services.Get<MainGameDataManager>().m_RealPlayerTeamType == teamType)
        {
            hittingRange = 10.0f - hittingRange;
        }


        for (int i = 0; i < loopCount; i++)
        {
            int carId = ELNONEX.Utils.Services.Get<MainGameDataManager>().selectedCarData.SelectedCarId;
            if(teamType == ri.MainGame.TeamType.Red)
            {
                // The team's car ID array must hold at least loopCount entries, or this index goes
                // out of range.
                carId = ELNONEX.Utils.Services.Get<MainGameDataManager>().m_RedTeamAiCarIds[i];
            }
            else
            {
                carId = ELNONEX.Utils.Services.Get<MainGameDataManager>().m_BlueTeamAiCarIds[i];
            }
            // For a range of 5, the fraction is 0, so no step up happens. Clamping 5 - 1 gives
            // level 4 for every car, which selects the bucket holding 1.0.
            int shootPowerLevel = (int)hittingRange;
            if(i > 0 && hittingRange - shootPowerLevel > 0.4f)
            {
                shootPowerLevel++;
            }
            shootPowerLevel = Mathf.Clamp(shootPowerLevel-1, 0, m_shootingBuckets.Length-1);
            VehicleAI ai = ELNONEX.ServiceLocator<CarManager>.Instance.CreateAiCar(carId, teamType);
            ai.SetZones(m_zones);
            ai.SetShooting(m_shootingBuckets, shootPowerLevel);
            ai.BuildAI();

            m_numTeamCars[teamType]++;
            ai.Serial = m_numTeamCars[teamType];
            // Cars stay paused until OnCountdownOver.
            ai.IsPause = true;
            ai.SetAIID(aiIdStartNo+i);
            m_carsAi.Add(ai);
        }
    }


    public void CreateCar()
    {
        CreateCarByTeam(ri.MainGame.TeamType.Red);
        CreateCarByTeam(ri.MainGame.TeamType.Blue);
    }

    /// <summary>
    /// Puts each car back into its pre-kickoff state. The car is paused and disabled, and any
    /// running coroutines are stopped. CarManager then resets it, and the car's height is set to
    /// 0.058 while its x and z stay as they are.
    /// </summary>
    public void ResetAiCars()
    {
        for (int i = 0; i < m_carsAi.Count; i++)
        {
            m_carsAi[i].SetNeedFlip(false);
            m_carsAi[i].StopAllCoroutines();
            m_carsAi[i].IsPause = true;
            m_carsAi[i].enabled = false;
            ELNONEX.ServiceLocator<CarManager>.Instance.ResetCar(m_carsAi[i]);
            m_carsAi[i].RootTrans.localPosition = new Vector3(m_carsAi[i].RootTrans.localPosition.x, 0.058f, m_carsAi[i].RootTrans.localPosition.z);
        }
    }
    
    /// <summary>
    /// Hands every car back to CarManager for removal and then empties the list, so later handlers
    /// find no cars.
    /// </summary>
    public void DestroyCar()
    {
        for (int i = 0; i < m_carsAi.Count; i++)
        {
            ELNONEX.ServiceLocator<CarManager>.Instance.RemoveAiCar(m_carsAi[i]);
        }
        m_carsAi.Clear();
    }

    EventResult OnCountdownOver(object data)
    {
        for (int i = 0; i < m_carsAi.Count; i++)
        {
            // Turning off isKinematic hands the rigidbody to the physics engine at kickoff.
            m_carsAi[i].RootRig.isKinematic = false;
            m_carsAi[i].IsPause = false;
        }
        OnDebugValueChanged(null);

	    return null;
    }

    EventResult OnGoalExplosion(object data)
    {
        // The goal event carries EventGoalData; each car receives its explosion position.
        EventGoalData goalData = data as EventGoalData;
        for (int i = 0; i < m_carsAi.Count; i++)
        {
            m_carsAi[i].Explosion(goalData.ExplosionPosition);
        }

        return null;
    }

    /// <summary>
    /// Creates the cars if CarManager's flag says they are not all created; otherwise it resets the
    /// existing ones.
    /// </summary>
    EventResult OnGameReset (object eventData)
    {
        if(!ELNONEX.ServiceLocator<CarManager>.Instance.m_AllAiCarsCreated)
        {
            CreateCar();
        }
        else
        {
            ResetAiCars();
        }
        return null;
	}

    EventResult OnDebugValueChanged(object eventData)
    {
        return null;
    }


    EventResult OnCountdownStarted(object eventData)
    {
        for (int i = 0; i < m_carsAi.Count; i++)
        {
            // Tip-off stays set from countdown start until the first ball hit clears it in
            // OnBallHit.
            m_carsAi[i].SetTipOff(true);
        }
        ManagerComponent<SoundManager>.Instance.PlaySfx(4, false, false, 0f, 0.5f, 1f);
        return null;
    }

    EventResult OnBallHit(object eventData)
    {
        for (int i = 0; i < m_carsAi.Count; i++)
        {
            m_carsAi[i].SetTipOff(false);
        }
        return null;
    }

    /// <summary>
    /// Stops the wheels and pauses every car at the end of the match; the cars stay in the list.
    /// </summary>
    private EventResult OnGameOver(object eventData)
    {
        for (int i = 0; i < m_carsAi.Count; i++)
        {
            m_carsAi[i].StopWheels();
            m_carsAi[i].IsPause = true;
        }
        return null;
    }
}
