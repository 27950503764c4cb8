/*
 * Plays a one-shot "WipeIn" screen transition above its siblings and refuses a new request while
 * one is running. OnPlayWipeInTransition clears the busy flag and runs the caller's callback once,
 * and OnPlayWipeInFinish hides the object again.
 */
using UnityEngine;
using ELNONEX.Event;
using System;

public class wipeScreen : MonoBehaviour
{
	private Animator m_anim;
	private Action m_animFinishCb;
	private bool m_isPlaying;

	void Start() 
	{
		m_anim = GetComponent<Animator>();
	}

	public void PlayTransition(Action animFinishCb = null)
	{
		if ( m_isPlaying )
		{
            RiDebug.LogWarningFormat("wipe object is playing");
			return;
		}			
		gameObject.SetActive(true);
		gameObject.transform.SetAsLastSibling();
		m_animFinishCb = animFinishCb;
		m_isPlaying = true;
		m_anim.Play("WipeIn");
	}

	public void OnPlayWipeInTransition()
	{
		m_isPlaying = false;
		if ( m_animFinishCb != null )
		{		
			Action cb = m_animFinishCb;
			m_animFinishCb = null;
			cb();
		}
	}
	
	public void OnPlayWipeInFinish()
	{
		gameObject.SetActive(false);
	}

	public void OnPlayWipeOutFinish()
	{
	}	
}
