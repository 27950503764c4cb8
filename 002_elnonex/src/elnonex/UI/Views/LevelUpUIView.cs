/*
 * Runs the level-up popup as an IView. TransitionIn shows the view and plays the open animation
 * from its start. TransitionOut plays the closing animation but does not hide the view. Both call
 * their callback at once rather than when the animation ends.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;

namespace ELNONEX.UI.Views
{
    public class LevelUpUIView : MonoBehaviour, IView
    {
		/// <summary>
		/// Names of Animator states played on layer 0.
		/// </summary>
		private const string OPEN_ANIMATION_NAME = "LevelUpUI";
		private const string CLOSE_ANIMATION_NAME = "BackWard";

		[SerializeField]
		private Text m_textLevelNow;
		[SerializeField]
		private Animator m_animator;

		[SerializeField]
		private GameObject m_okButton;

		/// <summary>
		/// Hides the view, then calls the callback as the other views do.
		/// </summary>
		public void Preload(IViewDelegates.OnPreloaded callback = null)
        {
            Close();

			if (callback != null)
            {
                callback();
            }
        }

        public void Close()
        {
            MainUiManager.Instance.HideUI(transform);
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        public void TransitionIn(IViewDelegates.TransitionDone callback = null)
        {
            MainUiManager.Instance.ShowUI(transform);

			PlayAnimation(OPEN_ANIMATION_NAME);

			if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// The callback runs right away, before the close animation has played. The view stays
        /// shown until something else calls Close or TransitionBackOut.
        /// </summary>
        public void TransitionOut(IViewDelegates.TransitionDone callback = null)
        {
			PlayAnimation(CLOSE_ANIMATION_NAME);

			if (callback != null)
            {
                callback();
            }
        }

        public void TransitionBackIn(IViewDelegates.TransitionDone callback)
        {
            MainUiManager.Instance.ShowUI(transform);

			if (callback != null)
            {
                callback();
            }
        }

        public void TransitionBackOut(IViewDelegates.TransitionDone callback)
        {
            MainUiManager.Instance.HideUI(transform);

			if (callback != null)
            {
                callback();
            }
        }

		/// <summary>
		/// Toggles the GameObject directly, apart from MainUiManager's show and hide.
		/// </summary>
		public void Show(bool show)
		{
			gameObject.SetActive(show);
		}

		public void SetCurrentLevel(int level)
		{
			m_textLevelNow.text = level.ToString();
		}

		/// <summary>
		/// Layer 0 at normalized time 0, so the state restarts from its beginning even if it is
		/// already playing.
		/// </summary>
		public void PlayAnimation(string anim)
		{
			m_animator.Play(anim, 0, 0);
		}

		/// <summary>
		/// Sets only a trigger parameter. Any state change depends on the Animator's own
		/// transitions.
		/// </summary>
		public void TriggerAnimation(string trigger)
		{
			m_animator.SetTrigger(trigger);
		}

		public void SetOkButtonActive(bool active)
		{
			m_okButton.SetActive(active);
		}
    }
}
