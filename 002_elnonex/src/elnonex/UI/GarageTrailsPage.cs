/*
 * One garage page that clones a template item into a grid, sizes the grid to fit its children, and
 * registers toggles with the grid's ToggleGroup. CreateItem does not resize the grid, so
 * UpdateGridSize must be called after items are added for the height to match.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    public class GarageTrailsPage : MonoBehaviour
    {
        [Header("Trails")]
        [SerializeField] private Transform m_trailsPageGrid;
        [SerializeField] private GameObject m_pageGrid;
        [SerializeField] private GarageLeftSideItem m_trailsItemTemplate;

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public void UpdateGridSize()
        {
            var grid = m_pageGrid.GetComponent<GridLayoutGroup>();
            var gridTransform = m_pageGrid.GetComponent<RectTransform>();

            if (null == grid || null == gridTransform)
            {
                return;
            }

            // Rows are the child count divided by two, rounded up, which assumes two columns.
            var rows = m_pageGrid.transform.childCount / 2;
            if (m_pageGrid.transform.childCount % 2 == 1)
            {
                rows++;
            }
            // Each row counts one cell plus one spacing, with a floor of 1000. Five children with
            // cell height 200 and spacing 20 give 3 rows and 660, raised to 1000, while eleven
            // children give 6 rows and 1320.
            var height = Mathf.Max(grid.cellSize.y * rows + grid.spacing.y * rows, 1000);

            gridTransform.sizeDelta = new Vector2(gridTransform.sizeDelta.x, height);
            // Moves the grid down by its own new height.
            gridTransform.localPosition = new Vector3(gridTransform.localPosition.x, -gridTransform.sizeDelta.y, gridTransform.localPosition.z);
        }

        public GameObject CreateItem(string sku, int price)
        {
            var item = Instantiate(m_trailsItemTemplate.gameObject, Vector3.zero, Quaternion.identity);
            // SetParent keeps world position by default, so scale and local position are reset
            // after it.
            item.transform.SetParent(m_pageGrid.transform);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;

            return item;
        }

        public void RegisterToggle(Toggle toggle)
        {
            var toggleGroup = m_pageGrid.GetComponent<ToggleGroup>();
            // Does nothing when the grid has no ToggleGroup or the toggle is null.
            if(null != toggleGroup && null != toggle)
            {
                toggleGroup.RegisterToggle(toggle);
            }
        }
    }
}
