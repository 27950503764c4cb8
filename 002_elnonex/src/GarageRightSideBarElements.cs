/*
 * Holds references for the garage right side bar: side tabs with their toggle group and animation,
 * a close button, a crate effects object, and a gacha page. The gacha page has an item template, a
 * parent, a scroll view, content, a grid layout and a toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ELNONEX.UI;

public class GarageRightSideBarElements : MonoBehaviour
{
	public RectTransform SideTabs;
	public ToggleGroup TabToggleGroup;
	public GarageSideBarAnimation SideBarAnimation;
	public GameObject CloseButton;

	[Header ("Crate Effect")]
	public GameObject CrateEffects;

	[Header ("Gacha")]
	public ScBtnEffect GachaButtonEffect;
	public GameObject GachaPage;
	public GameObject GachaItemTemplate;
	public Transform GachaItemParent;
	public RectTransform GachaScrollViewRectTransform;
	public RectTransform GachaContentRectTransform;
	public GridLayoutGroup GachaGridLayout;
	public Toggle GachaPageToggle;
}
