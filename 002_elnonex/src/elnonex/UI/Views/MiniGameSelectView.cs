/*
 * Shows a set of mini game entries. SetMiniGameInfo passes a GameMode to the entry at a given
 * index. Two getters expose the first entry's root position and size. Showing and hiding go
 * through MainUiManager, and Close also deactivates the GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ELNONEX.UI.Views
{
    public class MiniGameSelectView : MonoBehaviour, IView
    {
        /* private property
		------------------------------------------------------------------------------*/
        [SerializeField]
        private List<MiniGameInfo> m_miniGameInfos;

        /* public function
		------------------------------------------------------------------------------*/
        public void Preload(IViewDelegates.OnPreloaded callback = null)
        {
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

        public void SetMiniGameInfo(int idx, GameMode gameMode)
        {
            // An index outside the list is ignored without a log.
            if (idx < 0 || idx >= m_miniGameInfos.Count)
                return;

            // The entry receives only the mode; what it shows for that mode is decided inside
            // MiniGameInfo.
            m_miniGameInfos[idx].Init(gameMode);
        }

        public Vector2 GetMiniGameT1BtnPosition()
        {
            if (null == m_miniGameInfos || m_miniGameInfos.Count == 0)
                return Vector2.zero;

            // Returns zero for an empty or unassigned list, the same value an entry rooted at the
            // origin would give, so callers cannot tell the two apart from the value alone.
            return m_miniGameInfos[0].GetRootPos();
        }

        public Vector2 GetMiniGameT1BtnSizeDelta()
        {
            if (null == m_miniGameInfos || m_miniGameInfos.Count == 0)
                return Vector2.zero;

            // Uses the same first-entry rule and zero fallback as the position getter.
            return m_miniGameInfos[0].GetRootSize();
        }
    }
}
