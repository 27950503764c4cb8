/*
 * Styles a tab Toggle to match its on state. It sets the dot's visibility, the text and icon tint
 * and the alpha of the fade-out image. When the tab turns on, it also plays a grow-and-fade
 * animation on a second text. SetActive is the Toggle callback, and Awake applies the starting
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using ELNONEX.UI;

[RequireComponent(typeof(Toggle))]
public class ScTabBtnHelper : MonoBehaviour
{
	[SerializeField]
	private GameObject		m_activeDot;
	[SerializeField]
	private RiText				m_text;
    [SerializeField]
    private Image m_icon;
    [SerializeField]
	private RiText				m_fadeoutText;
	[SerializeField]
	private Color			m_activeTextColor = Color.yellow;
	[SerializeField]
	private Color			m_deactiveTextColor = Color.white;

	[SerializeField]
	private Image			m_fadeOutImg;

	private Vector3			m_fadeoutTextInitSize = new Vector3(2,2,2);

	/// <summary>
	/// When set, suppresses exactly one fade-out animation and is then cleared; the fade text is
	/// still activated on that turn.
	/// </summary>
	public bool				m_SkipShowOnce = false;

	void Awake()
	{
		Toggle tog = GetComponent<Toggle>();
		if (null != tog)
		{
			SetActive(tog);
		}
	}



	/// <summary>
	/// Callback function to set the color for on and off color of the text 
	/// and the active image which was set when the toggle is on 
	/// </summary>
	public void SetActive(Toggle toggle)
	{
		ShowActive(toggle.isOn);
	}

	public void ShowActive(bool isOn)
	{
		if (null != m_activeDot)
		{
			m_activeDot.SetActive(isOn);
		}
		if (null != m_text)
		{
			m_text.color = isOn ? m_activeTextColor : m_deactiveTextColor;
		}
        if (null != m_icon)
        {
            m_icon.color = isOn ? m_activeTextColor : m_deactiveTextColor;
        }
        if (null != m_fadeoutText)
		{
			if (isOn)
			{
				m_fadeoutText.gameObject.SetActive(true);
				FadeoutText();
			}
		}
		if (null != m_fadeOutImg)
		{
			// The fade-out image is transparent while the tab is on and opaque while it is off;
			// only alpha changes, and the RGB values are kept.
			m_fadeOutImg.color = isOn ? new Color(m_fadeOutImg.color.r,m_fadeOutImg.color.g,m_fadeOutImg.color.b,0) :
												new Color(m_fadeOutImg.color.r,m_fadeOutImg.color.g,m_fadeOutImg.color.b,1);
		}
	}

	private void FadeoutText()
	{
		if (m_SkipShowOnce)
		{
			m_SkipShowOnce = false;
			return;
		}
		// The tween is named so that a restart stops only this tween, not other iTweens on the
		// same object.
		iTween.StopByName(this.gameObject,"FadeoutTextIween");
		// Alpha starts at 0, so the text stays hidden during the 0.15 s delay until the first
		// update sets it to 1.
		m_fadeoutText.color = new Color(1,1,1,0);
		m_fadeoutText.rectTransform.localScale = m_fadeoutTextInitSize;

		Hashtable param = new Hashtable();
		param.Add("from", 1);
		param.Add("to", 0);
		param.Add("time", 0.4f);
		param.Add("delay", 0.15f);
		param.Add("onupdate", "OnFadeUpdate");
		param.Add("onupdatetarget", this.gameObject);
		param.Add("name", "FadeoutTextIween");
		iTween.ValueTo(this.gameObject, param);
	}

    /// <summary>
    /// Takes p_val from 1 down to 0. At 1 the text is opaque at scale 2; at 0.5 it has alpha 0.5
    /// and scale 2.5; at 0 it is invisible at scale 3.
    /// </summary>
    public void OnFadeUpdate(float p_val)
	{
		m_fadeoutText.color = new Color(1,1,1,p_val);
		m_fadeoutText.rectTransform.localScale = m_fadeoutTextInitSize + new Vector3(1f - p_val,1f - p_val,1f- p_val);
	}
}
