/*
 * Popup with a description text and a close button. A click is blocked while the optional
 * IntroductionAnimation on the same object is playing; otherwise the registered callback runs and
 * the popup manager closes this window.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class CarIntroductionUI : MonoBehaviour 
{
	[SerializeField]
	private TextMeshProUGUI m_textDescription = null;
	[SerializeField]
	private Button m_buttonClose = null;

	private UIEventListener.VoidDelegate m_closeCallback;
	private IntroductionAnimation m_animation;

	private void Awake()
	{
		m_animation = GetComponent<IntroductionAnimation>();
		m_buttonClose.onClick.AddListener(OnButtonCloseClicked);
	}

	private void OnButtonCloseClicked()
	{
		// If no IntroductionAnimation is attached, clicks are never blocked.
		if (m_animation != null)
		{
			if (m_animation.IsPlaying)
			{
				return;
			}
		}

		if (m_closeCallback != null)
		{
			m_closeCallback();
		}
		// The window closes even when no callback was set.
		ManagerComponent<PopupManager>.Instance.CloseWindow(gameObject);
	}

	public void SetDescription(string text)
	{
		m_textDescription.text = text;
	}

	public void SetButtonCallback(UIEventListener.VoidDelegate callback)
	{
		m_closeCallback = callback;
	}

	public void PlayAnimation(bool immediately = false)
	{
		// Does nothing when the object has no IntroductionAnimation.
		if (m_animation != null)
		{
			m_animation.Play(immediately);
		}
	}
}
