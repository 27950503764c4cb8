/*
 * Shows or hides six tutorial controller hints, each a separate GameObject on the serialized
 * elements, so several can be visible at once. Preload hides the whole view before reporting
 * ready, so nothing shows until TransitionIn.
 */
using UnityEngine;

namespace ELNONEX.UI.Views
{
	/// <summary>
	/// The tutorial's controller introductions (gas, steer, boost, jump, camera switch, flip), each
	/// shown or hidden on the prefab's FtueControllerIntroElements.
	/// </summary>
	public class FtueControllerIntroView : MonoBehaviour, IView
	{
		/// <summary>
		/// Assigned in the prefab; the setters use it without a null check.
		/// </summary>
		[SerializeField]
		private FtueControllerIntroElements m_elements;

		public void SetGasIntroActive(bool active)
		{
			m_elements.GasIntro.SetActive(active);
		}

		public void SetSteerIntroActive(bool active)
		{
			m_elements.SteerIntro.SetActive(active);
		}

		public void SetBoostIntroActive(bool active)
		{
			m_elements.BoostIntro.SetActive(active);
		}

		public void SetJumpIntroActive(bool active)
		{
			m_elements.JumpIntro.SetActive(active);
		}

		public void SetCameraSwitchIntroActive(bool active)
		{
			m_elements.CameraSwitchIntro.SetActive(active);
		}

		public void SetFlipIntroActive(bool active)
		{
			m_elements.FlipIntro.SetActive(active);
		}

		#region IView implementation
		public void Preload(IViewDelegates.OnPreloaded callback = null)
		{
			// A null callback is skipped, and the hiding still goes through MainUiManager.
			TransitionOut(null);

			if (callback != null)
				callback();
		}

		public void Close()
		{
			// Deactivates directly instead of going through MainUiManager.HideUI as TransitionOut
			// does.
			gameObject.SetActive(false);
		}

		public void Destroy()
		{
			if (null != gameObject)
			{
				// The one-argument call resolves to UnityEngine.Object.Destroy, not to this
				// parameterless method.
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
