/*
 * Wraps a play screen as an IView: a streak button, a mini-game button, a lock icon with an
 * effect, streak text and an Animator. Each transition shows or hides the screen through
 * MainUiManager and then invokes its callback. Close only deactivates the object, and Preload does
 * nothing. The getters expose each button's position and size, and the setters recolour, fade or
 * toggle parts. OnLockAnimFinish forwards to the EventManager as LockAnimFinish.
 */
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI.Views
{
    public class PlayGameView : MonoBehaviour, IView
    {
        [SerializeField]
        private Button m_streakBtn;

        [SerializeField]
        private Button m_miniGameBtn;

        [SerializeField]
        private Image m_lockIcon;

        [SerializeField]
        private GameObject m_lockFx;

        [SerializeField]
        private Text m_streakText;

        [SerializeField]
        private Animator m_animObj;

        public void OnLockAnimFinish()
        {
            var evtMng = Services.Get<EventManager>();
            evtMng.SendEvent((int)EGameEvents.LockAnimFinish);
        }

    #region Implementation of IView

        /// <summary>
        /// Never invokes callback, so anything waiting on this preload is not notified.
        /// </summary>
        public void Preload(IViewDelegates.OnPreloaded callback = null)
        {
        }

        /// <summary>
        /// Close only deactivates the GameObject; it does not call HideUI, unlike TransitionOut.
        /// </summary>
        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void Destroy()
        {
            GameObject.Destroy(gameObject);
        }

        public void TransitionIn(IViewDelegates.TransitionDone callback = null)
        {
            MainUiManager.Instance.ShowUI(transform);

            if (callback != null)
            {
                callback();
            }
        }

        public void TransitionOut(IViewDelegates.TransitionDone callback = null)
        {
            MainUiManager.Instance.HideUI(transform);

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

    #endregion

        public Vector2 GetMiniGameBtnPosition()
        {
            // This is the world position, converted to Vector2 by dropping z.
            return m_miniGameBtn.GetComponent<RectTransform>().position;
        }

        public Vector2 GetMiniGameBtnSizeDelta()
        {
            // sizeDelta equals the actual size only when the button's anchors coincide.
            return m_miniGameBtn.GetComponent<RectTransform>().sizeDelta;
        }

        public Vector2 GetStreakBtnPosition()
        {
            return m_streakBtn.GetComponent<RectTransform>().position;
        }

        public Vector2 GetStreakBtnSizeDelta()
        {
            return m_streakBtn.GetComponent<RectTransform>().sizeDelta;
        }

        public void VisibleLockIcon(bool visible)
        {
            m_lockIcon.gameObject.SetActive(visible);
        }

        public void SetLockIconAlpha(float alpha)
        {
            // Color is a struct, so it is copied, its alpha changed, and the copy assigned back.
            var color = m_lockIcon.color;
            color.a = alpha;
            m_lockIcon.color = color;
        }

        public void SetStreakBtnColor(Color color)
        {
            // Colours the button's target graphic directly, outside the Button's colour
            // transitions.
            m_streakBtn.targetGraphic.color = color;
        }

        public void SetLockFxVisible(bool visible)
        {
            m_lockFx.SetActive(visible);
        }

        public void SetStreakTextColor(Color color)
        {
            m_streakText.color = color;
        }

        public void PlayAnimation(string animName)
        {
            // An empty name disables the Animator, which then stops updating, instead of playing a
            // state.
            if (animName == string.Empty)
            {
                m_animObj.enabled = false;
                return;
            }

            m_animObj.enabled = true;
            m_animObj.Play(animName);
        }
    }
}
