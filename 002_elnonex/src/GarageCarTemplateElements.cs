/*
 * Holds references for one car entry, grouped under five state parents: lock, unlock, available,
 * inactive and active. Each parent has the text and images that state shows. It has no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GarageCarTemplateElements : MonoBehaviour
{
	[Header ("Lock Item")]
	public GameObject LockParent;
	public TextMeshProUGUI LockText;

	[Header ("Unlock Item")]
	public GameObject UnlockParent;

	[Header ("Available Item")]
	public GameObject AvailableParent;
	public Image CarImage;
	public TextMeshProUGUI SubNameText;
	public TextMeshProUGUI NameText;

	[Header ("Inactive Item")]
	public GameObject InactiveParent;
	public TextMeshProUGUI PriceText;
	public Image CurrencyImage;

	[Header ("Active Item")]
	public GameObject ActiveParent;
	public Image TrailImage;
	public TextMeshProUGUI TrailNameText;
};
