/*
 * Holds references for one gacha crate entry: background, title and icon images, info, buy and
 * free buy buttons, price and progress display, several state objects, and a gray-out material.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GarageGachaItemElements : MonoBehaviour
{
	public Image CrateBG;
	public Image TitleBG;
	public Image CrateIcon;

	public TextMeshProUGUI TitleText;
	public Button InfoButton;

	public GameObject [] CrateEffects;

	public Button BuyButton;
	public Button FreeBuyButton;
	public GameObject BillIcon;
	public GameObject CoinIcon;
	public TextMeshProUGUI PriceText;

	public Slider ProgressBar;
	public TextMeshProUGUI ProgressText;

	public GameObject LoadingScreen;
	public GameObject ProgressPanel;
	public GameObject CommingSoonText;
	public GameObject GameObjectNumber;
	public GameObject GameObjectFree;

	/// <summary>
	/// This is a Material asset, not a scene object; nothing here applies it.
	/// </summary>
	public Material GrayoutMat;
}
