/*
 * Holds references for the garage left side bar: side tabs with their toggle group, a close
 * button, an animation, scroll rects, and a trails page. The trails page has a dropdown, a trail
 * name display, buy and activate buttons, an in-use marker, price text and its own element holder.
 * It has no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ELNONEX.UI;
using TMPro;

public class GarageLeftSideBarElements : MonoBehaviour
{
	public RectTransform m_sideTabs;
	public ToggleGroup m_toggleGroup;
	public GameObject m_closeBtn;
	public RectTransform m_pageBg;
	public GarageSideBarAnimation barAnimation;
	public ScrollRect[] Scrolls;

	[Header ("Trails")]
	public GameObject m_trailsPage;
	public ScBtnEffect m_trailsTabEffect;
	public Toggle m_trailsPageToggle;
	public TMP_Dropdown m_trailsDropDown;

	public GameObject m_trailName;
	public TextMeshProUGUI m_trailNameText;
	public RectTransform m_trailNameIcon;

	public GameObject m_buyBtn;
	public GameObject m_activateBtn;
	public GameObject m_inUseImage;
	public TextMeshProUGUI m_buyPriceText;

	[Header ("Pages")]
	public GarageTrailsPageElements trailsPageEles;

	public ScTabBtnHelper[] m_toggles;
}
