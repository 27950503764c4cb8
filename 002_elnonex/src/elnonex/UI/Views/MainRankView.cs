/*
 * Drives a ranking panel on the main screen. It shows and hides itself through MainUiManager and
 * fills indexed profile slots with images from ProfileImageService. It also sizes its grid,
 * toggles a first-place effect and shifts a movable container between two fixed offsets. Preload
 * leaves the panel active but hidden, so a later TransitionIn only has to show it.
 */
using ELNONEX.UI;
using UnityEngine;

namespace ELNONEX.UI.Views
{
    public class MainRankView : MonoBehaviour, IView
    {
        /* private property
        ------------------------------------------------------------------------------*/
        // Serialize Field
        [SerializeField]
        private ProfileImageView[] m_profileImageViews;

        [SerializeField]
        private RectTransform m_gridLayoutTransform;

        [SerializeField]
        private GameObject m_rank1VFXGameObject;

        [SerializeField]
        private RectTransform m_forMoveTransform;

        /* public function
		------------------------------------------------------------------------------*/
        public void Preload(IViewDelegates.OnPreloaded callback = null)
        {
            // Activating first and then calling TransitionOut leaves the GameObject active while
            // MainUiManager holds it hidden.
            gameObject.SetActive(true);

            TransitionOut(null);

            if (null != callback)
                callback();
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        public void TransitionIn(IViewDelegates.TransitionDone callback = null)
        {
            MainUiManager.Instance.ShowUI(transform);
            if (null != callback)
                callback();
        }

        public void TransitionOut(IViewDelegates.TransitionDone callback = null)
        {
            MainUiManager.Instance.HideUI(transform);
            if (null != callback)
                callback();
        }

        public void TransitionBackIn(IViewDelegates.TransitionDone callback)
        {
            MainUiManager.Instance.ShowUI(transform);
            if (null != callback)
                callback();
        }

        public void TransitionBackOut(IViewDelegates.TransitionDone callback)
        {
            MainUiManager.Instance.HideUI(transform);
            if (null != callback)
                callback();
        }

        public void SetProfileImage(int index, long userId)
        {
            if (null == m_profileImageViews)
                return;

            // Indices outside the slot array are ignored without a log, so a caller with more
            // ranks than slots simply leaves the extra ranks unshown.
            if (index >= 0 && index < m_profileImageViews.Length)
            {
                // The slot is switched on before the image request, so it becomes visible again
                // even if ShowProfile hid it earlier.
                m_profileImageViews[index].gameObject.SetActive(true);
                ELNONEX.Utils.Services.Get<ProfileImageService>().UpdateProfileImage(m_profileImageViews[index], userId);
            }
        }

        public void ShowProfile(int index, bool show)
        {
            if (null == m_profileImageViews)
                return;

            if (index >= 0 && index < m_profileImageViews.Length)
            {
                m_profileImageViews[index].gameObject.SetActive(show);
            }
        }

        public void SetLayoutHeight(float height)
        {
            if (null == m_gridLayoutTransform)
                return;

            // sizeDelta is a struct, so it is copied, its height changed and the copy written
            // back. The width stays as laid out: (400, 300) with height 520 becomes (400, 520).
            Vector2 size = m_gridLayoutTransform.sizeDelta;
            size.y = height;

            m_gridLayoutTransform.sizeDelta = size;
        }

        public void SetRank1VFXActive(bool active)
        {
            m_rank1VFXGameObject.SetActive(active);
        }

        public bool GetRank1VFXActive()
        {
            return m_rank1VFXGameObject.activeSelf;
        }

        public RectTransform GetGridRectTransform()
        {
            return m_gridLayoutTransform;
        }

        public void ResetTransform()
        {
            // Undoes AdjustInRank by returning the movable container to its anchor.
            m_forMoveTransform.anchoredPosition = Vector2.zero;
        }

        public void AdjustInRank()
        {
            // Raises the container 56 units above its anchor; ResetTransform puts it back.
            m_forMoveTransform.anchoredPosition = new Vector2(0f, 56f);
        }
	}
}
