/*
 * Holds inspector references for the vehicle showcase scene: the platform and its animator, the
 * car model root, two cameras, lights, garage background, fog, effects, screen anchors and a
 * camera shake. Separate groups cover the car name display, the add-new-car panel with its
 * buttons, currency icons and price texts, and loot crates in gold, silver and bronze. It has no
 * logic of its own.
 */
using ELNONEX.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class VehicleShowPlatformElements : MonoBehaviour
{
    [SerializeField]
    public GameObject Platform;

    [SerializeField]
    public Animator PlatformAnim;

    [SerializeField]
    public Transform CarModelRoot;

    [SerializeField]
    public Camera CarCamera;

    [SerializeField]
    public Camera CarRasingCamera;

    [SerializeField]
    public GameObject WallLight;

    [SerializeField]
    public GameObject BaseLight;

    [SerializeField]
    public GameObject GarageLight;

    /// <summary>
    /// A mesh renderer rather than a GameObject, so its material is reachable from code.
    /// </summary>
    [SerializeField]
    public MeshRenderer GarageBackground;

    [SerializeField]
    public GameObject DarkFogRoot;

    [SerializeField]
    public ParticleSystem[] DarkFogs;
    [SerializeField]
    public GameObject StopRotateFX;
    /// <summary>
    /// LeftAnchor and RightAnchor are UI rect transforms, separate from the 3D scene objects above.
    /// </summary>
    [SerializeField]
    public RectTransform LeftAnchor;
    [SerializeField]
    public RectTransform RightAnchor;

    [SerializeField]
    public GameObject DropCarEffect;

    [SerializeField]
    public GameObjShake CameraShake;

    /// <summary>
    /// Car name and sub-name each have their own text and rect transform, so they can be placed
    /// separately.
    /// </summary>
    [Header("CarNameUi")]
    [SerializeField]
    public GameObject CarNameFX;
    [SerializeField]
    public RectTransform CarNameTrans;
    [SerializeField]
    public TextMeshProUGUI CarName;
    [SerializeField]
    public RectTransform CarSubNameTrans;
    [SerializeField]
    public TextMeshProUGUI CarSubName;
    [SerializeField]
    public GameObject[] CarStars;

    [Header("AddNewCarUi")]
    [SerializeField]
    public GameObject AddNewCarUI;
    [SerializeField]
    public Button AddCar;
    [SerializeField]
    public Button ExpandGarge;
    [SerializeField]
    public Button ScrapCar;
    [SerializeField]
    public TextMeshProUGUI TitleText;
    [SerializeField]
    public TextMeshProUGUI AddDescText;
    [SerializeField]
    public TextMeshProUGUI ScrapCarDescText;
    [SerializeField]
    public Image CoinImage;
    [SerializeField]
    public Image CashImage;
    [SerializeField]
    public TextMeshProUGUI PriceText;
    [SerializeField]
    public TextMeshProUGUI ScrapPriceText;
    [SerializeField]
    public GameObject OnImg;

    /// <summary>
    /// Each crate tier has a transform, an animator and a white-fill sprite renderer; whiteFill
    /// below is a UI Image instead.
    /// </summary>
    [Header("LootCrate")]
    public GameObject LootCrateRoot;
    public Transform GoldLootCrate;
    public Transform SilverLootCrate;
    public Transform BronzeLootCrate;
    public Animator GoldLootCrateAnimator;
    public Animator SilverLootCrateAnimator;
    public Animator BronzeLootCrateAnimator;

    public SpriteRenderer GoldWhiteFill;
    public SpriteRenderer SilverWhiteFill;
    public SpriteRenderer BronzeWhiteFill;
    public Image whiteFill;
}
