/*
 * Measures network latency with Pinger objects polled by a one-second timer from TimerManager. An
 * optional repeated pinger is re-triggered every few seconds, and its latest result is kept in
 * LastPing and LastPingLevel. One-shot pings wait in a list until each one finishes or passes its
 * deadline, then report to their callback. Both timers re-add themselves at the end of their
 * handlers, which is what makes them repeat.
 */
using System.Collections.Generic;
using ELNONEX.Utils;

namespace ELNONEX
{
    public class PingService
    {
        struct SinglePingerData
        {
            public Pinger pinger;
            public PingDoneDelegate callback;
            public System.Object userData;
            /// <summary>
            /// Absolute deadline: Timer.EpocTime() at the time of the call plus the timeout in
            /// seconds times 1000.
            /// </summary>
            public long timeoutTime;
        }

        private int m_frequency;
        private Timer m_updateTimer;
        private Timer m_pingAgainTimer;
        private Pinger m_repeatedPinger;
        private int m_lastPing;
        /// <summary>
        /// Holds 4 until the repeated pinger first finishes. An error sets it to -1.
        /// </summary>
        private int m_lastPingLevel = 4;

        private List<SinglePingerData> m_pings = new List<SinglePingerData>();

        public delegate void PingDoneDelegate(int ping, object userData);

        public PingService()
        {
            m_updateTimer = Services.Get<TimerManager>().Schedule(1.0f, Update);
        }

        public int LastPingLevel { get { return m_lastPingLevel; } }
        public int LastPing { get { return m_lastPing; } }

        public void StartRepeatingPing(string serverAddr, int frequencyInSecs = 5)
        {
            // Destroys any earlier repeated pinger and removes its timer first, so only one
            // repeated pinger runs at a time.
            StopRepeatedPing();

            m_repeatedPinger = new Pinger(serverAddr);
            m_frequency = frequencyInSecs;
            m_pingAgainTimer = Services.Get<TimerManager>().Schedule(m_frequency, RestartPing);
        }

        public void Ping(string serverAddress, PingDoneDelegate callback, object data = null, int timeoutInSecs = 30)
        {
            SinglePingerData pingerData = new SinglePingerData();
            pingerData.callback = callback;
            pingerData.pinger = new Pinger(serverAddress);
            pingerData.userData = data;
            // With the default of 30 seconds, the deadline is 30,000 later on the EpocTime scale.
            pingerData.timeoutTime = Timer.EpocTime() + timeoutInSecs * 1000;

            m_pings.Add(pingerData);
        }

        public void StopRepeatedPing()
        {
            RiDebug.Log("stopping ping");
            if (m_repeatedPinger != null)
            {
                m_repeatedPinger.Destroy();
                m_repeatedPinger = null;
            }

            if (m_pingAgainTimer != null)
            {
                Services.Get<TimerManager>().Remove(m_pingAgainTimer);
            }
        }

        private void Update(Timer timer)
        {
            if (this == null)
            {
                return;
            }

            if (m_repeatedPinger != null)
            {
                m_repeatedPinger.Update();
                if (m_repeatedPinger.GetState() == Pinger.State.Done)
                {
                    m_lastPingLevel = m_repeatedPinger.GetPingLevel();
                    m_lastPing = m_repeatedPinger.GetPing();
                }
                else if (m_repeatedPinger.GetState() == Pinger.State.Error)
                {
                    // On error the level becomes -1 and the ping 0, so LastPingLevel tells an
                    // error apart from a measured result.
                    m_lastPingLevel = -1;
                    m_lastPing = 0;
                }
            }
            

            long now = Timer.EpocTime();
            // Walking backwards lets RemoveAt drop the current entry without skipping the next
            // one.
            for (int i = m_pings.Count - 1; i >= 0; i--)
            {
                SinglePingerData pingerData = m_pings[i];
                pingerData.pinger.Update();
                if (pingerData.pinger.GetState() == Pinger.State.Done)
                {
                    if (pingerData.callback != null)
                    {
                        pingerData.callback(pingerData.pinger.GetPing(), pingerData.userData);
                    }

                    pingerData.pinger.Destroy();
                    m_pings.RemoveAt(i);
                }
                else if (now >= pingerData.timeoutTime)
                {
                    if (pingerData.callback != null)
                    {
                        // A timed-out ping reports -1 as its ping. The pinger is destroyed and
                        // removed whether or not a callback was given.
                        pingerData.callback(-1, pingerData.userData);
                    }

                    pingerData.pinger.Destroy();
                    m_pings.RemoveAt(i);
                }
            }

            // Re-adding the timer here schedules the next poll one second later; without this
            // step, polling would stop after the first run.
            m_updateTimer.Reset();
            Services.Get<TimerManager>().Add(m_updateTimer);
        }

        private void RestartPing(Timer timer)
        {
            if (m_repeatedPinger != null)
            {
                m_repeatedPinger.PingAgain();
            }

            // Re-adding the timer makes PingAgain recur every m_frequency seconds until
            // StopRepeatedPing removes it.
            m_pingAgainTimer.Reset();
            Services.Get<TimerManager>().Add(m_pingAgainTimer);
        }
    }
}
