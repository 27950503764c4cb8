/*
 * One selectable option: a Toggle with its transform, a label and a region icon image.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SettingPvpToggleElements : MonoBehaviour
{
    public Toggle Toggle;
    public RectTransform ToggleTransForm;
    public TextMeshProUGUI ToggleText;
    public Image ImageRegionIcon;
}
