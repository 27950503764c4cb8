/*
 * Holds references for a car purchase item: the car image, name and sub-name texts with their
 * RectTransforms, info and price texts, and a purchase button. It also has a coin-price object
 * with its own text and a frame image.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.UI;
using ELNONEX.Utils;
using TMPro;

public class GaragePurchaseCarItemElements : MonoBehaviour
{
	public GameObject Root;
	public Image CarImage;

	public RectTransform CarNameRectTransform;
	public TextMeshProUGUI CarNameText;

	public RectTransform CarSubNameRectTransform;
	public TextMeshProUGUI CarSubNameText;

	public TextMeshProUGUI InfoText;
	public TextMeshProUGUI PriceText;

	public Button PurchaseButton;
	public GameObject PurchaseByCoinsGO;
	public TextMeshProUGUI PriceCoinsText;

	public Image ImageFrame;
	public GameObject GameObjectPriceCoinText;
}
