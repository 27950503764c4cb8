/*
 * References for a share-code view: reward labels, a QR code RawImage, an invite code label, and
 * share and scan buttons. A daily invite progress section adds min, mid and max labels plus
 * background and progress transforms.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ShareCodeUIElements : MonoBehaviour
{
    public TextMeshProUGUI TextTotalReward;
    public TextMeshProUGUI TextReceiveReward;
    public RawImage RawImageQRCode;
    public TextMeshProUGUI TextInviteCode;
    public GameObject GoButtonShare;
    public GameObject GoButtonScan;

    [Header("Process")]
    public TextMeshProUGUI TextDailyInviteReward;
    public TextMeshProUGUI TextProcessMin;
    public TextMeshProUGUI TextProcessMid;
    public TextMeshProUGUI TextProcessMax;
    public RectTransform TransDailyInviteBackground;
    public RectTransform TransDailyInviteProcess;
}
