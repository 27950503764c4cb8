/*
 * Lists explosion items in a grid counted as two items per row. CreateItem clones the item
 * template into the grid. UpdateGridSize sizes the grid from its child count, so it gives a
 * current height only when called after items are added.
 */
using UnityEngine;
using UnityEngine.UI;



namespace ELNONEX.UI
{
public class GarageExplosionsPage : MonoBehaviour
{
    [Header("Explosions")]
    [SerializeField] private Transform m_explosionsPageGrid;
    [SerializeField] private GameObject m_pageGrid;
    [SerializeField] private GarageLeftSideItem m_explosionsItemTemplate;

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void UpdateGridSize()
    {
        GridLayoutGroup gridGroup = m_pageGrid.GetComponent<GridLayoutGroup>();
        RectTransform   rectTransform = m_pageGrid.GetComponent<RectTransform>();

        if (null == gridGroup || null == rectTransform)
        {
            return;
        }

        // Rows are the children divided by two, rounded up: 5 children give 2 + 1 = 3 rows.
        // childCount includes inactive children.
        int count = m_pageGrid.transform.childCount / 2;
        if (m_pageGrid.transform.childCount % 2 == 1)
        {
            count++;
        }

        // Each row takes cell height plus spacing, with a floor of 1000. For example, 3 rows at
        // 250 + 30 give 840, so 1000 is used.
        float totalHeight = Mathf.Max(gridGroup.cellSize.y * count + gridGroup.spacing.y * count, 1000.0f);
        rectTransform.sizeDelta      = new Vector2(rectTransform.sizeDelta.x, totalHeight);
        rectTransform.localPosition  = new Vector3(rectTransform.localPosition.x,
                                               -rectTransform.sizeDelta.y,
                                               rectTransform.localPosition.z);
    }
    
    public GameObject CreateItem(string sku, int price)
    {
        GameObject go = Instantiate(m_explosionsItemTemplate.gameObject, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(m_pageGrid.transform);
        go.transform.localScale    = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        return go;
    }

    public void RegisterToggle(Toggle toggle)
    {
        ToggleGroup toggleGroup = m_pageGrid.GetComponent<ToggleGroup>();
        if (toggleGroup != null && toggle != null)
        {
            toggleGroup.RegisterToggle(toggle);
        }
    }
}
}
