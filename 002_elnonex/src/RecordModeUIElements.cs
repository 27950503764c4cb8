/*
 * Holds recording screen references: a record icon, and replay navigation actions. It also has
 * record-object actions for replay, share and save, time labels with a slider, a loading view, and
 * two components placed under an Images2mp4 Header.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RecordModeUIElements : MonoBehaviour
{
    public Transform RecordIconTransform;

    public RIButtonAction ButtonUiAction;
    public RIButtonAction PreviousReplayButtonAction;
    public RIButtonAction NextReplayButtonAction;

    [Header("Record Object")]
    public GameObject RecordObject;
    public RIButtonAction RecordObjReplayAction;
    public RIButtonAction RecordObjShareAction;
    public RIButtonAction RecordObjSaveAction;

    public TextMeshProUGUI RecordTimeText;
    /// <summary>
    /// Both icon fields are arrays of RectTransforms, so each can hold several icons set in the
    /// Inspector.
    /// </summary>
    public RectTransform[] RecordShareIcon;
    public RectTransform[] RecordFBIcon;
    public TextMeshProUGUI RecordShareText;
    public GameObject RecordTitle;

    public GameObject RecordTimeBar;
    public Slider RecordSlider;
    public TextMeshProUGUI RecordTimeBarText;

    [Header("Loading Object")]
    public GameObject LoadingObject;
    public TextMeshProUGUI CompleteText;

    [Header("Images2mp4")]
    public tw.com.championtek.VideoConverter ConverterController;
    public RecordVideoSave VideoSaveController;
}
