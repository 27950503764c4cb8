/*
 * Keeps two child glow effects, one orange and one blue, and lets callers show one colour, the
 * other, or neither; after each public call at most one glow is active.
 */
using UnityEngine;
using ELNONEX.Utils;
public class BallGlow : MonoBehaviour {
	GameObject m_orangeGlow;
	GameObject m_blueGlow;

	Vector3 m_ballScale = Vector3.one;
	/// <summary>
	/// Both glows copy the ball's local scale, and any ParticleSystem on them starts particles at
	/// the ball's x scale plus 0.05, so a ball of scale 1 gets particles of size 1.05.
	/// </summary>
	void Awake() {
		m_orangeGlow = GameObjectUtils.FindChildByPath( gameObject, "ball_glow_orange" ).gameObject;
		m_blueGlow = GameObjectUtils.FindChildByPath( gameObject, "ball_glow_blue" ).gameObject;
		
		m_orangeGlow.transform.localScale = transform.localScale;
		m_blueGlow.transform.localScale = transform.localScale;
		m_ballScale = transform.localScale;

		ParticleSystem tempBlue = m_blueGlow.GetComponent<ParticleSystem>();
		if ( null != tempBlue )
		{
			var main = tempBlue.main;
			main.startSize = m_ballScale.x + 0.05f;
		}
		ParticleSystem tempOrange = m_orangeGlow.GetComponent<ParticleSystem>();
		if ( null != tempOrange )
		{
			var main = tempOrange.main;
			main.startSize = m_ballScale.x + 0.05f;
		}
	}

	public void StartShineOrange() {
		m_orangeGlow.SetActive(true);
		m_blueGlow.SetActive(false);
	}
	public void StartShineBlue() {
		m_orangeGlow.SetActive(false);
		m_blueGlow.SetActive(true);
	}
	public void StopShine() {
		m_orangeGlow.SetActive(false);
		m_blueGlow.SetActive(false);
	}

}
