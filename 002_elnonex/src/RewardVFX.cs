/*
 * Flies a particle effect from its anchored origin to a world position while it shrinks, then
 * hides itself and runs a callback. Play restarts every particle system, records the start point
 * and starts an iTween value tween from 0 to 1. iTween calls OnTweenUpdate each step and
 * OnTweenComplete at the end.
 */
using UnityEngine;
using System.Collections;

public class RewardVFX : MonoBehaviour
{
	[SerializeField] private ParticleSystem[] m_particles;

    [SerializeField] private float m_delays = 1f;
    [SerializeField] private float m_duration = 1.3f;
	[SerializeField] private float m_targetScale = .4f;

	private Vector3 m_startPosition;
	private Vector3 m_targetPosition;

    private System.Action m_onRewardVFXFinished;

    public void Play(Vector3 targetPosition, System.Action onRewardVFXFinished = null)
	{
        m_onRewardVFXFinished = onRewardVFXFinished;
        // Stops any earlier tween on this object, so that a replay is not also driven by the old
        // one.
        iTween.Stop(this.gameObject);

        for (int i = 0; i < m_particles.Length; i++)
		{
			m_particles[i].Stop();
			m_particles[i].Play();
		}

		// Expects a RectTransform; the start position is taken after it is snapped to its anchor.
		this.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		m_startPosition = this.transform.position;
		m_targetPosition = targetPosition;
		this.transform.localScale = Vector3.one;

		Hashtable param = new Hashtable();
		param.Add("from", 0f);
		param.Add("to", 1f);
		param.Add("time", m_duration);
		param.Add("delay", m_delays);
		param.Add("onupdate", "OnTweenUpdate");
		param.Add("oncomplete", "OnTweenComplete");
		iTween.ValueTo(this.gameObject, param);
	}

	/// <summary>
	/// Puts the object back at the start position recorded by the last Play.
	/// </summary>
	public void Reset()
	{
		this.transform.position = m_startPosition;
		this.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// For example, with value 0.5 and m_targetScale 0.4, the scale is 0.7 and the object sits
	/// halfway to the target.
	/// </summary>
	public void OnTweenUpdate(float value)
	{
		this.transform.position = Vector3.Lerp(m_startPosition, m_targetPosition, value);
		this.transform.localScale = Vector3.one * Mathf.Lerp(1f, m_targetScale, value);
	}

	public void OnTweenComplete()
	{
		this.gameObject.SetActive(false);

        if (m_onRewardVFXFinished != null)
            m_onRewardVFXFinished();
	}
}
