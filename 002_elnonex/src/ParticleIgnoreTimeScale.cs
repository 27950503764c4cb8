/*
 * Advances its particle systems by real elapsed time each frame, so they keep playing when the
 * game's time scale is slowed or zero.
 */
using UnityEngine;

/// <summary>
/// particle ignore time scale.
/// </summary>
public class ParticleIgnoreTimeScale : MonoBehaviour
{
	[SerializeField]
	ParticleSystem[] m_paticles;

	float m_lastTime;

	void OnEnable()
	{
		// Resets the reference time so the first Update after enabling does not simulate the time
		// spent disabled.
		m_lastTime = Time.realtimeSinceStartup;
	}

	void OnDisable()
	{
		for (int i = 0; i < m_paticles.Length; i++)
		{
			var part = m_paticles[i];
			if (part != null)
			{
				part.Stop(true);
			}
		}
	}

	void Update()
	{
		var passtime = (Time.realtimeSinceStartup - m_lastTime);
		for (int i = 0; i < m_paticles.Length; i++)
		{
			var part = m_paticles[i];
			if (part != null)
			{
				part.Simulate(passtime, true, false);
			}
		}
		m_lastTime = Time.realtimeSinceStartup;
	}
}
