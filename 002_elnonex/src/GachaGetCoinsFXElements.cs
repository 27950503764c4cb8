/*
 * Holds a shimmer object and three mushroomFlash objects; it has no logic.
 */
using UnityEngine;
using ELNONEX.Utils;
using ELNONEX.UI;

public class GachaGetCoinsFXElements : MonoBehaviour
{
	public GameObject shimmer;
	public GameObject mushroomFlash1;
	public GameObject mushroomFlash2;
	public GameObject mushroomFlash3;
}
