/*
 * Runs a chest reward result popup: Awake sends the result music event, and the caller sets the
 * confirm callback and adds cards made from a template under the grid. Closing the popup runs the
 * same click handler as the confirm button.
 */
using System.Collections;
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ChestResultView : MonoBehaviour, IPopupClosed
{
	[SerializeField]
	private Image m_backgroundImage;

	[SerializeField]
	private GameObject m_confirmButton;

	[SerializeField]
	private Transform m_grid;

	[SerializeField]
	private ResultCardView m_resultCardTemplate;

	private void Awake()
	{
		Services.Get<EventManager>().SendEvent(EGameEvents.SoundBgmPvpResult);
	}

	public bool OnPopupClosed()
	{
		UIEventListener.Get(m_confirmButton).onClick();
		return true;
	}

	public void PlayBackgroundImageAnimation()
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("from", 0);
		hashtable.Add("to", 1);
		hashtable.Add("time", 0.5f);
		hashtable.Add("onupdate", "TweenValueUpdate");
		// iTween calls TweenValueUpdate by name on this GameObject for half a second, fading the
		// black overlay's alpha from 0 to 1.
		iTween.ValueTo(base.gameObject, hashtable);
	}

	public void SetConfirmButtonCallback(UIEventListener.VoidDelegate callback)
	{
		UIEventListener.Get(m_confirmButton).onClick = callback;
	}

	public ResultCardView CreateNewCard()
	{
		ResultCardView resultCardView = UnityEngine.Object.Instantiate(m_resultCardTemplate);
		resultCardView.gameObject.SetActive(value: true);
		resultCardView.transform.SetParent(m_grid);
		resultCardView.transform.localPosition = Vector3.zero;
		// Cards start at zero scale and stay invisible until the caller scales them up.
		resultCardView.transform.localScale = Vector3.zero;
		return resultCardView;
	}

	public void TweenValueUpdate(float value)
	{
		m_backgroundImage.color = new Color(0f, 0f, 0f, value);
	}
}
