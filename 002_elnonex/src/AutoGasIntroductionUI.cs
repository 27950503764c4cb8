/*
 * Plays a two-part introduction: Play shows and starts the left animation, and when it finishes a
 * coroutine waits two seconds, hides it, then shows and plays the right one. The close button
 * forwards to the registered callback, but only while neither animation is playing.
 */
using UnityEngine;
using System.Collections;

public class AutoGasIntroductionUI : MonoBehaviour
{
	[SerializeField]
	private IntroductionAnimation m_animationLeft;
	[SerializeField]
	private IntroductionAnimation m_animationRight;

	private System.Action m_callback;

	public void RegisterCallback(System.Action callback)
	{
		m_callback = callback;
	}

	public void OnCloseButtonClicked()
	{
		// Clicks during either animation are ignored, so the callback cannot run mid-sequence.
		if(m_animationLeft.IsPlaying || m_animationRight.IsPlaying)
		{
			return;
		}

		if(m_callback != null)
		{
			m_callback();
		}
	}

	public void Play()
	{
		m_animationLeft.gameObject.SetActive(true);
		m_animationLeft.SetAnimationFinishCallback(OnLeftAnimationFinished);
		m_animationLeft.Play(true);
	}

	private void OnLeftAnimationFinished()
	{
		StartCoroutine(PlayRightAnimation());
	}

	private IEnumerator PlayRightAnimation()
	{
		yield return new WaitForSeconds(2.0f);

		m_animationLeft.gameObject.SetActive(false);
		m_animationRight.gameObject.SetActive(true);
		m_animationRight.Play(true);
	}
}
