/*
 * Builds and sizes the car page. New car or car-model icons are cloned from templates into the
 * grid, given an identity local transform and set active. UpdateGridSizeX widens the grid to fit
 * the icon count, with a minimum of 2730 on wide screens and 2050 otherwise.
 */
using ri.Data;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
public class GarageCarsPage : MonoBehaviour
{
    [Header("Cars")]
    [SerializeField] private ToggleGroup   m_carToggleGroup;
    [SerializeField] private Transform     m_carPageGrid;
    [SerializeField] private GarageCarIcon m_carIconTemplate;
    [SerializeField] private GarageCarModelIcon m_carModelIconTemplate;

    private float m_defaultGridSizeX = 2730;

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    /// <summary>
    /// Uses the ToggleGroup on the grid object itself. It ignores a null toggle or a grid without a
    /// ToggleGroup.
    /// </summary>
    public void RegisterToggle(Toggle toggle)
    {
        ToggleGroup toggleGroup = m_carPageGrid.GetComponent<ToggleGroup>();
        if (toggleGroup != null && toggle != null)
        {
            toggleGroup.RegisterToggle(toggle);
        }
    }

    public GameObject CreateCarIcons()
    {
        GameObject go = Instantiate(m_carIconTemplate.gameObject, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(m_carPageGrid.transform);

        go.transform.localScale    = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.gameObject.SetActive(true);

        return go;
    }

    public GameObject CreateCarModelIcons()
    {
        GameObject go = Instantiate(m_carModelIconTemplate.gameObject, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(m_carPageGrid.transform);

        go.transform.localScale    = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.gameObject.SetActive(true);

        return go;
    }

    /// <summary>
    /// Width is count cells plus spacing plus left padding, but never below the minimum; the grid
    /// then moves right by half of any extra width. Example with cell 300, spacing 20, padding 30
    /// and count 10 on a wide screen: 10 × 320 + 30 = 3230, and x = (3230 − 2730) / 2 = 250.
    /// </summary>
    public void UpdateGridSizeX(int count)
    {
        GridLayoutGroup gridGroup = m_carPageGrid.GetComponent<GridLayoutGroup>();
        RectTransform   rectTransform = m_carPageGrid.GetComponent<RectTransform>();

        if (null == gridGroup || null == rectTransform)
        {
            return;
        }
        Vector2 size           = rectTransform.sizeDelta;
        Vector3 localPostion = rectTransform.localPosition;
        float leftPadding = gridGroup.padding.left;

        var ratio = (float)Screen.width / Screen.height;
        if (ratio > 1.6f) {
            size.x = Mathf.Max(count * (gridGroup.cellSize.x + gridGroup.spacing.x) + leftPadding, m_defaultGridSizeX);
            localPostion.x = (size.x - m_defaultGridSizeX) / 2f;
        }
        else {
            size.x = Mathf.Max(count * (gridGroup.cellSize.x + gridGroup.spacing.x) + leftPadding, 2050.0f);
            localPostion.x = (size.x - 2050.0f) / 2f;
        }

        rectTransform.sizeDelta      = size;
        rectTransform.localPosition  = localPostion;
    }
}
}
