/*
 * A selectable tab that swaps between a highlighted look (highlight shown, larger dark text) and a
 * plain look (highlight hidden, smaller white text), and forwards clicks on its own GameObject to
 * one callback.
 */
using UnityEngine;
using ELNONEX.UI;

public class BaseTab : MonoBehaviour
{
	[SerializeField]
	private GameObject m_highlight;
	[SerializeField]
	private RiText m_text;

	private bool m_isOn;
	private Color m_onTextColor = new Color(0.3254902f, 0.007843138f, 0.007843138f);
	private Color m_offTextColor = Color.white;

	public bool IsOn
	{
		get { return m_isOn; }
		set
		{
			// The stored flag starts false, but nothing changes on screen until the setter runs
			// once.
			m_isOn = value;
			m_highlight.SetActive(m_isOn);
			if (m_isOn)
			{
				m_text.fontSize = 73;
				// The best-fit maximum is set to the same size so auto-resized text cannot grow
				// past 73 (or 58 when off).
				m_text.resizeTextMaxSize = 73;
				m_text.color = m_onTextColor;
			}
			else
			{
				m_text.fontSize = 58;
				m_text.resizeTextMaxSize = 58;
				m_text.color = m_offTextColor;
			}
		}
	}

	public void SetButtonCallback(UIEventListener.GameObjectDelegate callback)
	{
		// Assigning replaces any earlier click handler instead of adding to it.
		UIEventListener.Get(gameObject).onClickGameObject = callback;
	}
}
