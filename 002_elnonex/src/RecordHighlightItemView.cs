/*
 * Holds Inspector-assigned references for one recorded highlight entry: its GIF preview, score and
 * time texts, and share buttons. It has no logic of its own, so other code reads and fills these
 * fields.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.UI;

public class RecordHighlightItemView : MonoBehaviour {

    [Header("View")]
    public MegacoolGifPreview GifPreview;
    public Image GifMask;
    public GameObject PreviewIdle;

    [Header("Information")]
    public RiText TextTime;
    public RiText TextScoreBlue;
    public RiText TextScoreRed;
    public RiText TextHitCar;

    [Header("Button")]
    public RIButtonAction ButtonShare;    
    public GameObject Share_1;
    public GameObject Share_2;
    public RiText ShareRewardValue;
    public RIButtonAction ButtonIdle;
}
