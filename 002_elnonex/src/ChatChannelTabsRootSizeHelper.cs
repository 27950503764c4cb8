/*
 * Sizes the tab container to fit its visible tabs, using the grid layout's cell height and
 * vertical spacing, and never goes below a configured minimum.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatChannelTabsRootSizeHelper : MonoBehaviour
{
	[SerializeField]
	private GameObject m_tabsRootGameObj;

	[SerializeField]
	private int m_minHeight;

	public void Reset()
	{
	}

    public void CalcAndSetHeight()
    {
		GridLayoutGroup gridLayoutGroup = m_tabsRootGameObj.GetComponent<GridLayoutGroup>();

        int tabCount = 0;
        // Only children whose own active flag is set are counted.
        for(int i = 0; i < m_tabsRootGameObj.transform.childCount; i++)
        {
            if(m_tabsRootGameObj.transform.GetChild(i).gameObject.activeSelf)
            {
                tabCount++;
            }
        }

        float height = 0.0f;
        if(tabCount > 0)
        {
            // For example, 3 tabs with 40-unit cells and 5-unit spacing give 3*40 + 2*5 = 130.
            // Zero tabs leave 0, which the minimum then replaces.
            height = tabCount * gridLayoutGroup.cellSize.y + (tabCount - 1) * gridLayoutGroup.spacing.y;
        }

        height = height > m_minHeight ? height : m_minHeight;

        Vector2 sizeDelta = m_tabsRootGameObj.GetComponent<RectTransform>().sizeDelta;
        sizeDelta.y = height;
        m_tabsRootGameObj.GetComponent<RectTransform>().sizeDelta = sizeDelta;
    }
}
