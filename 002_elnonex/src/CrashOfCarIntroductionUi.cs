/*
 * Popup that offers boost and jump controls. The caller switches each button on separately, sets
 * its text and plays its introduction, and a single click handler forwards to the one registered
 * callback. Each play method activates the animation's object before playing it, so the animation
 * can be played while that object is inactive.
 */
using UnityEngine;
using TMPro;

public class CrashOfCarIntroductionUI : MonoBehaviour 
{
	[SerializeField]
	private GameObject m_buttonBoost;
	[SerializeField]
	private TextMeshProUGUI m_textBoost;
	[SerializeField]
	private IntroductionAnimation m_animationBoost;

	[SerializeField]
	private GameObject m_buttonJump;
	[SerializeField]
	private TextMeshProUGUI m_textJump;
	[SerializeField]
	private IntroductionAnimation m_animationJump;

	private System.Action m_callback;

	/// <summary>
	/// Holds a single callback; a later registration replaces the earlier one.
	/// </summary>
	public void RegisterCallback(System.Action callback)
	{
		m_callback = callback;
	}

	public void OnButtonClicked()
	{
		if(m_callback != null)
		{
			m_callback();
		}
	}

	public void SetBoostButton(bool enable)
	{
		m_buttonBoost.SetActive(enable);
	}

	public void SetBoostText(string value)
	{
		m_textBoost.text = value;
	}

	public void PlayBoostIntroduction()
	{
		m_animationBoost.gameObject.SetActive(true);
		m_animationBoost.Play();
	}

	public void SetJumpButton(bool enable)
	{
		m_buttonJump.SetActive(enable);
	}

	public void SetJumpText(string value)
	{
		m_textJump.text = value;
	}

	public void PlayJumpIntroduction()
	{
		m_animationJump.gameObject.SetActive(true);
		m_animationJump.Play();
	}
}
