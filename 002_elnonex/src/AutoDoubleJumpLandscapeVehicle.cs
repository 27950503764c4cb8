/*
 * Drives the bicycle through an endless jump cycle and tunes BicycleMoveRightTurnForce against the
 * Vector3 values sent with Adjuster_DoubleJump events. Two coroutines start each other in turn.
 * The first waits, resets X and jumps with no steering. The second jumps again, steering right and
 * left in turn. Each batch of m_adjustCount * 2 events is averaged, and the force whose average
 * has the highest y is kept as the best. The force then drops by m_intervalValue, and the best
 * values are logged on quit.
 */
using System.Collections;
using UnityEngine;
using ELNONEX.Event;

public class AutoDoubleJumpLandscapeVehicle : TestVehicle 
{   
    /// <summary>
    /// Its parity picks the steer direction of the next second jump; it is never reset.
    /// </summary>
    int _simulateCount;
    
    GameEventListener _gameEventListener;
    int _accumulateCount;
    Vector3 _accumulateNormal = Vector3.zero;
    Vector3 _bestNormal = Vector3.zero;
    
    float _bestForce;

    public float m_timeScale = 1f;
    public float m_startvalue = 0.51f;
    public float m_intervalValue = 0.01f;
    public float m_jumpDuration = 2.2f;
    public float m_doubleJumpDuration = 0.1f;
    public int m_adjustCount = 20;

    void Start()
    {
        Time.timeScale = m_timeScale;

        InitializeAdjuster();
    }

    void InitializeAdjuster()
    {
        m_startvalue = _vehiclePhysicsAttr.BicycleMoveRightTurnForce;

        // WaitForSecondsRealtime ignores Time.timeScale, so the durations are divided by it to
        // stay in step with game time, e.g. 2.2 at timeScale 2 waits 1.1 real seconds.
        m_jumpDuration *= (1f / m_timeScale);
        m_doubleJumpDuration *= (1f / m_timeScale);

        _gameEventListener = new GameEventListener();
        _gameEventListener.ListenForEvent(EGameEvents.Adjuster_DoubleJump, OnDoubleJumpFinished);

        StartCoroutine(OnJumpCoroutine());
    }

    IEnumerator OnJumpCoroutine()
    {
        yield return new WaitForSecondsRealtime(m_jumpDuration);

        _vehicleSimulationData.ResetPositionX();

        // This wait uses scaled time, unlike the other two waits.
        yield return new WaitForSeconds(0.2f);

        _vehicleSimulationData.vehicleParams.steering = Vector2.zero;
        _vehicleSimulationData.vehicleParams.isJump = true;

        StartCoroutine(OnDoubleJumpCoroutine()); 
    }

    IEnumerator OnDoubleJumpCoroutine()
    {
        yield return new WaitForSecondsRealtime(m_doubleJumpDuration);

        _simulateCount++;

        // The first pass gives count 1 and steers right, the second steers left, and so on.
        _vehicleSimulationData.vehicleParams.steering = (_simulateCount % 2 == 1 ? Vector2.right : Vector2.left);
        _vehicleSimulationData.vehicleParams.isJump = true;

        StartCoroutine(OnJumpCoroutine());
    }

    EventResult OnDoubleJumpFinished(object data)
    {
        Vector3 pos = (Vector3)data;

        _accumulateCount++;
        _accumulateNormal += pos;

        // With the default m_adjustCount of 20, a batch closes after 40 events.
        if (_accumulateCount == (m_adjustCount * 2))
        {
            _accumulateNormal /= _accumulateCount;

            Debug.LogErrorFormat("{0} = {1} = {2}", _simulateCount, _accumulateNormal, _vehiclePhysicsAttr.BicycleMoveRightTurnForce);

            // The first batch only sets the baseline, paired with the force read at start.
            if (_bestNormal == Vector3.zero)
            {
                _bestNormal = _accumulateNormal;
                _bestForce = m_startvalue;
            }

            AdjustVehicleForceValue();
        }
        
        return null;
    }

    void AdjustVehicleForceValue()
    {
        // Only a strictly higher y replaces the best, so ties keep the earlier force.
        if (_accumulateNormal.y > _bestNormal.y)
        {
            _bestNormal = _accumulateNormal;
            _bestForce = _vehiclePhysicsAttr.BicycleMoveRightTurnForce;
        }

        // The force is lowered after every batch, e.g. 0.51 becomes 0.50 with the default step.
        _vehiclePhysicsAttr.BicycleMoveRightTurnForce -= m_intervalValue;

        _accumulateCount = 0;
        _accumulateNormal = Vector3.zero;
    }

    void OnApplicationQuit()
    {
        RiDebug.LogErrorFormat("Best Normal = {0}", _bestNormal);
        RiDebug.LogErrorFormat("Best Bycle Move Right Turn Force = {0}", _bestForce);
    }
}
