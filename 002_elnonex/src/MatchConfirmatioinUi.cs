/*
 * Shows a confirmation popup for one match. Setup fills the fee, reward, time and rules texts from
 * a StadiumResData, and Show clones the tapped match card under this object and starts a timed
 * intro. The intro runs as a chain: a coroutine fades the blue background in, an iTween move
 * slides the cloned card left, and an iTween value tween fades the information texts in and then
 * reveals the OK button. m_isShowing is set for the whole chain and blocks closing. Disabling the
 * popup destroys the clone, so each Show works on a fresh copy.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

public class MatchConfirmatioinUi : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Image m_blackBgImg;
    [SerializeField]
    private UnityEngine.UI.Image m_blueBgImg;
    [SerializeField]
    private TextMeshProUGUI m_matchInfoText;
    [SerializeField]
    private TextMeshProUGUI m_entryFeeText;
    [SerializeField]
    private TextMeshProUGUI m_rewardText;
    [SerializeField]
    private TextMeshProUGUI m_timeText;
    [SerializeField]
    private UnityEngine.UI.Image m_matchInfoLine;
    [SerializeField]
    private TextMeshProUGUI m_rulesTitleText;
    [SerializeField]
    private TextMeshProUGUI m_rulesText;
    [SerializeField]
    private UnityEngine.UI.Image m_rulesLine;
    [SerializeField]
    private GameObject m_okBtn;
    [SerializeField]
    private TextMeshProUGUI m_entryFeeOnOkBtn;

    /// <summary>
    /// Alpha gained per second during the background fade; at 3, the climb from 0.3 to 1 takes
    /// about 0.23 seconds.
    /// </summary>
    [SerializeField]
    private float m_fadeinSpeedParam = 3.0f;

    /// <summary>
    /// Clone of the tapped match card, owned by this popup and destroyed in OnDisable.
    /// </summary>
    private GameObject m_dupStadiumGo;
    /// <summary>
    /// Target of OnEnterBtnClick, so SetSingleMatchItemRef has to be called before the OK button is
    /// pressed.
    /// </summary>
    private SingleMatchItem m_singleMatchItem;
    /// <summary>
    /// Set from the start of the background fade until OnFadeInInformationComplete; OnCloseBtnClick
    /// does nothing while it is set.
    /// </summary>
    private bool m_isShowing;


    private Coroutine m_showingRoutine;

    private Animation m_animation;

    private StadiumResData m_settings;

    void Awake()
    {
        m_animation = GetComponent<Animation>();
    }

    public void SetSingleMatchItemRef(SingleMatchItem p_matchItem)
    {
        m_singleMatchItem = p_matchItem;
    }

    public void Setup(StadiumResData p_settings)
    {
        m_settings = p_settings;

        // The entry fee is read from the same server field twice, once for the cost label and once
        // for the pay button.
        m_entryFeeText.text = string.Format("ENTRY COST:{0}", m_settings.m_serverData.data.entry_fee.ToString());
        m_entryFeeOnOkBtn.text = string.Format("Pay {0}", m_settings.m_serverData.data.entry_fee.ToString());
        m_rewardText.text = string.Format("WINNERS TAKE:{0}", m_settings.GetReward().ToString());

        // Splits the round length into minutes and seconds: 150 seconds gives m = 2 and s = 30,
        // shown as "TIME:2:30".
        int s = m_settings.m_serverData.data.roundtimeinsecs % 60;
        int m = m_settings.m_serverData.data.roundtimeinsecs / 60;
        m_timeText.text = string.Format("TIME:{0}:{1,00}", m, s);

        //rules
        m_rulesText.text = "PLAY WITH YOUR TEAM MATES\nAND WIN BY SCORING THE MOST GOALS";
    }

    public void Show(GameObject p_singleMatchItemGo)
    {
        // The OK button stays hidden until the information fade completes.
        m_okBtn.SetActive(false);

        // Parenting happens before the world position and rotation are copied, so the clone lands
        // exactly over the original card; its scale is reset to one relative to this popup.
        m_dupStadiumGo = GameObject.Instantiate(p_singleMatchItemGo, Vector3.zero, Quaternion.identity);
        m_dupStadiumGo.transform.SetParent(transform);
        m_dupStadiumGo.transform.localScale = Vector3.one;
        m_dupStadiumGo.transform.position = p_singleMatchItemGo.transform.position;
        m_dupStadiumGo.transform.rotation = p_singleMatchItemGo.transform.rotation;
        SingleMatchItem temSm = m_dupStadiumGo.GetComponent<SingleMatchItem>();
        temSm.ShowStadium(true);
        temSm.ShowBg(true);
        gameObject.SetActive(true);
        // Registers the popup with PopupManager; OnCloseBtnClick clears this reference again.
        PopupManager.Instance.m_currentMatchConfirmUi = gameObject;
        // Without an Animation component the fade chain never starts, so m_isShowing stays false
        // and the OK button stays inactive.
        if (null != m_animation)
        {
            m_animation.Play("MatchConfirmUiAnim");
            m_showingRoutine = StartCoroutine(ShowingRoutine());
        }

    }

    private IEnumerator ShowingRoutine()
    {
        m_isShowing = true;
        float tempAlpha = 0.3f;

        // The alpha starts at 0.3 rather than 0 and can overshoot 1 on the last frame; the call
        // after the loop sets it to exactly 1.
        while (tempAlpha < 1f)
        {
            tempAlpha += Time.deltaTime * m_fadeinSpeedParam;
            SetAlpha(tempAlpha);
            yield return null;
        }
        SetAlpha(1f);
        // move stadium to left
        yield return new WaitForSeconds(0.3f);
        MoveStadiumImgToLeft();
        // show information
    }

    private void MoveStadiumImgToLeft()
    {
        // iTween finds the oncomplete handler by name on oncompletetarget, so renaming
        // OnMoveStadiumImgComplete breaks the chain. Because islocal is set, -720 is an x position
        // in the parent's space, reached over 0.6 seconds.
        Hashtable ht = new Hashtable();
        ht.Add("x", -720);
        ht.Add("time", 0.6f);
        ht.Add("oncomplete", "OnMoveStadiumImgComplete");
        ht.Add("oncompletetarget", gameObject);
        ht.Add("islocal", true);
        iTween.MoveTo(m_dupStadiumGo, ht);
    }

    public void OnMoveStadiumImgComplete()
    {
        FadeInInformation();
    }

    private void FadeInInformation()
    {
        // Tweens a value from 0 to 1 over 0.4 seconds and passes each step to OnFadeInInformation;
        // both handlers are looked up by their string names on this GameObject.
        Hashtable ht = new Hashtable();
        ht.Add("from", 0f);
        ht.Add("to", 1f);
        ht.Add("time", 0.4f);
        ht.Add("onupdate", "OnFadeInInformation");
        ht.Add("onupdatetarget", gameObject);
        ht.Add("oncomplete", "OnFadeInInformationComplete");
        ht.Add("oncompletetarget", gameObject);

        iTween.ValueTo(gameObject, ht);
    }

    public void OnFadeInInformation(float p_val)
    {
        SetInformationAlpha(p_val);
    }

    public void OnFadeInInformationComplete()
    {
        m_isShowing = false;
        m_okBtn.SetActive(true);
    }

    /// <summary>
    /// Hands the entry to the stored match item; no fee or network check happens here.
    /// </summary>
    public void OnEnterBtnClick()
    {
        m_singleMatchItem.EnterMatchClickedImp();
    }

    public void OnCloseBtnClick()
    {
        // Ignored while the intro is still running, so the popup cannot be hidden partway through
        // its tweens.
        if (m_isShowing)
        {
            return;
        }
        // Zeroing both alpha groups leaves the popup ready to fade in from scratch on the next
        // Show.
        SetAlpha(0);

        SetInformationAlpha(0);

        // Deactivating triggers OnDisable, which destroys the cloned card.
        gameObject.SetActive(false);
        PopupManager.Instance.m_currentMatchConfirmUi = null;
    }

    private void SetAlpha(float p_alpha)
    {
        // Keeps the RGB and replaces only alpha. Color is a struct, so the whole value has to be
        // assigned back.
        m_blueBgImg.color = new Color(m_blueBgImg.color.r, m_blueBgImg.color.g, m_blueBgImg.color.b, p_alpha);
    }

    private void SetInformationAlpha(float p_alpha)
    {
        // Applies one alpha to every text and divider line in the match-info and rules blocks, so
        // they all fade together.
        m_matchInfoText.color = new Color(m_matchInfoText.color.r, m_matchInfoText.color.g, m_matchInfoText.color.b, p_alpha);
        m_entryFeeText.color = new Color(m_entryFeeText.color.r, m_entryFeeText.color.g, m_entryFeeText.color.b, p_alpha);
        m_rewardText.color = new Color(m_rewardText.color.r, m_rewardText.color.g, m_rewardText.color.b, p_alpha);
        m_timeText.color = new Color(m_timeText.color.r, m_timeText.color.g, m_timeText.color.b, p_alpha);
        m_matchInfoLine.color = new Color(m_matchInfoLine.color.r, m_matchInfoLine.color.g, m_matchInfoLine.color.b, p_alpha);

        m_rulesTitleText.color = new Color(m_rulesTitleText.color.r, m_rulesTitleText.color.g, m_rulesTitleText.color.b, p_alpha);
        m_rulesText.color = new Color(m_rulesText.color.r, m_rulesText.color.g, m_rulesText.color.b, p_alpha);
        m_rulesLine.color = new Color(m_rulesLine.color.r, m_rulesLine.color.g, m_rulesLine.color.b, p_alpha);
    }

    void OnDestroy()
    {
        if (m_showingRoutine != null)
        {
            m_showingRoutine = null;
        }
    }

    private void OnDisable()
    {
        if (null != m_dupStadiumGo)
        {
            GameObject.Destroy(m_dupStadiumGo);
            m_dupStadiumGo = null;
        }
    }
}
