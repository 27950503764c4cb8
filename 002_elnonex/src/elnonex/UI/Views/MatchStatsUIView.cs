/*
 * Hosts a stats list. Each call to CreateNewItemView clones a template MatchStatsItemView under
 * the grid object, and callers fill the returned item through its setters. Show and hide go
 * through MainUiManager; preload and back transitions only report completion.
 */
using UnityEngine;

namespace ELNONEX.UI.Views
{
    public class MatchStatsUIView : MonoBehaviour, IView
    {
        /* private property
		------------------------------------------------------------------------------*/
        // Serialize Field
        [SerializeField]
        private GameObject m_grid;

        /// <summary>
        /// Template item cloned for each entry; it is copied, not moved, so the template itself
        /// never becomes a row.
        /// </summary>
        [SerializeField]
        private MatchStatsItemView m_matchStatsItemView;

        /* public function
		------------------------------------------------------------------------------*/
        public void Preload(IViewDelegates.OnPreloaded callback = null)
        {
            if (null != callback)
                callback();
        }

        public void Close()
        {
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
            if (null != callback)
                callback();
        }

        public void TransitionBackOut(IViewDelegates.TransitionDone callback)
        {
            if (null != callback)
                callback();
        }

        // Custom
        public MatchStatsItemView CreateNewItemView()
        {
            if(null == m_matchStatsItemView)
                return null;

            GameObject result = Instantiate(m_matchStatsItemView.gameObject);
            // With worldPositionStays false, the clone keeps its local position, rotation and
            // scale and so takes its place in the grid's own space.
            result.transform.SetParent(m_grid.transform, false);

            // Each call adds one more row; nothing in this view removes earlier rows.
            return result.GetComponent<MatchStatsItemView>();
        }
    }
}
