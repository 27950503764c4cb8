/*
 * Holds an exchange confirmation panel's title and description labels, two price-and-icon pairs, a
 * sprite list, a purchase button effect, an OK button and three slide tuning values.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ShoppingExchangeElements : MonoBehaviour
{
    [SerializeField] public TextMeshProUGUI TitleText=null;
    [SerializeField] public TextMeshProUGUI DescriptionText = null;
    [SerializeField] public TextMeshProUGUI FirstPrice = null;
    [SerializeField] public Image FirstIcon = null;
    [SerializeField] public TextMeshProUGUI SecondPrice = null;
    [SerializeField] public Image SecondIcon = null;
    /// <summary>
    /// ShowPosX and HidePosX default to 0 and MovePeriod to 0.3. These initializers apply when the
    /// component is added; after that, values saved in the scene or prefab take over.
    /// </summary>
    [SerializeField] public float ShowPosX = 0;
    [SerializeField] public float HidePosX = 0;
    [SerializeField] public float MovePeriod = 0.3f;
    [SerializeField] public Sprite[] Icons = null;
    [SerializeField] public ScBtnEffect PurchaseBtnEffect = null;
    [SerializeField] public GameObject OKBtn = null;
}
