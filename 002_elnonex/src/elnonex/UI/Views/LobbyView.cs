/*
 * Lobby screen view behind IView. Each transition method shows or hides its transform through
 * MainUiManager and then runs the callback at once, so callers can chain on it synchronously.
 * Preload leaves the view hidden before it reports readiness. It also exposes layout values of the
 * practice button and match grid, returning zero vectors when a reference is missing. A
 * tournament-unlock panel's visibility follows the local player's TournamentUnlock flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ELNONEX.Utils;

namespace ELNONEX.UI.Views
{
	public class LobbyView : MonoBehaviour, IView
	{
		[SerializeField]
		RectTransform m_PracticeNow;
		[SerializeField]
		RectTransform m_JoinMatchGrid;
		[SerializeField]
		GameObject m_AnnouncementButton;
		[Header("Practice Progress")]
		[SerializeField]
		Text m_ButtonText;
		[SerializeField]
		GameObject m_cursorGameObject;

		[Header("Tournament Unlock Panel")]
		[SerializeField]
		GameObject m_TournamentUnlockPanel;
		[SerializeField]
		Text m_TournamentUnlockText;

		public const string UI_PREFAB_PATH = "converted/LobbyUI.prefab";

		/// <summary>
		/// The lobby page a screen names when it sends Lobby_OpenPage.
		/// </summary>
		public enum SEL_ITEM
		{
			SHOPPING_INDEX
		}

		public void Preload(IViewDelegates.OnPreloaded callback = null)
		{
			TransitionOut(null);

			if (callback != null)
				callback();
		}

		public void Close()
		{
			gameObject.SetActive(false);
		}

		public void Destroy()
		{
			// Destroy(gameObject) resolves to UnityEngine.Object.Destroy rather than this
			// parameterless method, because only the static overload takes an argument. Unity
			// removes the object at the end of the frame.
			if (null != gameObject)
			{
				Destroy(gameObject);
			}
		}

		public void TransitionIn(IViewDelegates.TransitionDone callback = null)
		{
			MainUiManager.Instance.ShowUI(transform);

			if (callback != null)
				callback();
		}

		public void TransitionOut(IViewDelegates.TransitionDone callback = null)
		{
			MainUiManager.Instance.HideUI(transform);
			
			if (callback != null)
				callback();
		}

		public void TransitionBackIn(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.ShowUI(transform);

			if (callback != null)
				callback();
		}

		public void TransitionBackOut(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.HideUI(transform);

			if (callback != null)
				callback();
		}

		public Vector2 GetGridSize()
		{
			if (null == m_JoinMatchGrid)
				return new Vector2(0.0f, 0.0f);

			return m_JoinMatchGrid.sizeDelta;
		}

		public void SetTournamentUnlock()
		{
			// The localized text 1018 is a format string whose {0} receives the tournament unlock
			// level.
			if (null != m_TournamentUnlockText)
				m_TournamentUnlockText.text = string.Format(LocalizationManager.Localize(1018), 
				                                            Services.Get<TournamentService>().GetUnLockLevel());

			// The panel stays visible only while the local player's TournamentUnlock flag is
			// false.
			SetTournamentUnlockPanelActive(!Services.Get<PlayerManager>().GetLocalPlayer(false).TournamentUnlock);
		}

		public Vector2 GetPracticeNowButtonPosition()
		{
			if (null == m_PracticeNow)
				return new Vector2(0.0f, 0.0f);

			// Assigning the world position to a Vector2 drops z.
			return m_PracticeNow.position;
		}
		
		public Vector2 GetPracticeNowButtonSizeDelta()
		{
			if (null == m_PracticeNow)
				return new Vector2(0.0f, 0.0f);

			return m_PracticeNow.sizeDelta;
		}

		public void SetTournamentUnlockPanelActive(bool active)
		{
			if (null != m_TournamentUnlockPanel)
				m_TournamentUnlockPanel.SetActive(active);
		}

		public void OnTournamentUnlockAnimationPlay()
		{
			SetTournamentUnlockPanelActive(false);
			// Hides the panel and then calls SetTournamentUnlolock on the local player.
			// SetTournamentUnlock reads that same player's TournamentUnlock flag to decide whether
			// the panel shows.
			Services.Get<PlayerManager>().GetLocalPlayer(false).SetTournamentUnlolock();
		}

		public void ShowCursor(bool active)
		{
			if (null != m_cursorGameObject)
				m_cursorGameObject.SetActive(active);
		}

		public void ShowAnnouncementButton(bool value)
		{
			if (null != m_AnnouncementButton)
				m_AnnouncementButton.SetActive(value);
		}
	}
}
