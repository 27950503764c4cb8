/*
 * Holds collection car icons in a grid. CreateCarIcons clones the icon template into the grid at
 * unit scale and zero local position, and UpdateGridSize sets the grid's height for its scroll
 * view.
 */
using ri.Data;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
public class GarageCollectionPage : MonoBehaviour
{
    [SerializeField] private GarageCarIcon m_carIconTemplate;
    [SerializeField] private GameObject m_pageGrid;

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void RegisterToggle(Toggle toggle)
    {
        ToggleGroup toggleGroup = m_pageGrid.GetComponent<ToggleGroup>();
        if (toggleGroup != null && toggle != null)
        {
            toggleGroup.RegisterToggle(toggle);
        }
    }

    public GameObject CreateCarIcons()
    {
        // The clone keeps the template's active state and rotation; only scale and position are
        // reset.
        GameObject go = Instantiate(m_carIconTemplate.gameObject, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(m_pageGrid.transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        return go;
    }

    /// <summary>
    /// Height comes from the caller, and y is then set to minus that height: totalHeight 1500 gives
    /// sizeDelta.y 1500 and localPosition.y −1500. Does nothing without a GridLayoutGroup and a
    /// RectTransform on the grid.
    /// </summary>
    public void UpdateGridSize(float totalHeight)
    {
        GridLayoutGroup gridGroup = m_pageGrid.GetComponent<GridLayoutGroup>(); 
        RectTransform   rectTransform = m_pageGrid.GetComponent<RectTransform>();

        if (null == gridGroup || null == rectTransform)
        {
            return;
        }

        // For Img BG
        rectTransform.sizeDelta      = new Vector2(rectTransform.sizeDelta.x, totalHeight);

        // For Scroll window
        rectTransform.localPosition  = new Vector3(rectTransform.localPosition.x,
                                               -rectTransform.sizeDelta.y,
                                               rectTransform.localPosition.z);
    }
}
}
