using System;

namespace ELNONEX.Utils
{
    /// <summary>
    /// Moves a value linearly from startVal to endVal over duration seconds, after delay seconds,
    /// handing the value to target every step seconds (on the TimerManager's clock); the last call
    /// gets endVal exactly, then onFinish runs. It starts as soon as it is built.
    /// </summary>
    public class RiLinearTweener
    {
        private float m_startVal;
        private float m_endVal;
        private float m_duration;
        private float m_step;
        private float m_elapsed;
        private Action<float> m_target;
        private Action m_onFinish;
        private Timer m_timer;

        public RiLinearTweener(float startVal, float endVal, float duration, float delay, Action<float> target, float step = 0.03f, Action onFinish = null)
        {
            m_startVal = startVal;
            m_endVal = endVal;
            m_duration = duration;
            m_step = step;
            m_target = target;
            m_onFinish = onFinish;

            if (delay > 0f)
            {
                m_timer = Services.Get<TimerManager>().Schedule(delay, OnDelayDone);
            }
            else
            {
                Begin();
            }
        }

        /// <summary>
        /// Ends the tween where it is; target and onFinish are not called again.
        /// </summary>
        public void Stop()
        {
            if (m_timer != null)
            {
                Services.Get<TimerManager>().Remove(m_timer);
                m_timer = null;
            }
        }

        private void OnDelayDone(Timer timer)
        {
            Begin();
        }

        private void Begin()
        {
            m_elapsed = 0f;
            if (m_target != null)
            {
                m_target(m_startVal);
            }
            m_timer = Services.Get<TimerManager>().Schedule(m_step, OnStep);
        }

        private void OnStep(Timer timer)
        {
            m_elapsed += timer.TimePassed;
            if (m_elapsed >= m_duration || m_duration <= 0f)
            {
                m_timer = null;
                if (m_target != null)
                {
                    m_target(m_endVal);
                }
                if (m_onFinish != null)
                {
                    m_onFinish();
                }
                return;
            }

            if (m_target != null)
            {
                m_target(m_startVal + (m_endVal - m_startVal) * (m_elapsed / m_duration));
            }
            timer.Reset();
            Services.Get<TimerManager>().Add(timer);
        }
    }
}
