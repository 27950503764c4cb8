/*
 * Shows the system message screen and builds its rows. Transitions show or hide it through
 * MainUiManager, and Preload and Close do nothing. CreateNewItemView clones the item template into
 * the grid for each message.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI.Views
{
    public class SystemUIView : MonoBehaviour, IView
    {
        [SerializeField] GameObject m_grid;

        [SerializeField] SystemItemView m_systemItemView;

        public void Preload(IViewDelegates.OnPreloaded callback)
        {
        }

        public void Close()
        {
        }

        public void Destroy()
        {
            GameObject.Destroy(gameObject);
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

        public SystemItemView CreateNewItemView()
        {
            // Without a template there is nothing to clone, so callers must handle a null result.
            if (null == m_systemItemView)
            {
                return null;
            }

            GameObject obj = GameObject.Instantiate(m_systemItemView.gameObject);
            // Passing false keeps the clone's local layout values instead of its world position
            // when it moves under the grid.
            obj.transform.SetParent(m_grid.transform, false);
            return obj.GetComponent<SystemItemView>();
        }
    }
}
