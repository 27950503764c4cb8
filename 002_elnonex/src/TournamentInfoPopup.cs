/*
 * Shows a tournament tier's icon and whether that tier carries a lose penalty and a tier-drop
 * penalty. Awake hides the canvas group, and Init fills the texts from the tournament service and
 * fades the popup in. Every button and the popup-closed hook end in CloseUI, which asks the popup
 * manager to close this window. The continue button first runs the callback given to Init.
 */
using UnityEngine;
using UnityEngine.UI;


using TMPro;

using ELNONEX;
using ELNONEX.UI;
using ELNONEX.Utils;

public class TournamentInfoPopup : MonoBehaviour, IPopupClosed
{
    [SerializeField]
    private Image m_tierImage;
    [SerializeField]
    private TextMeshProUGUI m_losePenaltyDesc;
    [SerializeField]
    private TextMeshProUGUI m_tierPenaltyDesc;

    [SerializeField]
    private Button m_cancelBtn;
    [SerializeField]
    private Button m_okBtn;
    [SerializeField]
    private Button m_continueBtn;

    [SerializeField]
    private CanvasGroup m_canvasGroup;

    /// <summary>
    /// Null when Init got no callback; the continue button then only closes.
    /// </summary>
    private System.Action m_continueBtnCb = null;

    public void Awake()
    {
        // Starts fully transparent so nothing shows before Init's fade.
        m_canvasGroup.alpha = 0f;
    }

    public bool OnPopupClosed()
    {
        CloseUI();
        return true;
    }

    public void Init(int tier, System.Action continueBtnCb = null)
    {
        m_continueBtnCb = continueBtnCb;

        var tournamentService = Services.Get<TournamentService>();
        tournamentService.SetTierImg(tier, m_tierImage, 0.4f, true);

        bool isLosePenalty = tournamentService.HasLosePenalty(tier);
        bool isDownTierPenalty = tournamentService.HasTierDropPenalty(tier);

        // Each penalty flag picks one of two localized texts.
        if (isLosePenalty) {
            m_losePenaltyDesc.text = LocalizationManager.Localize(944);
        } else {
            m_losePenaltyDesc.text = LocalizationManager.Localize(945);
        }

        if (isDownTierPenalty) {
            m_tierPenaltyDesc.text = LocalizationManager.Localize(946);
        } else {
            m_tierPenaltyDesc.text = LocalizationManager.Localize(947);
        }

        // Tweens the canvas group alpha from 0 to 1.
        new RiLinearTweener(0f,
            1f,
            0.4f,
            0f,
            (float p_val) =>
            {
                m_canvasGroup.alpha = p_val;
            },
            0.03f,
            null);
    }

    public void VisibleCancelBtn(bool visible)
    {
        m_cancelBtn.gameObject.SetActive(visible);
    }

    public void VisibleOkBtn(bool visible)
    {
        m_okBtn.gameObject.SetActive(visible);
    }

    public void VisibleContinueBtn(bool visible)
    {
        m_continueBtn.gameObject.SetActive(visible);
    }

    public void OnClickCancelBtn()
    {
        CloseUI();
    }

    public void OnClickOKBtn()
    {
        CloseUI();
    }

    private void CloseUI()
    {
        PopupManager.Instance.CloseWindow(gameObject);
    }

    public void OnClickContinueBtn()
    {
        if(m_continueBtnCb != null)
        {
            // The callback runs while the popup is still open, before CloseUI.
            m_continueBtnCb();
        }
        CloseUI();
    }
}
