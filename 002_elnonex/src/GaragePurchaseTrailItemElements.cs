/*
 * Holds a trail purchase item's root, image, name with its RectTransform, info and price texts,
 * and its purchase button.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.UI;
using ELNONEX.Utils;
using TMPro;

public class GaragePurchaseTrailItemElements : MonoBehaviour
{
	public GameObject Root;
	public Image TrailImage;

	public RectTransform TrailNameRectTransform;
	public TextMeshProUGUI TrailNameText;

	public TextMeshProUGUI InfoText;
	public TextMeshProUGUI PriceText;

	public Button PurchaseButton;
}
