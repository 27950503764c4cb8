/*
 * Lays out the children of the ScrollRect/Grid child as a vertical stack and resizes the grid to
 * fit them; the grid is looked up once in Awake.
 */
using UnityEngine;

using ELNONEX.Utils;

public class TreeViewRootCtrl : MonoBehaviour {
	private GameObject m_gridGameObj;
	
	void Awake() {
		m_gridGameObj = GameObjectUtils.FindChildByPath(gameObject, "ScrollRect/Grid");
		if (m_gridGameObj == null) {
			RiDebug.LogWarning("Child 'Grid' NOT Found !");
		}
	}
	
	public void RefreshHeightAndChildPos() {
		if (m_gridGameObj != null) {
			int iHeight = 0;
			foreach (Transform aObj in m_gridGameObj.transform) {
				// Each child keeps its x and sits below the summed heights before it, e.g. heights
				// 30 and 50 give y 0 and -30 and a grid height of 80.
				aObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(aObj.GetComponent<RectTransform>().anchoredPosition.x, -iHeight);
				iHeight += aObj.gameObject.GetComponent<TreeViewNodeCtrl>().GetTotalHeight();
			}
			RectTransform tGridRect = m_gridGameObj.GetComponent<RectTransform>();
			tGridRect.sizeDelta = new Vector2(tGridRect.sizeDelta.x, iHeight);
		}
	}
}
