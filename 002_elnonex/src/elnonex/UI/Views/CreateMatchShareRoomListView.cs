/*
 * Reads and sets the three share toggles (chat, clipboard, app) on the popup's UI elements, which
 * Preload finds under the parent anchor or creates from the prefab and attaches there. Every
 * member except Destroy uses m_uiElements without a null check, so Preload must run before any of
 * them. The transitions show or hide the popup through MainUiManager and call back at once.
 */
using UnityEngine;

namespace ELNONEX.UI.Views
{
	/// <summary>
	/// The create-match share-room popup list over its CreateMatchShareRoomListUIElements: where
	/// the room is shared (chat, clipboard, another app), placed under the anchor it is given.
	/// </summary>
	public class CreateMatchShareRoomListView : IView
	{
		public const string UI_PREFAB_PATH = "Assets/Bundles/UIPrefabs/converted/CreateMatchShareRoomListUI.prefab";

		/// <summary>
		/// Stays null until Preload runs; the toggle accessors, Close and the transitions
		/// dereference it unguarded.
		/// </summary>
		private CreateMatchShareRoomListUIElements m_uiElements = null;
		private Transform m_parent = null;

		public CreateMatchShareRoomListView(Transform parent)
		{
			m_parent = parent;
		}

		public bool GetToggleCopyToChatIsOn()
		{
			return m_uiElements.ToggleCopyToChat.isOn;
		}

		public void SetToggleCopyToChatIsOn(bool isOn)
		{
			m_uiElements.ToggleCopyToChat.isOn = isOn;
		}

		public bool GetToggleCopyToClipboardIsOn()
		{
			return m_uiElements.ToggleCopyToClipboard.isOn;
		}

		public void SetToggleCopyToClipboardIsOn(bool isOn)
		{
			m_uiElements.ToggleCopyToClipboard.isOn = isOn;
		}

		public bool GetToggleCopyToAppIsOn()
		{
			return m_uiElements.ToggleCopyToApp.isOn;
		}

		public void SetToggleCopyToAppIsOn(bool isOn)
		{
			m_uiElements.ToggleCopyToApp.isOn = isOn;
		}

		#region IView implementation
		/// <summary>
		/// Uses the list already under the anchor, or builds one there from its prefab.
		/// </summary>
		public void Preload(IViewDelegates.OnPreloaded callback = null)
		{
			// Passing true also finds an inactive copy, so a popup hidden by Close is reused
			// rather than built a second time.
			m_uiElements = m_parent.GetComponentInChildren<CreateMatchShareRoomListUIElements>(true);
			if (null == m_uiElements)
			{
				m_uiElements = MainUiManager.CreateUi<CreateMatchShareRoomListUIElements>(UI_PREFAB_PATH, "ui_creatematch");
				// Passing false keeps the prefab's local layout relative to the anchor instead of
				// its world position.
				m_uiElements.transform.SetParent(m_parent, false);
			}

			if (callback != null)
			{
				callback();
			}
		}

		public void Close()
		{
			m_uiElements.gameObject.SetActive(false);
		}

		public void Destroy()
		{
			// Removes the elements object and its toggles; m_uiElements still points at it
			// afterwards.
			if (null != m_uiElements)
			{
				GameObject.Destroy(m_uiElements.gameObject);
			}
		}

		public void TransitionIn(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.ShowUI(m_uiElements.transform);

			if (callback != null)
			{
				// Runs right after ShowUI returns, without waiting for any animation.
				callback();
			}
		}

		public void TransitionOut(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.HideUI(m_uiElements.transform);

			if (callback != null)
			{
				callback();
			}
		}

		public void TransitionBackIn(IViewDelegates.TransitionDone callback)
		{
			TransitionIn(callback);
		}

		public void TransitionBackOut(IViewDelegates.TransitionDone callback)
		{
			TransitionOut(callback);
		}
		#endregion
	}
}
