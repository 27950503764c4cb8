/*
 * Sizes the cells of a GridLayoutGroup so a chosen number of columns fills a rect's width. It
 * first waits a few frames for that width to settle, and runs once in Start, also in edit mode.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(GridLayoutGroup))]
public class GridCellSizeAdjuster : MonoBehaviour {

	[SerializeField] private RectTransform _dependTransform;
	[SerializeField] private int _waitFrame = 1; // 這裡開始時要等幾個frame，再來調整，為防止頁面尚未設定進來取值不正確的狀況。
	[SerializeField] private float _cellSizeY = 145; // 單個Cell的 Height
	[SerializeField] private float _cellSizeEdge = 100; // 調整左右邊間隔距離
	[SerializeField] private int _cellSizeDivide = 1; // 要分割將Cell的大小，透過取得寬度/_cellSizeDivide 再去減GridLayout的Gap

	private IEnumerator Start()
	{
		for (int i = 0; i < _waitFrame; i++)
		{
			yield return new WaitForEndOfFrame ();	
		}

		UpdateGridLayout ();
	}

	private void UpdateGridLayout()
	{
		if (null == _dependTransform)
		{
			_dependTransform = GetComponent<RectTransform> ();
		}

		float _frameWidth = _dependTransform.rect.width;
		GridLayoutGroup _gridLayout = GetComponent<GridLayoutGroup> ();

		_gridLayout.enabled = true;

		float _reducedWidth = _gridLayout.spacing.x * (_cellSizeDivide - 1);

		// Example: width 1000, edge 100, spacing 20 and divide 3 give (1000 - 100 - 40) / 3 ≈
		// 286.7. The divide value must be at least 1.
		_gridLayout.cellSize = new Vector2 ((_frameWidth - _cellSizeEdge - _reducedWidth) / _cellSizeDivide, _cellSizeY);

		// Toggling the group off and on makes it lay out again with the new cell size.
		_gridLayout.enabled = false;
		_gridLayout.enabled = true;
	}

}
