/*
 * Popup for renaming the local player. It prefills the current name and slides its background up
 * while the input is being edited, then back afterwards. While enabled it blocks other UI
 * interaction through UIInteractiveChanged events. OK validates the name, listens for the
 * ChangeUserName result, disables the button and sends the request. The result handler either
 * finishes the rename and closes the popup, or re-enables the button so the player can retry.
 */
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Service;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX
{
	public class EditPlayerNameUI : MonoBehaviour, IPopupClosed
	{
		[SerializeField] private RectTransform m_transBackground;
		[SerializeField] private InputField m_inputField;
		[SerializeField] private Button m_okButton;

		private float m_originHeight;
		private float m_endHeight = 560.0f;
		/// <summary>
		/// Slide duration in seconds. The tween ignores time scale, so it still moves while the
		/// game is paused.
		/// </summary>
		private float m_timeSlide = 0.2f;

		/// <summary>
		/// Created in Start, so OnOkClicked depends on Start having run first.
		/// </summary>
		private EventListener m_listener;

		public System.Action OnChangedNameCallback;
		public System.Action OnOkClickedCallback;
		public System.Action OnCancelClickedCallback;

		private void Start()
		{
			m_listener = new EventListener();
			m_originHeight = m_transBackground.anchoredPosition.y;
			m_inputField.text = Utils.Services.Get<PlayerManager>().GetLocalPlayer().Name;
			m_inputField.Select();
		}

		private void OnDestroy()
		{
			if (m_listener != null)
			{
				m_listener.Destroy();
				m_listener = null;
			}
		}

		private void OnEnable()
		{
			Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UIInteractiveChanged, false);
		}

		private void OnDisable()
		{
			Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UIInteractiveChanged, true);
		}

		public void OnInputFieldSelected()
		{
			SlideUp();
		}

		public void OnInputFieldEndEdit()
		{
			SlideBack();
		}

		private void SlideUp()
		{
			// Both slides share this tween name, so starting one stops the other and they never
			// both drive the position.
			iTween.StopByName("OnUISlide");
			// iTween calls OnUIPositionUpdate by its string name on each update, so renaming that
			// method silently breaks the slide.
			iTween.ValueTo(gameObject, new Hashtable
			{
				{ "name", "OnUISlide" },
				{ "ignoretimescale", true },
				{ "from", m_originHeight },
				{ "to", m_endHeight },
				{ "time", m_timeSlide },
				{ "onupdatetarget", gameObject },
				{ "onupdate", "OnUIPositionUpdate" },
				{ "easeType", iTween.EaseType.easeInOutSine }
			});
		}

		private void SlideBack()
		{
			iTween.StopByName("OnUISlide");
			iTween.ValueTo(gameObject, new Hashtable
			{
				{ "name", "OnUISlide" },
				{ "ignoretimescale", true },
				{ "from", m_transBackground.localPosition.y },
				{ "to", m_originHeight },
				{ "time", m_timeSlide },
				{ "onupdatetarget", gameObject },
				{ "onupdate", "OnUIPositionUpdate" },
				{ "easeType", iTween.EaseType.easeInOutSine }
			});
		}

		private void OnUIPositionUpdate(float value)
		{
			m_transBackground.anchoredPosition = new Vector3(m_transBackground.localPosition.x, value);
		}

		// IPopupClosed
		public bool OnPopupClosed()
		{
			if (OnCancelClickedCallback != null)
			{
				OnCancelClickedCallback();
				// Cleared after running, so the cancel callback fires at most once.
				OnCancelClickedCallback = null;
			}

			PopupManager.Instance.CloseWindow(gameObject);
			return true;
		}

		public void OnOkClicked()
		{
			SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
			string name = m_inputField.text;
			if (ChangeUserName.HasInvalidCharacters(name))
			{
				// Invalid names are dropped silently: no request is sent and the button stays
				// enabled.
				return;
			}

			m_listener.ListenForEvent((int)EGameEvents.ChangeUserName, OnUserNameChanged);

			m_okButton.interactable = false;

			ChangeUserName.Send(name);
			Utils.Services.Get<ELNONEX.Service.CountlyService>().SendPlayerUpdateName();
			if (OnOkClickedCallback != null)
			{
				// Unlike the other callbacks, this one is not cleared. It runs on every accepted
				// click, before the server result arrives.
				OnOkClickedCallback();
			}
		}

		public void OnCancelClicked()
		{
			SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
			Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.CloseEditPlayerName, null, false);
		}

		private ELNONEX.Event.EventResult OnUserNameChanged(object evtData)
		{
			// Stops listening first, so only one result is handled per request.
			m_listener.StopListeningForEvent((int)EGameEvents.ChangeUserName);

			// A null or false result leaves the popup open; only true completes the rename.
			if (evtData != null && (bool)evtData)
			{
				// Connects chat with the local player's user id only when it is not connected yet.
				if (ELNONEX.Utils.Services.Get<Ri.Social.IChatService>().getState() == Ri.Social.ChatServiceState.NotConnected)
				{
					ELNONEX.Utils.Services.Get<Ri.Social.IChatService>().Connect(ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().UserId) ;
				}

				GetProfile.Send();
				Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UpdatePlayerNameCoin, true, false);
				if (OnChangedNameCallback != null)
				{
					OnChangedNameCallback();
					OnChangedNameCallback = null;
				}

				PopupManager.Instance.CloseWindow(gameObject);
			}

			// Re-enabled on both outcomes, so a failed rename can be retried.
			m_okButton.interactable = true;
			return null;
		}
	}
}
