/*
 * Animates a vertical reel of head images that spins, slows down and stops on the image picked by
 * headIdx. Start arms a repeating TimerManager tick every 0.015 seconds, and each tick runs Spin.
 * Spin moves the reel down by the current speed, wraps the position every 805 units and writes it
 * to the reel's anchored y. After 0.5 seconds IncreaseBrake lowers the speed by 2 per tick and
 * picks the target once the speed falls under 30. Spin then stops on that target and invokes the
 * completion callback.
 */
using System;
using UnityEngine;
using ELNONEX.Utils;

public class SlotSpinCtrl
{
    const int SPEED_MAX             = 150;
    const int SPEED_MIN             = 10;
    const int SPEED_PREPARE_STOP    = 30;
    const int SPEED_READY_STOP      = 15;
    const int SPEED_DECREASE        = 2;

    const float FULL_SPEED_TIME     = 0.5f;
    const int POS_RESET = 805;

    const float INTERVAL = 0.015f;
    const int HEAD_HEIGHT = 200;
    RectTransform   m_headsRectTrans = null;
    bool    m_isReadyToStop     = false;
    int     m_finalPosY         = 0;
    bool    m_isStop            = false;
    
    
    float   m_timePassed        = 0f;
    int     m_brake             = 0;
    /// <summary>
    /// Holds the reel's y position, not a speed; it starts at 0, and while the reel spins the wrap
    /// below keeps it above -805.
    /// </summary>
    int     m_curSpeed;
    Action  m_onCompletedCallback;
    int     m_headIdx;
    public SlotSpinCtrl( int headIdx, Action completedCallback)
    {
        m_headIdx = headIdx;
        m_onCompletedCallback = completedCallback;
        m_headsRectTrans
            = GameObject.Find("Opponent/Head/ImageBackground/ImageHeads").GetComponent<RectTransform>();
    }

    public void Start()
    {
        StartTimer();
    }
    
    /// <summary>
    /// Re-arms itself after every tick until m_isStop is set, and then schedules no further ticks.
    /// </summary>
    private void StartTimer()
	{
		ELNONEX.Utils.Services.Get<ELNONEX.TimerManager>().Schedule( INTERVAL, new ELNONEX.Timer.OnTimerUp(
			(ELNONEX.Timer timer)=>
		{
            Update();
            if( m_isStop == false)
                StartTimer();
		}), null, false);
	}

	void Update()
	{
        Spin();
    }
    
    void Spin()
    {
        if(m_isStop == true)
            return;

        m_timePassed += INTERVAL;
        if( m_timePassed >= FULL_SPEED_TIME) 
        {
            IncreaseBrake();
        }

        int speed = ( SPEED_MAX - m_brake);
        m_curSpeed -= speed;
        if( m_curSpeed <= -POS_RESET)
        {
            m_curSpeed = ( m_curSpeed + POS_RESET); 
        }

        if( m_isReadyToStop == true && GetCurSpeed() <= SPEED_READY_STOP)
        {
            // This check starts only once the speed is 15 or less, so each tick moves the reel at
            // most 15. The reel stops the first time it comes within 10 of the target and then
            // snaps exactly onto it.
            if( Mathf.Abs(m_finalPosY - m_curSpeed) <= SPEED_MIN)
            {
                m_isStop = true;
                m_curSpeed = m_finalPosY;

                if(m_onCompletedCallback != null)
                    m_onCompletedCallback();
            }
        }

        m_headsRectTrans.anchoredPosition = new Vector3( 0, m_curSpeed, 0);
    }

    private void IncreaseBrake()
    {
        m_brake += SPEED_DECREASE;

        m_brake = Mathf.Min( SPEED_MAX, m_brake);

        // Once the speed would drop below 10, the brake is pinned at 140, which holds the reel at
        // a steady 10 per tick so it can creep onto the target.
        if(GetCurSpeed() < (SPEED_MIN))
        {
            m_brake = (SPEED_MAX - (SPEED_MIN));
        }

        if( m_isReadyToStop == false)
        {
            if( GetCurSpeed() < SPEED_PREPARE_STOP)
            {
                m_isReadyToStop = true; 
                
                // Each head is 200 units tall, so headIdx 2 stops at y -400.
                m_finalPosY =  -(HEAD_HEIGHT * m_headIdx); 
            }
        }
        
    }

    private int GetCurSpeed()
    {
        return ( SPEED_MAX - m_brake);
    }
}
