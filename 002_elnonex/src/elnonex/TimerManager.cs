using System.Collections.Generic;
using ELNONEX.Event;

namespace ELNONEX
{
    /// <summary>
    /// Counts the scheduled timers on every frame's MainGame_Update event and calls each one's
    /// callback when it is up. A timer that does not repeat is removed before its callback runs,
    /// so the callback may Reset and Add it again.
    /// </summary>
    public class TimerManager : IDestroyable
    {
        private List<Timer> m_timers = new List<Timer>();
        private EventListener m_eventListener;

        public TimerManager()
        {
            m_eventListener = new EventListener();
            m_eventListener.ListenForEvent((int)EGameEvents.MainGame_Update, OnUpdate);
        }

        /// <param name="repeat">True keeps the timer after it is up: it starts counting again.</param>
        public Timer Schedule(float duration, Timer.OnTimerUp callback, object data = null, bool repeat = false)
        {
            Timer timer = new Timer(duration, callback, data);
            timer.Repeat = repeat;
            return Add(timer);
        }

        public Timer Add(Timer timer)
        {
            if (!m_timers.Contains(timer))
            {
                m_timers.Add(timer);
            }
            return timer;
        }

        public void Remove(Timer timer)
        {
            m_timers.Remove(timer);
        }

        public void RemoveAll()
        {
            m_timers.Clear();
        }

        public void Update(float deltaTime)
        {
            Timer[] timers = m_timers.ToArray();
            for (int i = 0; i < timers.Length; ++i)
            {
                if (!m_timers.Contains(timers[i]))
                {
                    continue;
                }

                if (timers[i].Update(deltaTime))
                {
                    if (timers[i].Repeat)
                    {
                        timers[i].Reset();
                    }
                    else
                    {
                        m_timers.Remove(timers[i]);
                    }
                    if (timers[i].Callback != null)
                    {
                        timers[i].Callback(timers[i]);
                    }
                }
            }
        }

        public void Destroy()
        {
            m_eventListener.Destroy();
            m_timers.Clear();
        }

        private EventResult OnUpdate(object eventData)
        {
            Update((float)eventData);
            return null;
        }
    }
}
