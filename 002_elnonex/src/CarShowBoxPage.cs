/*
 * Builds a garage page of car icons from GarageData and groups released cars into tier sections,
 * each with its own header. Setup first destroys icons from any earlier call, then walks the
 * sorted car list. It places one icon per car id, two to a row, and records the height the layout
 * reached. A 0.1-second timer later sizes the grid to that height. Icons are kept in a map by car
 * id, so a repeated id only updates its mask and OnDestroy can remove them all.
 */
using ELNONEX;
using ELNONEX.UI;
using ELNONEX.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CarShowBoxPage : MonoBehaviour {

    [SerializeField]
    private GarageCarIcon m_carIconTemplate;
    [SerializeField]
    private GameObject m_pageGrid;

    [SerializeField]
    RectTransform m_cataS;

    [SerializeField]
    RectTransform m_cataSE;

    [SerializeField]
    RectTransform m_cataSEPlus;

    [SerializeField]
    RectTransform m_cataLE;

    [SerializeField]
    RectTransform m_cataLEPlus;

    [SerializeField]
    RectTransform m_cataCE;

    float totalHeight;
    /// <summary>
    /// Maps car id to its instantiated icon, and is emptied by OnDestroy.
    /// </summary>
    Dictionary<int, GarageCarIcon> m_carIdVsIconMap = new Dictionary<int, GarageCarIcon>();
    private GarageData m_data; 

    public void Setup(GarageData p_data) {
        // Clears the old icons before anything else, so a null p_data or null item list leaves the
        // page empty.
        OnDestroy();
        m_data = p_data;
        if (m_data == null) {
            return;
        }

        if (m_data.items == null) {
            return;
        }
        // All headers start hidden; only the first header and those for tiers actually reached are
        // shown again.
        m_cataS.gameObject.SetActive(false);
        m_cataSE.gameObject.SetActive(false);
        m_cataSEPlus.gameObject.SetActive(false);
        m_cataLE.gameObject.SetActive(false);
        m_cataLEPlus.gameObject.SetActive(false);
        m_cataCE.gameObject.SetActive(false);

        var arr = m_data.GetSortCarData();

        // The top header is always shown, and cars of tier 0 and 1 sit under it without a new
        // header.
        m_cataS.gameObject.SetActive(true);
        m_cataS.anchoredPosition = new Vector2(402f, -56f);

        var startPos = new Vector2(200f, -275f);

        ToggleGroup g = m_pageGrid.GetComponent<ToggleGroup>();

        int tier = 0;
        // True when the next icon goes in the left column at x 200; the right column is at x 630.
        bool left = true;
        for (int i = 0; i < arr.Length; ++i) {
            if (arr[i] == null || arr[i].data == null) {
                continue;
            }
            if (!arr[i].data.IsReleased()) {
                continue;
            }
            if(!m_carIdVsIconMap.ContainsKey(arr[i].id)) {
                GameObject obj = UnityEngine.Object.Instantiate(m_carIconTemplate.gameObject, Vector3.zero, Quaternion.identity);
                if (null != obj) {
                    obj.transform.SetParent(m_pageGrid.transform);
                    obj.transform.localScale = Vector3.one;

                    if (tier != arr[i].data.tier) {
                        tier = arr[i].data.tier;

                        if(tier != 0 && tier != 1) {
                            // When left is true, the last row was full and y has already stepped
                            // down 360, so adding 360 back returns y to that row. For example,
                            // with icons at y -275, y becomes -635 and then -275 again. The header
                            // goes at -515 and the next icons at -745.
                            if (left) {
                                startPos.y += 360;
                            }
                            if (tier == 2) {
                                m_cataSE.gameObject.SetActive(true);
                                m_cataSE.anchoredPosition = new Vector2(402f, startPos.y - 240f);
                            } else if (tier == 3) {
                                m_cataSEPlus.gameObject.SetActive(true);
                                m_cataSEPlus.anchoredPosition = new Vector2(402f, startPos.y - 240f); 
                            } else if (tier == 4) {
                                m_cataLE.gameObject.SetActive(true);
                                m_cataLE.anchoredPosition = new Vector2(402f, startPos.y - 240f);
                            } else if (tier == 5) {
                                m_cataLEPlus.gameObject.SetActive(true);
                                m_cataLEPlus.anchoredPosition = new Vector2(402f, startPos.y - 240f);
                            } else if (tier == 6) {
                                m_cataCE.gameObject.SetActive(true);
                                m_cataCE.anchoredPosition = new Vector2(402f, startPos.y - 240f);
                            }

                            startPos.y -= 470;
                            left = true;
                            startPos.x = 200f;
                        }
                    }

                    // An icon whose id is new takes the current slot. After a left icon, x moves
                    // right; after a right icon, y drops a row and x resets.
                    obj.GetComponent<RectTransform>().anchoredPosition = startPos;
                    if (left) {
                        startPos.x += 430;
                    } else {
                        startPos.x = 200;
                        startPos.y -= 360;
                    }

                    obj.transform.localRotation = Quaternion.identity;
                    obj.SetActive(true);

                    Toggle toggle = obj.GetComponent<Toggle>();

                    GarageCarIcon carIcon = obj.GetComponent<GarageCarIcon>();

                    if(null != toggle && null != g) {
                        g.RegisterToggle(toggle);
                    }

                    carIcon.SetMask(!arr[i].owned);

                    m_carIdVsIconMap.Add(arr[i].id, carIcon);
                    left = !left;
                }
            } else {

                GarageCarIcon carIcon = m_carIdVsIconMap[arr[i].id];

                carIcon.SetMask(!arr[i].owned);
            }
        }

        // The height is the distance down to the next free slot plus 160 of margin.
        totalHeight = Mathf.Abs(startPos.y) + 160;

        // The grid is resized after 0.1 seconds using the totalHeight stored by this Setup call.
        Services.Get<TimerManager>().Schedule(0.1f, delegate (Timer p_timer) {
            UpdateGridSize(m_pageGrid.transform);
        }, null, false);
    }

    /// <summary>
    /// Does nothing unless the grid has both a GridLayoutGroup and a RectTransform. Otherwise it
    /// sets the grid's height to totalHeight and moves it down by that same height.
    /// </summary>
    void UpdateGridSize(Transform grid) {
        GridLayoutGroup g = grid.GetComponent<GridLayoutGroup>();
        RectTransform rect = grid.GetComponent<RectTransform>();

        if (null == g || null == rect) {
            return;
        }

        rect.sizeDelta = new Vector2(rect.sizeDelta.x, totalHeight);

        rect.localPosition = new Vector3(rect.localPosition.x, -rect.sizeDelta.y, rect.localPosition.z);
    }

    /// <summary>
    /// Unity calls this when the page is destroyed, and Setup calls it directly to reset the page.
    /// </summary>
    void OnDestroy() {
        foreach (var item in m_carIdVsIconMap) {
            if (null != item.Value) {
                UnityEngine.Object.Destroy(item.Value.gameObject);
            }
        }
        m_carIdVsIconMap.Clear();
    }
}
