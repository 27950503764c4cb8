/*
 * Drives a computer-controlled vehicle by combining the shared base controller with an AI data
 * object that holds the vehicle, this controller and its team. The constructor subscribes to ball,
 * flag, hit, countdown and tutorial events, and these set the AI's target, tip-off state, freeze
 * and visibility. Each frame, OnUpdate waits out a random start delay, then either restarts the AI
 * role when the ball leaves the zone it was last seen in or runs the AI. Each fixed step drains
 * boost while boosting, applies career-mode limits to opponent AI, runs physics and then clears
 * the one-step jump and bicycle inputs. The ball transform must be set through SetBall or the
 * creation events before OnUpdate reads its position.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using ri;
using ELNONEX;
using ELNONEX.AI;
using ELNONEX.Event;
using ELNONEX.Collections;
using ELNONEX.RB.Data;
using static ELNONEX.RB.Enums;
using ELNONEX.Utils;

public class VehicleCtrlAI : ELNONEX.VehicleCtrl
{
    /// <summary>
    /// Carries all AI state; its Ball, Zones, ShotAccuracy and PlayerId are filled in later through
    /// the public setters and event handlers.
    /// </summary>
    private ELNONEX.AI.VehicleAIData m_aiData;
    /// <summary>
    /// Invalid means no zone has been recorded yet; the first active frame only records the ball's
    /// zone and does not start a role.
    /// </summary>
    private ZoneType m_previousBallZone = ZoneType.Invalid;
    /// <summary>
    /// Separate from the base m_freeze: while set, both OnUpdate and OnFixedUpdate return at once,
    /// so the physics step is skipped as well.
    /// </summary>
    private bool m_aiFreeze;
    /// <summary>
    /// Seconds left before the AI may act; set to a random value when the countdown starts.
    /// </summary>
    private float m_delayStartToRunTime;
    /// <summary>
    /// The same object the base constructor stores in m_vehicleData, kept here under a second name.
    /// </summary>
    private ELNONEX.VehicleSimulationData m_vehicleSimulateData;

    /// <summary>
    /// The base constructor runs first and creates m_eventListener, so these subscriptions are
    /// added to that same listener.
    /// </summary>
    public VehicleCtrlAI(ELNONEX.VehicleSimulationData targetVehicle) : base(targetVehicle)
    {
        m_vehicleSimulateData = targetVehicle;
        m_aiData = new VehicleAIData();
        m_aiData.Vehicle = targetVehicle.BulltVehicleObj;
        m_aiData.ctrlObj = this;
        m_aiData.Team = targetVehicle.BulltVehicleObj.TeamType;
        m_eventListener.ListenForEvent(EGameEvents.MainGame_BallCreated, OnBallCreated, 0);
        m_eventListener.ListenForEvent(EGameEvents.MainGame_FlagCreated, OnFlagCreated, 0);
        m_eventListener.ListenForEvent(EGameEvents.MainGame_OnHitBall, OnBallHit, 0);
        m_eventListener.ListenForEvent(EGameEvents.MainGame_CountDownStarted, OnCountdownStarted, 0);
        m_eventListener.ListenForEvent(EGameEvents.FTUE_SET_AI_FREEZE, OnSetAIFreeze, 0);
        m_eventListener.ListenForEvent(EGameEvents.FTUE_SET_AI_DISPLAY, OnSetAIDisplay, 0);
        m_eventListener.ListenForEvent(EGameEvents.FTUE_SET_AI_CAR_NAME, OnSetAICarName, 0);
    }

    public override void OnFixedUpdate()
    {
        if (m_aiFreeze)
            return;

        if (m_vehicleSimulateData.vehicleParams.isBoost)
        {
            // Spreads a full 100-point tank over the boost time: for 2 s total and a 0.02 s step
            // that is 100 steps of 1 point each. SetBoostValue ignores the change while boost is
            // disabled.
            float decreaseValue = 100.0f / (m_vehicleData.GetBoostTotalTime() / Time.fixedDeltaTime);
            float value = m_boostValue;
            value -= decreaseValue;
            value = Mathf.Max(0.0f, value);
            SetBoostValue(value);
        }

        // An empty tank switches boost off, even if the AI asked for it this step.
        if (m_boostValue <= 0.0f)
        {
            m_vehicleSimulateData.vehicleParams.isBoost = false;
        }
        
        if (Services.Has<CareerModeService>())
        {
            CareerModeService careerService = Services.Get<CareerModeService>();
            // Career limits apply only to the opponents' AI. The boost ban and the throttle cap are
            // reapplied on every fixed step, just before physics runs.
            if (careerService.IsCareerMode() && m_aiData.Team == MainGameDataManager.DEFAULT_OPPONENT_TEAM_TYPE)
            {
                CareerModeService.CareerMatchInfo matchInfo = careerService.SelectedMatchInfo;
                if (!matchInfo.opponent_can_boost)
                {
                    m_vehicleSimulateData.vehicleParams.isBoost = false;
                }
                // Both the simulated input and the controller's own input are clamped to plus or
                // minus the match's maximum throttle.
                m_vehicleSimulateData.vehicleParams.throttle = Mathf.Clamp(m_vehicleSimulateData.vehicleParams.throttle, -matchInfo.opponent_max_throttle, matchInfo.opponent_max_throttle);
                m_vehicleParams.throttle = Mathf.Clamp(m_vehicleParams.throttle, -matchInfo.opponent_max_throttle, matchInfo.opponent_max_throttle);
            }
        }
        
        // Physics reads the inputs after the limits above; jump and bicycle are then cleared so
        // each request acts for a single step.
        m_vehicleSimulateData.UpdatePhysics();
        m_vehicleSimulateData.vehicleParams.isJump = false;
        m_vehicleSimulateData.vehicleParams.isBicycle = false;
    }

    public override void OnUpdate()
    {
        if (m_aiFreeze)
        {
            return;
        }
        if (m_freeze)
        {
            return;
        }

        // The countdown delay is spent before any zone tracking, so AI vehicles leave the start at
        // staggered times.
        if (m_delayStartToRunTime > 0)
        {
            m_delayStartToRunTime -= Time.deltaTime;
            return;
        }

        if (m_previousBallZone == ZoneType.Invalid)
        {
            m_previousBallZone = m_aiData.GetBallsCurrentZone();
        }
        else if (!m_aiData.IsPointInZone(m_previousBallZone, m_aiData.Ball.transform.position))
        {
            // Restarting the role ends this frame's update; UpdateAI runs again on the next frame.
            m_previousBallZone = m_aiData.GetBallsCurrentZone();
            // In the coin game modes the AI always plays the coin-game role instead of choosing
            // one.
            if (Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_1
                || Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_2
                || Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_3)
            {
                m_aiData.StartRole((int)Role.CoinGame, true, false);
            }
            else
            {
                m_aiData.StartRole(m_aiData.DetermineNewRole(), true, false);
            }
            return;
        }
        // Runs only while the ball stays inside the zone recorded earlier.
        m_aiData.UpdateAI();

        //AI Double Jump Logic here
        foreach (var collision in m_aiData.Vehicle.VehicleCollisions)
        {
            // Each entry's Value is compared with Time.time as a timestamp: a collision recorded
            // at 10.0 s triggers Jump(false) at any frame after 10.5 s, once per such entry per
            // frame.
            if ((Time.time - collision.Value) > 0.5f) {
                m_aiData.Jump(false);
            }
        }
        
    }

    public void SetZones(Bounds[] zones)
    {
        m_aiData.Zones = zones;
    }

    /// <summary>
    /// Replaces any earlier accuracy object; Init takes the bucket count and level, then each
    /// bucket is copied to the same index.
    /// </summary>
    public void SetShooting(Bucket<float>[] buckets, int aiLevel)
    {
        m_aiData.ShotAccuracy = new AIShootingAccuracy();
        m_aiData.ShotAccuracy.Init(buckets.Length, aiLevel);
        for (int i = 0; i < buckets.Length; i++)
        {
            m_aiData.ShotAccuracy.SetBucket(buckets[i], i);
        }
    }

    /// <summary>
    /// Shares the coin-mode rule with OnUpdate but starts the role with false as its second
    /// argument; does nothing until the AI data exists.
    /// </summary>
    public void SetTipOff(bool value) 
    {
        if (m_aiData != null)
        {
            m_aiData.SetTipOff(value);
            if (Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_1
                || Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_2
                || Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_3)
            {
                m_aiData.StartRole((int)Role.CoinGame, false, false);
            }
            else
            {
                m_aiData.StartRole(m_aiData.DetermineNewRole(), false, false);
            }
        }
    }

    public void SetAIID(int id)
    {
        m_aiData.PlayerId = id;
    }

    public void BuildAI()
    {
        m_aiData.BuildAI();
    }

    public int GetRole()
    {
        return m_aiData.GetCurrentRole();
    }

    public void SetAiFreeze(bool value)
    {
        m_aiFreeze = value;
        // reset ai state
        m_vehicleSimulateData.UpdatePhysics();
    }

    /// <summary>
    /// The flag and the ball both become the AI's Ball target, so whichever is created last is
    /// followed; a missing object leaves the target unchanged.
    /// </summary>
    EventResult OnFlagCreated(object data)
    {
        if (null == Services.Get<MainGameDataManager>().Flag) return null;

        SetBall(Services.Get<MainGameDataManager>().Flag.transform);
        return null;
    }

    EventResult OnBallCreated(object data)
    {
        if (null == Services.Get<MainGameDataManager>().Ball) return null;

        SetBall(Services.Get<MainGameDataManager>().Ball.transform);
        return null;
    }

    
    /// <summary>
    /// A hit on the ball ends the tip-off, and the countdown (below) starts one; both also restart
    /// the role.
    /// </summary>
    EventResult OnBallHit(object data)
    {
        SetTipOff(false);
        return null;
    }
    
    EventResult OnCountdownStarted(object data)
    {
        SetTipOff(true);
        return null;
    }

    public void SetBall(Transform ballTrans)
    {
        m_aiData.Ball = ballTrans;
    }

    /// <summary>
    /// The three tutorial handlers cast their payload to bool, so any other payload throws an
    /// InvalidCastException.
    /// </summary>
    EventResult OnSetAIFreeze(object data)
    {
        SetAiFreeze((bool)data);
        return null;
    }

    EventResult OnSetAIDisplay(object data)
    {
        m_aiData.Vehicle.gameObject.SetActive((bool)data);
        return null;
    }
    
    EventResult OnSetAICarName(object data)
    {
        m_aiData.Vehicle.ShowPlayerName((bool)data);
        return null;
    }
    
    /// <summary>
    /// Sets m_gameStep before the base handler does the same, so a countdown also clears the
    /// tutorial freeze and draws a start delay from 0 to 1.5 s.
    /// </summary>
    protected override EventResult OnGameStepChanged(object eventData)
    {
        m_gameStep = (GameStep)eventData;
        if (m_gameStep == GameStep.CountDownToStart)
        {
            m_delayStartToRunTime = Random.Range(0f, 1.5f);
            SetAiFreeze(false);
        }
        return base.OnGameStepChanged(eventData);
    }
}
