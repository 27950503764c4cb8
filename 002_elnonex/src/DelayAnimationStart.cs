/*
 * Holds back the sibling Animation by a random delay picked once in Awake, then plays the named
 * clip from a coroutine; disabling the object before then cancels the pending start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class DelayAnimationStart : MonoBehaviour {

	// editor
	[SerializeField]
	private float m_delayRangeFrom = 0.0f;
	[SerializeField]
	private float m_delayRangeTo = 1.0f;
	[SerializeField]
	private string m_animationName = string.Empty;

	// privates
	private Animation m_animation;
	private Coroutine m_delayRoutine;


	private void Awake() 
	{
		m_animation = GetComponent<Animation>();
		if(null != m_animation)
		{
			// must stop.. if start automatially is = true
			m_animation.Stop();
			m_animation.playAutomatically = false;

			// Float Random.Range includes both ends, so the defaults give a delay anywhere from 0
			// to 1 second.
			float delay = Random.Range(m_delayRangeFrom, m_delayRangeTo);
			m_delayRoutine = StartCoroutine(DelayStart(delay));
		}		
	}


	private void OnDisable()
	{
		if (null != m_delayRoutine) 
		{
			StopCoroutine(m_delayRoutine);
			m_delayRoutine = null;
		}
	}
	
	
	private IEnumerator DelayStart(float p_delay)
	{
		yield return new WaitForSeconds(p_delay);
		m_animation.Play(m_animationName);
	}
}
