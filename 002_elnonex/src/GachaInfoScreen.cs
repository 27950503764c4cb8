/*
 * Shows a popup describing one crate tier: UpdateScreen swaps in the tier's crate sprite and shows
 * only that tier's info block, and the close button closes the current popup. The private helpers
 * clone templates into the content group and size star rows from STAR_WIDTH and STAR_HEIGHT.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;
using TMPro;

public class GachaInfoScreen : MonoBehaviour
{
    private const int STAR_WIDTH = 59;
    private const int STAR_HEIGHT = 56;
    [SerializeField]
    private Button m_buttonClose = null;

    [SerializeField]
    private Image m_imageCrate = null;

    [SerializeField]
    private TextMeshProUGUI m_textTitle = null;

    [SerializeField]
    private TextMeshProUGUI m_textDescription = null;

    [SerializeField]
    private GameObject m_goGroupContent = null;

    [SerializeField]
    private GameObject m_goTemplateStarInfo = null;

    [SerializeField]
    private GameObject m_goTemplateTextOr = null;

    [SerializeField]
    private Transform m_transImageCoin;

    [SerializeField]
    private GameObject[] m_cratesInfos = null;

    private void Awake()
    {
        m_buttonClose.onClick.AddListener(OnButtonCloseClicked);
    }

    #region UI Callback
    private void OnButtonCloseClicked()
    {
        ManagerComponent<PopupManager>.Instance.CloseCurrentPopup();
    }
    #endregion

    public void UpdateScreen(int tier, int[] star)
    {
        // The sprite name is built from the tier, e.g. tier 2 loads "Tier_2_Gacha_Info" from the
        // "GachaAtlas" atlas.
        m_imageCrate.sprite = ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(string.Format("Tier_{0}_Gacha_Info", tier), "GachaAtlas");
        
        for (int i = 0; i < m_cratesInfos.Length; i++)
        {
            // Blocks are indexed from 0 and tiers from 1, so tier 2 shows only m_cratesInfos[1]. A
            // tier outside the array hides every block.
            m_cratesInfos[i].SetActive(i == tier - 1);
        }
        // Moved last so the coin image draws above its siblings.
        m_transImageCoin.SetAsLastSibling();
    }

    private GameObject InstantiateGameObject(GameObject parent, GameObject go)
    {
        // The clone is parented under the given object, reset to unit scale, zero local position
        // and no rotation, then activated.
        GameObject clone = GameObject.Instantiate(go, Vector3.zero, Quaternion.identity) as GameObject;
        if (null != clone)
        {
            clone.transform.SetParent(parent.transform);
            clone.transform.localScale = Vector3.one;
            clone.transform.localPosition = Vector3.zero;
            clone.transform.localRotation = Quaternion.identity;
            clone.SetActive(true);
        }
        return clone;
    }

    private void CreateStarInfo(int star)
    {
        GameObject clone = InstantiateGameObject(m_goGroupContent, m_goTemplateStarInfo);

        if (null != clone)
        {
            // The star image width scales with the count, e.g. 3 stars is 177 by 56. The layout
            // min width never drops below 100, so 1 star (59) still reserves 100.
            int width = STAR_WIDTH * star;
            LayoutElement layoutElement = clone.GetComponent<LayoutElement>();
            layoutElement.minWidth = Mathf.Max(100, width);

            RectTransform rectStar = GameObjectUtils.FindChild(clone, "ImageStar").transform as RectTransform;
            rectStar.sizeDelta = new Vector2(width, STAR_HEIGHT);
        }
    }

    private void CreateTextOr()
    {
        GameObject clone = InstantiateGameObject(m_goGroupContent, m_goTemplateTextOr);
    }
}
