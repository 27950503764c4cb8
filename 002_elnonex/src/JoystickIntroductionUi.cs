/*
 * Controls the tutorial popup that shows the joystick and driving buttons. It plays step-by-step
 * introduction animations for gas, steering, boost and jump, plus a static brake hint. Each Play
 * method activates its introduction object and keeps that object's IntroductionAnimation as the
 * current one. The close button does nothing while that animation is playing; otherwise it runs
 * the registered callback and asks the PopupManager to close this window. Callers set the texts
 * and toggle the buttons to match each tutorial step.
 */
using ELNONEX.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>	
/// Joystick Introduction
/// </summary>
public class JoystickIntroductionUi : MonoBehaviour
{
	#pragma warning disable 0649 //Disable warnings as a lot of fields are grabbed from the editor

    [SerializeField]
    private GameObject m_buttonClose;
    [SerializeField]
    private Transform m_btnsRoot;
    [SerializeField]
    private Transform m_leftRoot;

    [SerializeField]
    private GameObject m_boostBtn;
    [SerializeField]
    private GameObject m_brakeBtn;
    [SerializeField]
    private GameObject m_jumpBtn;
    [SerializeField]
    private GameObject m_textSteer;

    [Header("Indroduction")]
    [SerializeField]
    private GameObject m_introductionGas;
    [SerializeField]
    private GameObject m_introductionLeftRight;
    [SerializeField]
    private GameObject m_introductionBoost;
    [SerializeField]
    private GameObject m_introductionBrake;
    [SerializeField]
    private GameObject m_introductionJump;

    [Header("Indroduction Text")]
    [SerializeField]
    private TextMeshProUGUI m_textIndroductionGas;
    [SerializeField]
    private TextMeshProUGUI m_textIndroductionLeftRight;
    [SerializeField]
    private TextMeshProUGUI m_textIndroductionBoost;
    [SerializeField]
    private TextMeshProUGUI m_textIndroductionJump;

	#pragma warning restore 0649 //Enable warnings now that grabbing from the editor is done.

    /// <summary>
    /// Single callback run on close; RegisterCallback replaces any earlier one.
    /// </summary>
    private UIEventListener.VoidDelegate m_cb;

    /// <summary>
    /// Only the most recently played introduction is kept here, so only it can block closing.
    /// </summary>
    private IntroductionAnimation m_animation;

    private void Start()
    {
        // The controls-size setting is ten times the scale: a value of 10 gives scale 1, and 12
        // gives 1.2. Both roots use the same factor.
        m_btnsRoot.localScale = Vector3.one * (ELNONEX.ServiceLocator<GameSettingsService>.Instance.Data.ControlsSize / 10.0f);
        m_leftRoot.localScale = Vector3.one * (ELNONEX.ServiceLocator<GameSettingsService>.Instance.Data.ControlsSize / 10.0f);
    }

    public void RegisterCallback(UIEventListener.VoidDelegate p_cb)
    {
        m_cb = p_cb;
    }

    #region GasIndroduction

    /// <summary>
    /// Play Gas Indroduction Animation
    /// </summary>
    public void PlayGasIntroductionAnimation(bool immediately=false)
    {
        m_introductionGas.SetActive(true);
        // The object is activated first, then its IntroductionAnimation becomes the current one
        // that OnCloseUiClick checks.
        m_animation = m_introductionGas.GetComponent<IntroductionAnimation>();
        m_animation.Play(immediately);
    }


    /// <summary>
    /// Set Indroduction Gas Text
    /// </summary>
    public void SetIndroductionGasText(string text)
    {
        m_textIndroductionGas.text = text;
    }

    #endregion

    #region LeftRight Indroduction

    /// <summary>
    /// Play LeftRight Indroduction Animation
    /// </summary>
    public void PlayLeftRightIndroductionAnimation(bool immediately = false)
    {
        m_introductionLeftRight.SetActive(true);
        m_animation = m_introductionLeftRight.GetComponent<IntroductionAnimation>();
        m_animation.Play(immediately);
    }

    /// <summary>
    /// Set Indroduction LeftRight Text
    /// </summary>
    public void SetIndroductionLeftRightText(string text)
    {
        m_textIndroductionLeftRight.text = text;
    }

    #endregion

    #region Boost Indroduction

    /// <summary>
    /// Play Boost Indroduction Animation
    /// </summary>
    public void PlayBoostIndroductionAnimation(bool immediately = false)
    {
        m_introductionBoost.SetActive(true);
        m_animation = m_introductionBoost.GetComponent<IntroductionAnimation>();
        m_animation.Play(immediately);
    }

    /// <summary>
    /// Set Indroduction Boost Text
    /// </summary>
    public void SetIndroductionBoostText(string text)
    {
        m_textIndroductionBoost.text = text;
    }

    #endregion

    #region Brake Indroduction

    /// <summary>
    /// Show Brake Indroduction
    /// </summary>
    public void ShowBrakeIndroduction(bool visible)
    {
        // The brake hint has no animation and leaves m_animation unchanged, so the last played
        // animation still decides whether closing is blocked.
        m_introductionBrake.SetActive(visible);
    }

    #endregion
    
    #region Jump Indroduction

    /// <summary>
    /// Play Jump Indroduction Animation
    /// </summary>
    public void PlayJumpIndroductionAnimation(bool immediately = false)
    {
        m_introductionJump.SetActive(true);
        m_animation = m_introductionJump.GetComponent<IntroductionAnimation>();
        m_animation.Play(immediately);
    }

    /// <summary>
    /// Set Indroduction Jump Text
    /// </summary>
    public void SetIndroductionJumpText(string text)
    {
        m_textIndroductionJump.text = text;
    }

    #endregion

    // show
    public void ShowLeftRoot(bool visible)
    {
        m_leftRoot.gameObject.SetActive(visible);
    }

    public void ShowBoostBtn(bool p_enable)
    {
        m_boostBtn.gameObject.SetActive(p_enable);
    }

    public void ShowBrakeBtn(bool p_enable)
    {
        m_brakeBtn.gameObject.SetActive(p_enable);
    }

    public void ShowJumpBtn(bool p_enable)
    {
        m_jumpBtn.gameObject.SetActive(p_enable);
    }

    public void ShowSteerText()
    {
        // Showing the steering text also hides the close button; nothing in this class shows it
        // again.
        m_textSteer.SetActive(true);

        m_buttonClose.SetActive(false);
    }

    /// <summary>
    /// Click on the close button to close the popup window.
    /// </summary>
    public void OnCloseUiClick()
    {
        // Clicks during the current animation are ignored. If no animation has been played yet,
        // the popup closes at once.
        if (null != m_animation && m_animation.IsPlaying)
            return;

        // The callback runs before the window is closed.
        if (null != m_cb)
            m_cb();
        
        ManagerComponent<PopupManager>.Instance.CloseWindow(this.gameObject);
    }
}
