/*
 * Shows a permission prompt whose title, body and button labels each come from a dictionary keyed
 * by language code. The caller registers one OK callback and one Cancel callback; either click
 * plays a sound, hides the popup, then runs its callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

using ELNONEX;

public class InitPermissionPopup : MonoBehaviour
{
	[SerializeField] private Text m_okBtnTxt;
	[SerializeField] private Text m_cancelBtnTxt;
	[SerializeField] private Text m_titleTxt;
	[SerializeField] private Text m_contentTxt;

	private Action m_onOkClick = null;
	private Action m_onCancelClick = null;

	/// <summary>
	/// Uses the entry for the system language, or else the "en" entry; if neither key exists, the
	/// dictionary indexer throws KeyNotFoundException.
	/// </summary>
	private void AssignText(Dictionary<string, string> langText, Text ui)
	{
		string key = GameUtil.GetSystemLang();
		string text = string.Empty;

		if(!langText.ContainsKey(key))
		{
			text = langText["en"];
		}
		else
		{
			text = langText[key];
		}

		ui.text = text;
	}

	public void SetTitle(Dictionary<string, string> lang)
	{
		AssignText(lang, m_titleTxt);
	}

	public void SetContent(Dictionary<string, string> lang)
	{
		AssignText(lang, m_contentTxt);
	}

	public void SetOkButtonText(Dictionary<string, string> lang)
	{
		AssignText(lang, m_okBtnTxt);
	}

	public void SetCancelButtonText(Dictionary<string, string> lang)
	{
		AssignText(lang, m_cancelBtnTxt);
	}

	/// <summary>
	/// Replaces any earlier callback rather than adding to it, so only the last one registered
	/// runs.
	/// </summary>
	public void AddClickOKCb(Action cb)
	{
		m_onOkClick = cb;
	}

	public void AddClickCancelCb(Action cb)
	{
		m_onCancelClick = cb;
	}
	
	public void OnClickOK()
	{
		PlayClickSFX();
		// The popup is deactivated before the callback runs, so a callback that reactivates it
		// leaves it visible.
		this.gameObject.SetActive(false);
		
		if(null != m_onOkClick)
		{
			m_onOkClick();
		}
	}
	

	public void OnClickCancel()
	{
		PlayClickSFX();
		this.gameObject.SetActive(false);

		if(null != m_onCancelClick)
		{
			m_onCancelClick();
		}
	}
	
	private void PlayClickSFX()
	{
		if(SoundManager.Instance != null)
			SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
	}
}
