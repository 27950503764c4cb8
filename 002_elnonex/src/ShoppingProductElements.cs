/*
 * References for one shop product entry: an amount label, an icon-with-text block, a background
 * image and a buy button action.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ShoppingProductElements : MonoBehaviour
{
    [SerializeField] public TextMeshProUGUI AmountText;
    [SerializeField] public IconWithText BottomIconWithText;
    [SerializeField] public Image ImageBackGround;

    public RIButtonAction BuyButtonAction;
}
