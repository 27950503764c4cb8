/*
 * Slides this object along one local axis with iTween and tracks whether it is open. A play
 * request is ignored while one is running, and each finished move flips IsOpen. When the flip
 * lands on open, it sends GaragePageSideSelectionOpenAnimDone. Reset stops any tween and marks the
 * bar closed without moving it.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;

public class GarageSideBarAnimation : MonoBehaviour
{
	bool m_isPlaying = false;
	public bool IsPlaying
	{
		get { return m_isPlaying; }
	}

	bool m_isOpen = false;
	public bool IsOpen
	{
		get { return m_isOpen; }
	}
	
	public void Reset()
	{
		iTween.Stop(gameObject);
		m_isPlaying = false;
		m_isOpen = false;
	}

	public void Play_X( float posX, float duration )
	{
		if( m_isPlaying )
			return;
		
		m_isPlaying = true;
		
		iTween.MoveTo( gameObject,
		              iTween.Hash( "x", posX, "time", duration, "islocal", true, "oncomplete", "OnAnimationComplete" ) );
	}

	public void Play_Y( float posY, float duration )
	{
		if( m_isPlaying )
			return;
		
		m_isPlaying = true;
		
		iTween.MoveTo( gameObject,
		              iTween.Hash( "y", posY, "time", duration, "islocal", true, "oncomplete", "OnAnimationComplete" ) );
	}

	/// <summary>
	/// iTween calls this through the oncomplete string, so the name must match.
	/// </summary>
	void OnAnimationComplete()
	{
		m_isPlaying = false;
		m_isOpen = !m_isOpen;
		if( m_isOpen )
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.GaragePageSideSelectionOpenAnimDone, null);
		}
	}
}
