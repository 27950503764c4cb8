// Stands in for LTDescr of LeanTween, which can't be had: one running tween of a value from its
// start to its end over a time, set through callbacks. setLoopPingPong(n) runs n legs, each leg
// going the other way; setOnComplete's action runs when the last leg ends.
using System;

public class LTDescr
{
	private readonly float m_time;
	private readonly float m_from;
	private readonly float m_to;
	private readonly Action<float> m_setValue;

	private float m_elapsed;
	private int m_legsLeft = 1;
	private bool m_reverse;
	private Action m_onComplete;

	internal LTDescr(float time, float from, float to, Action<float> setValue)
	{
		m_time = time > 0f ? time : 0.0001f;
		m_from = from;
		m_to = to;
		m_setValue = setValue;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		m_onComplete = onComplete;
		return this;
	}

	public LTDescr setLoopPingPong(int loops)
	{
		m_legsLeft = loops > 0 ? loops : 1;
		return this;
	}

	/// <summary>
	/// Advances the tween; true once its last leg has ended.
	/// </summary>
	internal bool Step(float deltaTime)
	{
		m_elapsed += deltaTime;
		if (m_elapsed < m_time)
		{
			float t = m_elapsed / m_time;
			m_setValue(m_reverse ? m_to + (m_from - m_to) * t : m_from + (m_to - m_from) * t);
			return false;
		}
		m_setValue(m_reverse ? m_from : m_to);
		m_legsLeft--;
		if (m_legsLeft <= 0)
		{
			return true;
		}
		m_elapsed -= m_time;
		m_reverse = !m_reverse;
		return false;
	}

	internal void Complete()
	{
		if (m_onComplete != null)
		{
			m_onComplete();
		}
	}
}
