/*
 * Controls one expandable tree node whose children live under a child named Grid. The grid is
 * found in Awake, so AddChild needs Awake to have run. Folding hides the grid and broadcasts the
 * node name and fold state through EventManager. GetTotalHeight adds the grid's height to the
 * node's own height only while unfolded.
 */
using UnityEngine;
using ELNONEX.Utils;
using ELNONEX.Event;
using UnityEngine.UI;

public class TreeViewNodeCtrl : MonoBehaviour {

	private GridLayoutGroup m_grid = null;

	private void Awake()
	{
		m_grid = GameObjectUtils.GetChildComponent<GridLayoutGroup>(gameObject, "Grid");
	}
	public void AddChild(GameObject childGameObj)
	{
		GameObjectUtils.AddChild(m_grid.gameObject, childGameObj);
		RefreshGridHeight();
	}

	public void SetFold(bool fold)
	{
		m_grid.gameObject.SetActive(!fold);
        Services.Get<EventManager>().SendEvent (EGameEvents.OnChangedTreeViewNodeFold, new FoldChangedDataObj(){name=gameObject.name, fold=fold});
	}

	private void RefreshGridHeight()
	{
		RectTransform gridRect = m_grid.gameObject.GetComponent<RectTransform>();
		Vector2 newSizeDelta = new Vector2(gridRect.sizeDelta.x, m_grid.cellSize.y * m_grid.transform.childCount);
		gridRect.sizeDelta = newSizeDelta;
	}

	public int GetTotalHeight()
	{
		int totalHeight = (int)gameObject.GetComponent<RectTransform>().sizeDelta.y;
		if (m_grid.gameObject.activeSelf)
		{
			// Counts the spacing between rows: for example, 3 children of 50 with spacing 5 add
			// 160. RefreshGridHeight sizes the grid without spacing.
			totalHeight += (int)((m_grid.transform.childCount * m_grid.cellSize.y) + ((m_grid.transform.childCount - 1) * m_grid.spacing.y));
        }

        return totalHeight;
    }
    
    public class FoldChangedDataObj
    {
        public string name;
        public bool fold;
    }
}
