/*
 * Selection screen that lays out a grid of single-training entries and hands them to callers by
 * index. Preload first shrinks the grid to fit the UI canvas width, then hides the view, then
 * reports done. The show and hide transitions go through MainUiManager. The grid's x position and
 * its fitted scale are exposed so callers can place the grid.
 */
using ELNONEX;
using UnityEngine;

namespace ELNONEX.UI.Views
{
	public class TrainingSelectionView : MonoBehaviour, IView
	{
		#region UI Components

		[Header("Training")]
		[SerializeField] private Transform m_grid;

		[Header("SingleTraining")]
		[SerializeField] private SingleTrainingSelectionView[] m_singleTrainingSelectionView;

		#endregion

		#region Interface IView

		/// <summary>
		/// Preloads all data for this view.
		/// </summary>
		/// <param name="callback">Callback invoked after preload is done.</param>
		public void Preload(IViewDelegates.OnPreloaded callback = null)
		{
			// The grid is fitted before the view is hidden. TransitionOut is called with null, so
			// only the caller's callback below runs.
			AdjustScreenRatio();

			TransitionOut(null);

            if (callback != null)
            {
                callback.Invoke();
            }
        }

		/// <summary>
		/// The grid can only shrink, never grow, and it scales evenly on both axes. For example, a
		/// 2400-wide grid on a 1920-wide canvas gives a scale of 0.8, while a 1500-wide grid keeps
		/// 1. m_grid must be a RectTransform.
		/// </summary>
		private void AdjustScreenRatio()
		{
			float scale = 1.0f;

			float gridWidth = (m_grid as RectTransform).sizeDelta.x;
			float uiCanvasWidth = MainUiManager.Instance.UiCanvas.sizeDelta.x;

			if (gridWidth > uiCanvasWidth)
			{
				scale = uiCanvasWidth / gridWidth;
			}

			m_grid.localScale = new Vector3(scale, scale, 1.0f);
		}

		/// <summary>
		/// Closes the view by deactivating its gameObject.
		/// </summary>
		public void Close()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Destroys all UI.
		/// </summary>
		public void Destroy()
		{
			Destroy(gameObject);
		}

		/// <summary>
		/// Shows the view.
		/// </summary>
		public void TransitionIn(IViewDelegates.TransitionDone callback = null)
		{
			MainUiManager.Instance.ShowUI(transform);

			if (callback != null) callback();
		}

		/// <summary>
		/// Hides the view.
		/// </summary>
		public void TransitionOut(IViewDelegates.TransitionDone callback = null)
		{
			MainUiManager.Instance.HideUI(transform);

			if (callback != null) callback();
		}

		public void TransitionBackIn(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.ShowUI(transform);

			if (callback != null) callback();
		}

		public void TransitionBackOut(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.HideUI(transform);

			if (callback != null) callback();
		}

		#endregion

		public int GetSingleTrainingCount()
		{
			return m_singleTrainingSelectionView.Length;
		}

		public SingleTrainingSelectionView GetSingleTrainingView(int index)
		{
			// An out-of-range index returns null instead of throwing, so callers must check the
			// result.
			if (index < 0 || index >= m_singleTrainingSelectionView.Length)
			{
				return null;
			}
			return m_singleTrainingSelectionView[index];
		}

		public void SetGridPositionX(float positionX)
		{
			// anchoredPosition is a struct, so it is copied, changed and written back. The y value
			// is kept.
			Vector2 anchoredPosition = m_grid.GetComponent<RectTransform>().anchoredPosition;
			anchoredPosition.x = positionX;
			m_grid.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
		}

		public float GetGridLocalScaleX()
		{
			// After Preload, this is the fit scale from AdjustScreenRatio unless something else
			// changed it.
			return m_grid.GetComponent<RectTransform>().localScale.x;
		}
	}
}
