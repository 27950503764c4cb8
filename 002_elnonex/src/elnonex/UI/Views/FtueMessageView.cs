/*
 * Shows the tutorial message box through the serialized FtueMessageElements. Callers toggle the
 * box and its OK button, set its text and move it vertically. The IView methods show or hide the
 * whole view through MainUiManager and then invoke the callback right away.
 */
using UnityEngine;

namespace ELNONEX.UI.Views
{
	/// <summary>
	/// The tutorial's message box, shown on the prefab's FtueMessageElements: its text, its
	/// height on the screen and its OK button.
	/// </summary>
	public class FtueMessageView : MonoBehaviour, IView
	{
		[SerializeField]
		private FtueMessageElements m_elements;

		public void SetMessageActive(bool active)
		{
			m_elements.MessageParent.SetActive(active);
		}

		/// <summary>
		/// Puts the message box at the given height.
		/// </summary>
		public void SetMessagePosition(float positionY)
		{
			// The cast throws InvalidCastException unless MessageParent sits under a
			// RectTransform.
			RectTransform message = (RectTransform)m_elements.MessageParent.transform;
			// Only y changes. The box keeps its horizontal anchored position.
			message.anchoredPosition = new Vector2(message.anchoredPosition.x, positionY);
		}

		public void SetMessageText(string text)
		{
			m_elements.MessageText.text = text;
		}

		public void SetOkButtonActive(bool active)
		{
			m_elements.OkButton.SetActive(active);
		}

		#region IView implementation
		public void Preload(IViewDelegates.OnPreloaded callback = null)
		{
			// The view starts hidden until TransitionIn.
			TransitionOut(null);

			if (callback != null)
				callback();
		}

		/// <summary>
		/// Deactivates the GameObject directly, without MainUiManager.
		/// </summary>
		public void Close()
		{
			gameObject.SetActive(false);
		}

		public void Destroy()
		{
			if (null != gameObject)
			{
				Destroy(gameObject);
			}
		}

		public void TransitionIn(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.ShowUI(transform);

			if (callback != null)
				callback();
		}

		public void TransitionOut(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.HideUI(transform);

			if (callback != null)
				callback();
		}

		/// <summary>
		/// Going back runs the same steps as the forward transitions.
		/// </summary>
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
