using System;

namespace ELNONEX
{
    /// <summary>
    /// Counts time passed up to a duration. A scheduled timer is counted by the TimerManager, which
    /// calls its callback once when the duration is reached and then drops it.
    /// </summary>
    public class Timer
    {
        public delegate void OnTimerUp(Timer timer);

        private static readonly DateTime m_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public float Duration;
        public float TimePassed;
        public object Data;
        public OnTimerUp Callback;
        public bool Repeat;

        public float TimeLeft
        {
            get { return Duration - TimePassed; }
        }

        public Timer(float duration, OnTimerUp callback = null, object data = null)
        {
            Duration = duration;
            Callback = callback;
            Data = data;
        }

        /// <summary>
        /// Adds the time passed; returns true once the duration is reached.
        /// </summary>
        public bool Update(float deltaTime)
        {
            TimePassed += deltaTime;
            return TimePassed >= Duration;
        }

        public void Reset()
        {
            TimePassed = 0f;
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC.
        /// </summary>
        public static long EpocTime()
        {
            return (long)(DateTime.UtcNow - m_epoch).TotalMilliseconds;
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static long EpocTimeSeconds()
        {
            return (long)(DateTime.UtcNow - m_epoch).TotalSeconds;
        }
    }
}
