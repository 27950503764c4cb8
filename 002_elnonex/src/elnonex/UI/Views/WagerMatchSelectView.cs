/*
 * View for picking a wager match. Its IView members show or hide it through MainUiManager and run
 * their callback at once, without waiting for any animation. The other members expose the
 * WagerMatchInfo entries and the horizontal scroll area, so a caller can toggle entries, rebuild
 * the grid and reposition the scroll content.
 */
using UnityEngine;
using ELNONEX.UI;
using UnityEngine.UI;

namespace ELNONEX.UI.Views
{
    public class WagerMatchSelectView : MonoBehaviour, IView
    {
        public WagerMatchInfo[] WagerMatchInfo;
        public GridLayoutGroup GridLayoutGroup;
        public ScrollRect ScrollRect;
        public RectTransform ScrollRectContent;

        #region IView implementations

        /// <summary>
        /// There is nothing to load, so the callback runs at once.
        /// </summary>
        public void Preload(IViewDelegates.OnPreloaded callback = null)
        {
            if( null != callback )
                callback();
        }

        /// <summary>
        /// Only deactivates the object, unlike Destroy, so the view can be shown again.
        /// </summary>
        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void Destroy()
        {
            GameObject.Destroy(this.gameObject);
        }

        // Transition to into this view from another view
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

        #endregion
        public WagerMatchInfo[] GetWagerItem()
        {
            if(WagerMatchInfo!= null)
            {
                return WagerMatchInfo;
            }
            return null;
        }

        /// <summary>
        /// The index is not range checked and must lie within WagerMatchInfo; a missing array or a
        /// null entry is skipped.
        /// </summary>
        public void ShowWagerMatch(int index,bool show)
        {
            if (WagerMatchInfo != null && WagerMatchInfo[index] != null)
            {
                WagerMatchInfo[index].gameObject.SetActive(show);
                
            }
        }

        public void UpdateGrid()
        {
            // Turning the object off and on makes the layout group lay out its children again, for
            // example after ShowWagerMatch changes which entries are active.
            if (GridLayoutGroup != null) {
                GridLayoutGroup.gameObject.SetActive (false);
                GridLayoutGroup.gameObject.SetActive (true);
            }
        }

        /// <summary>
        /// Switches only horizontal scrolling; ScrollRect must be assigned.
        /// </summary>
        public void SetScrollRect(bool enable){
            ScrollRect.horizontal = enable;
        }

        /// <summary>
        /// sizeDelta.x is the content's size beyond its anchor span, so it equals the real width
        /// only when both anchors share one x. Returns 0 when the content is unassigned.
        /// </summary>
        public float GetScrollRectContentContentSize()
        {
            if (ScrollRectContent != null)
            {
                return ScrollRectContent.sizeDelta.x;
            }
            return 0;
        }

        /// <summary>
        /// Moves the content's pivot onto its anchor reference point, which clears any scroll
        /// offset.
        /// </summary>
        public void SetScrollRectContentTransform()
        {
            if(ScrollRectContent != null)
            {
                ScrollRectContent.anchoredPosition = Vector2.zero;
            }
        }

        public void SetScrollRectContentAnchor(Vector2 min, Vector2 max)
        {
            if (ScrollRectContent != null)
            {
                ScrollRectContent.anchorMin = min;
                ScrollRectContent.anchorMax = max;
            }
        }
    }
}
