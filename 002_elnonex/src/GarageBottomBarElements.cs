/*
 * Holds references for the garage bottom bar: a camera object, side tabs with two toggle groups,
 * three GarageSideBarAnimation components, a sub-tab template and grid, cars and collection pages
 * with their own element holders, and buy buttons for soft, part and hard currency and for IAP. It
 * has no logic; other code reads and switches these objects.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ELNONEX.UI;
using TMPro;

public class GarageBottomBarElements : MonoBehaviour
{
	[Header ("Car Rarity Camera")]
	public GameObject CarRarityCamera;

	[Header ("BottomBar")]
	public RectTransform m_sideTabs;
	/// <summary>
	/// Kept apart from m_subToggleGroup. Toggles in different ToggleGroups don't turn each other
	/// off.
	/// </summary>
	public UnityEngine.UI.ToggleGroup m_toggleGroup;
	public GameObject m_closeBtn;
	public RectTransform m_pageBg;

	public GarageSideBarAnimation barAnimation;
	public GarageSideBarAnimation carPageAnimation;
	public GarageSideBarAnimation subTabAnimation;

	public GameObject m_subTabTemplate;
	public GameObject m_subTabParent;
	public GridLayoutGroup m_subTabGrid;
	public RectTransform m_subTabGridBg;
	public UnityEngine.UI.ToggleGroup m_subToggleGroup;

	public GameObject m_activeButton;
	public GameObject m_sellButton;
	public GameObject m_inUseImage;
	public TextMeshProUGUI m_sellPriceText;
	public GameObject m_previewText;
	public ScrollRect m_scroll;

	[Header ("Lucky Gacha")]
	public GameObject m_luckyGachaButton;
	public Image m_luckyGachaImage;

	[Header ("Cars")]
	public GameObject m_carsPage;
	public ScBtnEffect m_carsTabEffect;
	public Toggle m_carPageToggle;

	[Header ("Collection")]
	public GameObject m_collectionPage;
	public ScBtnEffect m_collectionTabEffect;
	public Toggle m_collectionPageToggle;

	[Header ("Pages")]
	public GarageCarsPageElements carsPageEles;
	public GarageCollectionsPageElements collectionsPageEles;

	[Header ("Purchase")]
	public GameObject m_purchaseText;
	public GameObject m_orText;
	public GameObject m_softCurrencyBuyButton;
	public TextMeshProUGUI m_softCurrencyText;
	public GameObject m_partCurrencyBuyButton;
	public TextMeshProUGUI m_partCurrencyText;
	public GameObject m_hardCurrencyBuyButton;
	public TextMeshProUGUI m_hardCurrencyText;
	public GameObject m_IAPBuyButton;
	public TextMeshProUGUI m_IAPPriceText;

	/// <summary>
	/// There is one ScTabBtnHelper array for each toggle level. Their lengths come from the
	/// Inspector, and nothing here matches them to the tabs.
	/// </summary>
	public ScTabBtnHelper[] m_toggles;
	public ScTabBtnHelper[] m_subToggles;
}
