/*
 * Gathers the shop screen's references. These cover tab objects and images, a product prefab and
 * grid in a scroll view, and title and description labels. There is also an exchange confirmation
 * panel, slide objects, two extra prefabs, currency labels, and a gacha page with an item template
 * and parent.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ShoppingUIElements : MonoBehaviour
{
    public RectTransform BtnBackTransform;
    [Header("Tabs")]
    public GameObject CratesTab;
    public GameObject GoldTab;
    public GameObject CoinsTab;
    /// <summary>
    /// Typed as ShoppingProductElements, so instantiating it returns that component on the copy
    /// directly.
    /// </summary>
    public ShoppingProductElements ProductPrefab;
    public ScrollRect m_scrollRect;
    public GameObject GridRoot;

    public TextMeshProUGUI TextTitle;
    public TextMeshProUGUI TextDescription;
    public ShoppingExchangeElements ExchangeConfirmUi;

    public GameObject SlideTitle;
    public GameObject SlideOkGo;
    public ScBtnEffect PurchaseDoneBtnEffect;

    public Image CoinsTabImg;
    public Image BillsTabImg;
    public Image CratesTabImg;

    public GameObject FBLoginPrefab;
    public GameObject InviteCodePrefab;

    [Header("Currency")]
    public TextMeshProUGUI CurrencyCoinsText;
    public TextMeshProUGUI CurrencyBillsText;

    [Header("Gacha")]
    public GameObject GachaPage;
    public GameObject GachaItemTemplate;
    public Transform GachaItemParent;
    public TextMeshProUGUI GachaDiscription;
    public GameObject CratesFX;
    public TextMeshProUGUI FB_Bonus;
}
