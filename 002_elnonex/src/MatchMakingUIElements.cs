/*
 * Bundles the matchmaking screen's references: animators, pot and jackpot labels, network status
 * text, button objects, a 3D car root with its camera, coin images, and per-team transform lists.
 * Most fields carry both SerializeField and public and start as null until Unity fills them from
 * the Inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MatchMakingUIElements : MonoBehaviour
{
    [SerializeField] public Animator AnimatorObj = null;
    [SerializeField] public Animator CarAnimatorObj = null;
    /// <summary>
    /// A legacy Animation component, separate from the two Animator fields above.
    /// </summary>
    [SerializeField] public Animation AnimationObj = null;

    [SerializeField] public TextMeshProUGUI PotCointText = null;
    [SerializeField] public TextMeshProUGUI PotText = null;
    [SerializeField] public TextMeshProUGUI JackPotText = null;
    [SerializeField] public TextMeshProUGUI JackPotCoinText = null;
    [SerializeField] public TextMeshProUGUI PaidByWho = null;
	[SerializeField] public TextMeshProUGUI NetworkTitleTxt = null;
	[SerializeField] public TextMeshProUGUI NetworkInfoTxt = null;

    [SerializeField] public GameObject ButtonCancel = null;
    [SerializeField] public ScBtnEffect CancelBtnEffect = null;
    [SerializeField] public GameObject ButtonCancelQuickMatch = null;
    [SerializeField] public GameObject ButtonTryAgain = null;
    [SerializeField] public GameObject ButtonQuitMatch = null;
    [SerializeField] public GameObject ButtonAddAI = null;
    [SerializeField] public GameObject Car3DRoot = null;
    [SerializeField] public GameObject Car3DCamera = null;
    [SerializeField] public List<Image> CoinImages = null;
    [SerializeField] public GameObject GamePotPrizeText = null;
    [SerializeField] public TextMeshProUGUI GetReadyText = null;

    /// <summary>
    /// The team roots are Lists while the start and end transforms below are arrays. Unity
    /// serializes both kinds, and both are set in the Inspector.
    /// </summary>
    [SerializeField] public List<Transform> teamRedRoots = null;
    [SerializeField] public List<Transform> teamBlueRoots = null;

    /// <summary>
    /// Each team has separate start and end arrays, so an index only pairs a start with an end if
    /// the Inspector keeps both arrays in the same order and length.
    /// </summary>
    public Transform[] teamBlueStartTrans;
    public Transform[] teamBlueEndTrans;

    public Transform[] teamRedStartTrans;
    public Transform[] teamRedEndTrans;
}
