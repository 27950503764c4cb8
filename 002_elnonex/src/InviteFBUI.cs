/*
 * Popup that invites the player to join a Facebook group. The login button asks FaceBookManager to
 * open the group. When Network_OpenFBGroupSuccess arrives, the popup closes itself the same way
 * the close button does: through PopupManager, then by running the optional callback passed to
 * Init.
 */
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.SDK;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InviteFBUI : MonoBehaviour, IPopupClosed
{
	[SerializeField]
	private Button m_loginButton;

	[SerializeField]
	private Button m_closeButton;

	private GameEventListener m_eventListener;
	private System.Action m_onBackButtonCallback;

	private void Awake()
	{
		m_loginButton.onClick.AddListener(JoinFBGroup);
		m_closeButton.onClick.AddListener(() => OnPopupClosed());
		m_eventListener = new GameEventListener();
		m_eventListener.ListenForEvent(EGameEvents.Network_OpenFBGroupSuccess, OnOpenFBGroupSuccess);
	}
	
	public void Init(System.Action onBackButtonCallback = null)
	{
		m_onBackButtonCallback = onBackButtonCallback;
	}

	/// <summary>
	/// Records the choice only when the toggle turns on; turning it off leaves any stored value in
	/// place.
	/// </summary>
	public void OnToggleValueChanged(bool isOn)
	{
		if (isOn == true)
		{
			PlayerPrefs.SetInt("FB_OPEN_GROUP_URL", 1);
		}
	}

	public bool OnPopupClosed()
	{
		if (this.gameObject != null)
			PopupManager.Instance.CloseWindow(this.gameObject);
		
		if (m_onBackButtonCallback != null)
		{
			m_onBackButtonCallback.Invoke();
			// Cleared after one use, so a second close, for example from the success event after
			// the close button, does not run the callback again.
			m_onBackButtonCallback = null;
		}

		return true;
	}

	private void JoinFBGroup()
	{
		ServiceLocator<FaceBookManager>.Instance.JoinFBGroup();
	}

	private EventResult OnOpenFBGroupSuccess(object data)
	{
		OnPopupClosed();
		return null;
	}

	/// <summary>
	/// Releases the listener created in Awake.
	/// </summary>
	private void OnDestroy()
	{
		m_eventListener.Destroy();
		m_eventListener = null;
	}
}
