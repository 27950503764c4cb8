/*
 * Shows a modal dialog with a title, body, optional icon, spinner and one or two buttons. Enabling
 * it clears the texts, resets it to one button and fades everything in, so callers set its content
 * only after it is enabled. Each button plays its press effect and, through the effect's callback,
 * runs the caller's delegate. It then closes the dialog through PopupManager unless
 * SetClosable(false) was called.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;
using TMPro;
using System;


public class DialogueBoxUI : MonoBehaviour
{
    #region Variables
    [SerializeField]
    private TextMeshProUGUI m_title;

    [SerializeField]
    private TextMeshProUGUI m_body;

    [SerializeField]
    private TextMeshProUGUI m_btnText;

    [SerializeField]
    private GameObject m_btn;

    [SerializeField]
    private GameObject spinner;

    [SerializeField]
    private Image m_imageIcon;

    [SerializeField]
    private TextMeshProUGUI m_btnRightText;

    [SerializeField]
    private GameObject m_btnRight;

    [SerializeField]
    private Transform m_transLineL;

    [SerializeField]
    private Transform m_transLineR;

    [SerializeField]
    private Image m_blackBg;

    [SerializeField]
    private Image m_imageBackground;

    [SerializeField]
    private ScBtnEffect m_btnEffect;

    [SerializeField]
    private ScBtnEffect m_btnRightEffect;

    private UIEventListener.VoidDelegate onClickedCallback = null;
    private UIEventListener.VoidDelegate onClickedCallbackRight = null;

    private TextMeshProUGUI[] m_allTexts;
    private Image[] m_allImages;

    private bool m_closable = true;
    #endregion

    #region Unity
    private void Awake()
    {
        // Caches the texts and images once. GetComponentsInChildren skips inactive children by
        // default, so anything inactive at Awake is left out of later fades.
        GetAllUiComponents();
        // Setting initial alpha.
        SetAllImagesAlpha(0.0f);
        SetAllTextsAlpha(0.0f);
        // The two backgrounds start at alpha 1/255 rather than 0 and get their own fades in
        // FadeinShow.
        m_blackBg.color = new Color(m_blackBg.color.r, m_blackBg.color.g, m_blackBg.color.b, 1f / 255f);
        m_imageBackground.color = new Color(m_imageBackground.color.r, m_imageBackground.color.g, m_imageBackground.color.b, 1f / 255f);
    }

    private void Update()
    {
        // Moved to the last sibling every frame, so it draws above siblings added later under the
        // same parent.
        transform.SetAsLastSibling();
    }

    private void OnEnable ()
    {
        // Clearing here means any SetTitle or SetBodyText call made before the dialog is enabled
        // is lost.
        m_title.text = string.Empty;
        m_body.text = string.Empty;

        ShowSpinner(false);
        // With no argument this means one centred button, so a two-button dialog calls
        // SetButtonCount(2) after enabling.
        SetButtonCount();
        FadeinShow();
    }


    #endregion

    #region Setting UI

    public void SetButtonCount(int count = 1)
    {
        // One button sits at x 0 with the divider lines at ±480. Two buttons sit at ∓320 with the
        // lines at ±600. Counts other than 0, 1 and 2 change nothing.
        switch (count)
        {
            case 0:
                m_btn.SetActive(false);
                m_btnRight.SetActive(false);
                break;
            case 1:
                m_btn.transform.localPosition = new Vector3(0, m_btn.transform.localPosition.y, m_btn.transform.localPosition.z);
                m_btn.SetActive(true);
                m_btnRight.SetActive(false);
                m_transLineL.localPosition = new Vector3(-480f, m_transLineL.localPosition.y, m_transLineL.localPosition.z);
                m_transLineR.localPosition = new Vector3(480f, m_transLineL.localPosition.y, m_transLineL.localPosition.z);
                break;
            case 2:
                m_btn.transform.localPosition = new Vector3(-320, m_btn.transform.localPosition.y, m_btn.transform.localPosition.z);
                m_btnRight.transform.localPosition = new Vector3(320, m_btnRight.transform.localPosition.y, m_btnRight.transform.localPosition.z);
                m_btn.SetActive(true);
                m_btnRight.SetActive(true);
                m_transLineL.localPosition = new Vector3(-600f, m_transLineL.localPosition.y, m_transLineL.localPosition.z);
                m_transLineR.localPosition = new Vector3(600f, m_transLineL.localPosition.y, m_transLineL.localPosition.z);
                break;
        }
    }

    public void SetTitle(string p_title)
    {
        m_title.text = p_title;
    }

    public void SetBodyText(string p_body)
    {
        m_body.text = p_body;
    }

    public void SetBtnText(string p_btnText)
    {
        m_btnText.text = p_btnText;
    }

    public void SetRightBtnText(string text)
    {
        m_btnRightText.text = text;
    }

    public void SetBtnCb(UIEventListener.VoidDelegate p_cb)
    {
        onClickedCallback = p_cb;
    }

    public void SetRightBtnCb(UIEventListener.VoidDelegate p_cb)
    {
        onClickedCallbackRight = p_cb;
    }

    public void SetIcon(Sprite sprite)
    {
        m_imageIcon.sprite = sprite;
        // Setting a sprite also activates the icon, and nothing in this class hides it again.
        m_imageIcon.gameObject.SetActive(true);
    }

    public void SetClosable(bool closable)
    {
        // False keeps the dialog open after either button runs its delegate.
        m_closable = closable;
    }

    public void ShowSpinner(bool show)
    {
        if (spinner != null)
        {
            if (show) {
                spinner.SetActive(true);
                // Spins the spinner 359 degrees around its local z axis every 2 seconds, looping
                // at a linear rate.
                iTween.RotateAdd(spinner, iTween.Hash("z", 359f, "looptype", "loop", "time", 2f, "easetype", "linear", "islocal", true, "name", "LoadingSpin"));
            }
            else
                spinner.SetActive(false);
        }
    }
    #endregion

    #region UI Callback
    public void OnButtonClicked()
    {
        // Clicks are ignored while the press effect is still playing, so a double tap runs the
        // delegate once.
        if (!m_btnEffect.m_IsShowing)
        {
            try
            {
                // Sound errors are swallowed so a failed sound cannot block the click.
                ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4, false, false, 0, 0.5f);
            }
            catch (System.Exception)
            { }

            // The delegate and the close run from the effect's registered callback, not directly
            // from this click.
            m_btnEffect.RegisterCb(() =>
            {
                if (onClickedCallback != null)
                    onClickedCallback();
                if (m_closable)
                    ManagerComponent<PopupManager>.Instance.CloseWindow(gameObject);
            });
            m_btnEffect.ShowEffect();
        }
    }

    public void OnButtonRightClicked()
    {
        if (!m_btnRightEffect.m_IsShowing)
        {
            try
            {
                ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4, false, false, 0, 0.5f);
            }
            catch (System.Exception)
            { }

            m_btnRightEffect.RegisterCb(() =>
            {
                if (onClickedCallbackRight != null)
                    onClickedCallbackRight();
                if (m_closable)
                    ManagerComponent<PopupManager>.Instance.CloseWindow(gameObject);
            });
            m_btnRightEffect.ShowEffect();
        }
    }
    #endregion

    #region Animation
    /// <summary>
    /// Fades the black backdrop to alpha 150/255 and the panel background to 230/255, so both stay
    /// partly see-through. Every other cached text and image fades to full opacity.
    /// </summary>
    public void FadeinShow()
    {
        // Bg fadein.
        new RiLinearTweener(0f, 150f / 255f, 0.2f, 0f, (p_val) =>
        {
            if (m_blackBg != null)
                m_blackBg.color = new Color(m_blackBg.color.r, m_blackBg.color.g, m_blackBg.color.b, p_val);
        }, 0.03f);

        // Image fadein.
        new RiLinearTweener(0f, 230f / 255f, 0.2f, 0f, (p_val) =>
        {
            if (m_imageBackground != null)
                m_imageBackground.color = new Color(m_imageBackground.color.r, m_imageBackground.color.g, m_imageBackground.color.b, p_val);

        }, 0.03f);

        // All texts and image alpha show.
        new RiLinearTweener(0f, 1f, 1f, 0.3f, (p_val) =>
        {
            // Texts and images rise together from 0 to 1. The backgrounds change only through
            // their own tweens, because SetAllImagesAlpha skips them.
            SetAllTextsAlpha(p_val);
            SetAllImagesAlpha(p_val);
        }, 0.03f);
    }
    #endregion

    #region Helper Function
    private void GetAllUiComponents()
    {
        m_allTexts = gameObject.GetComponentsInChildren<TextMeshProUGUI>();
        m_allImages = gameObject.GetComponentsInChildren<Image>();
    }

    private void SetAllTextsAlpha(float p_val)
    {
        for (int i = 0; i < m_allTexts.Length; i++)
        {
            // The null check covers cached texts destroyed since Awake.
            if (null != m_allTexts[i])
                m_allTexts[i].color = new Color(m_allTexts[i].color.r, m_allTexts[i].color.g, m_allTexts[i].color.b, p_val);
        }
    }

    private void SetAllImagesAlpha(float p_val)
    {
        for (int i = 0; i < m_allImages.Length; i++)
        {
            // The two backgrounds are skipped so this full-range fade does not override their
            // partial target alpha.
            if (null != m_allImages[i] && m_allImages[i] != m_blackBg && m_allImages[i] != m_imageBackground)
                m_allImages[i].color = new Color(m_allImages[i].color.r, m_allImages[i].color.g, m_allImages[i].color.b, p_val);
        }
    }
    #endregion
}
