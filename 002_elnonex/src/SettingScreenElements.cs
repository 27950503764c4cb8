/*
 * Gathers the settings screen references. There are tab buttons with pages, off images and texts,
 * and switch controls and sliders with value labels. It also holds control toggles with tab bars,
 * a PVP server toggle group, a version label, and credits text with its event handler.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SettingScreenElements : MonoBehaviour
{
    [Header("Toggle")]
    public Button[] Toggles;
    public GameObject[] TogglePages;
    public Image[] ToggleOffs;
    public TextMeshProUGUI[] ToggleTexts;

    [Header("Setting")]
    public ELNONEX.UI.SwitchUiCtrl SwitchUiAssist;
    public ELNONEX.UI.SwitchUiCtrl SwitchUiVibration;
    public ELNONEX.UI.SwitchUiCtrl SwitchUiSFX;
    public ELNONEX.UI.SwitchUiCtrl SwitchUiMusic;
    public ELNONEX.UI.SwitchUiCtrl SwitchUiHighFPS;
    public GameObject SwitchUiDebugObj;
    public ELNONEX.UI.SwitchUiCtrl SwitchUiDebug;
    public Slider SliderQualityValue;
    public TextMeshProUGUI SliderQualityText;
    public Slider SliderSensitivityValue;
    public TextMeshProUGUI SliderSensitivityText;

    [Header("Control")]
    public Toggle[] ControlToggles;
    public GameObject[] ControlTabBars;

    public GameObject ServerTab;

    [Header("Server")]
    public Toggle PvpServerToggle;
    public RectTransform PvpServerToggleTransform;
    /// <summary>
    /// A ToggleGroup keeps at most one of its member Toggles on at a time.
    /// </summary>
    public ToggleGroup PvpServerToggleGroup;


    [Header("Other")]
    public TextMeshProUGUI ClientVersion;

    public GameObject HelpTab;


    [Header("Credits")]
    public TextMeshProUGUI CreditsInfo;
    public TMP_TextEventHandler CreditsInfoTextEventHandler;
}
