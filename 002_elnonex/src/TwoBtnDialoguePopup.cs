/*
 * Runs a two-button dialog popup. Awake collects every text and image beneath it and makes them
 * transparent. Each enable fades the dim layer and the panel background to partial opacity, fades
 * the other texts and images in, and slides the content in from the left. Callers fill in the
 * texts, the icon and two callbacks; a press plays a sound, then runs its callback and closes the
 * window through PopupManager, either at once or when the button effect reports back.
 * SetCurrencyAndPrice appends a price to the right label and loads a currency icon with SetIcon as
 * its callback.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ELNONEX.Utils;
using ELNONEX.HTTPRequests;

public class TwoBtnDialoguePopup : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_titleText;

    [SerializeField]
    private TextMeshProUGUI m_descText;

    [SerializeField]
    private TextMeshProUGUI m_leftBtnText;

    [SerializeField]
    private TextMeshProUGUI m_rightBtnText;

    [SerializeField]
    private Image m_icon;

    [SerializeField]
    private Image m_blackBg;

    [SerializeField]
    private Image m_imageBackground;

    [SerializeField]
    private Transform m_contentsRoot;

    [SerializeField]
    private ScBtnEffect m_leftBtnEffect;

    [SerializeField]
    private ScBtnEffect m_rightBtnEffect;

    /// <summary>
    /// Optional callbacks; a null one is skipped and the window still closes.
    /// </summary>
    private PopupManager.OnBtnClickCallback m_leftCb;
    private PopupManager.OnBtnClickCallback m_rightCb;

    /// <summary>
    /// Captured once in Awake, active children only, so texts or images added or activated later
    /// are not touched by the alpha fades.
    /// </summary>
    private TextMeshProUGUI[] m_allTexts;
    private Image[] m_allImages;

    /// <summary>
    /// True only when an enabled icon shows a sprite whose name contains "wifi".
    /// </summary>
    public bool IsConnectChecking { get { return m_icon != null && m_icon.sprite != null && m_icon.sprite.name.Contains("wifi") && m_icon.enabled == true; } }

    void Awake()
    {
        GetAllUiComponents();

        if (null != m_blackBg && null != m_imageBackground)
        {
            // Contents start at alpha 0 and the two backgrounds at 1/255 before OnEnable fades
            // them in.
            SetAllImagesAlpha(0);
            SetAllTextsAlpha(0);

            m_blackBg.color = new Color(m_blackBg.color.r, m_blackBg.color.g, m_blackBg.color.b, 1.0f / 255.0f);
            m_imageBackground.color = new Color(m_imageBackground.color.r, m_imageBackground.color.g, m_imageBackground.color.b, 1.0f / 255.0f);
        }
    }

    void OnEnable()
    {
        if (null != m_blackBg && null != m_imageBackground)
        {
            // The fade-in runs only when both background images are assigned, matching the reset
            // in Awake.
            FadeinShow();
        }
    }

    public void SetTitleText(string p_str)
    {
        m_titleText.text = p_str;
    }

    public void SetBodyText(string p_str)
    {
        m_descText.text = p_str;
    }

    public void SetLeftBtnText(string p_str)
    {
        m_leftBtnText.text = p_str;
    }
    public void SetRightBtnText(string p_str)
    {
        m_rightBtnText.text = p_str;
    }

    public void SetIcon(Sprite value)
    {
        m_icon.sprite = value;
        // A null sprite leaves the icon's enabled flag as it was rather than hiding it.
        if (null != m_icon.sprite)
        {
            m_icon.enabled = true;
        }
    }

    public void SetLeftBtnCb(PopupManager.OnBtnClickCallback p_cb)
    {
        m_leftCb = p_cb;
    }
    public void SetRightBtnCb(PopupManager.OnBtnClickCallback p_cb)
    {
        m_rightCb = p_cb;
    }

    public void OnLeftBtnClick()
    {
        // Without a button effect, the callback and the close happen at once. With one, they are
        // registered to run when the effect calls back, and presses while the effect is showing
        // are ignored.
        if (null == m_leftBtnEffect)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(46, false, false, 0, 0.5f, 1);
            if (m_leftCb != null)
            {
                m_leftCb();
            }

            ManagerComponent<PopupManager>.Instance.CloseWindow(this.gameObject);
            return;
        }

        if (false == m_leftBtnEffect.m_IsShowing)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(46, false, false, 0, 0.5f, 1);

            m_leftBtnEffect.RegisterCb(() =>
            {
                if (m_leftCb != null)
                {
                    m_leftCb();
                }

                ManagerComponent<PopupManager>.Instance.CloseWindow(this.gameObject);
            });

            m_leftBtnEffect.ShowEffect();
        }
    }

    public void OnRightBtnClick()
    {
        if (null == m_rightBtnEffect)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(46, false, false, 0, 0.5f, 1);
            if (m_rightCb != null)
            {
                m_rightCb();
            }

            ManagerComponent<PopupManager>.Instance.CloseWindow(this.gameObject);
            return;
        }

        if (false == m_rightBtnEffect.m_IsShowing)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(46, false, false, 0, 0.5f, 1);

            m_rightBtnEffect.RegisterCb(() =>
            {
                if (m_rightCb != null)
                {
                    m_rightCb();
                }

                ManagerComponent<PopupManager>.Instance.CloseWindow(this.gameObject);
            });

            m_rightBtnEffect.ShowEffect();
        }
    }

    public void FadeinShow()
    {
        // The dim layer fades from 0 to 150/255 (about 0.59) and the panel background from 0 to
        // 230/255 (about 0.9), each over 0.2 s with no delay.
        new RiLinearTweener(0, (150.0f / 255.0f), 0.2f, 0.0f, (float p_val) =>
        {
            if( null != m_blackBg )
            {
                m_blackBg.color = new Color(m_blackBg.color.r, m_blackBg.color.g, m_blackBg.color.b, p_val);
            }
        });

        new RiLinearTweener(0, (230.0f / 255.0f), 0.2f, 0.0f, (float p_val) =>
        {
            if( null != m_imageBackground )
            {
                m_imageBackground.color = new Color(m_imageBackground.color.r, m_imageBackground.color.g, m_imageBackground.color.b, p_val);
            }
        });

        ManagerComponent<PopupManager>.Instance.EnableShowingEffect(0.2f);
        // Texts and non-background images fade to full alpha over 1 s after a 0.1 s delay, in step
        // with the slide below.
        new RiLinearTweener(0, 1, 1f, 0.1f, (float p_val) =>
        {
            SetAllTextsAlpha(p_val);
            SetAllImagesAlpha(p_val);
        });

        if (null != m_contentsRoot)
        {
            // Content jumps to local x -100 and moves linearly to 0 over 1 s after 0.1 s, sliding
            // in from the left alongside the alpha fade.
            m_contentsRoot.transform.localPosition = new Vector3(-100, m_contentsRoot.transform.localPosition.y, m_contentsRoot.transform.localPosition.z);
            Hashtable hashTable = new Hashtable();
            hashTable.Add("x", 0);
            hashTable.Add("time", 1.0f);
            hashTable.Add("delay", 0.1f);
            hashTable.Add("islocal", true);
            hashTable.Add("easetype", iTween.EaseType.linear);
            iTween.MoveTo(m_contentsRoot.gameObject, hashTable);
        }
        else
        {
            RiDebug.LogWarning("Unable to find contents root, please assign it");
        }
    }

    private void GetAllUiComponents()
    {
        m_allTexts = this.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
        m_allImages = this.gameObject.GetComponentsInChildren<Image>();
    }

    private void SetAllTextsAlpha(float p_val)
    {
        for (int i = 0; i < m_allTexts.Length; i++)
        {
            if (null != m_allTexts[i])
            {
                m_allTexts[i].color = new Color(m_allTexts[i].color.r, m_allTexts[i].color.g, m_allTexts[i].color.b, p_val);
            }
        }
    }

    private void TranslateAllTextPosX(float p_diffX)
    {
        for (int i = 0; i < m_allTexts.Length; i++)
        {
            if (null != m_allTexts[i])
            {
                m_allTexts[i].rectTransform.Translate(new Vector3(p_diffX, 0, 0), Space.Self);
            }
        }
    }

    private void SetAllImagesAlpha(float p_val)
    {
        for (int i = 0; i < m_allImages.Length; i++)
        {
            if (null != m_allImages[i])
            {
                // Do not set black bg and background
                if (m_blackBg != m_allImages[i] && m_allImages[i] != m_imageBackground)
                {
                    m_allImages[i].color = new Color(m_allImages[i].color.r, m_allImages[i].color.g, m_allImages[i].color.b, p_val);
                }
            }
        }
    }

    /// <summary>
    /// Adds the price to the right button's text and shows the currency's icon: bills for
    /// "hard_currency", coins for any other.
    /// </summary>
    public void SetCurrencyAndPrice(string currency, int price)
    {
        // Appends to the current right-button label, so the label must be set before this call;
        // e.g. "Buy" and 50 give "Buy 50".
        SetRightBtnText(string.Format("{0} {1}", m_rightBtnText.text, price));
        Services.Get<ELNONEX.ResourceManager>().LoadSprite("hard_currency" == currency ? "CZ_Currency_Bills_03" : "CZ_Currency_Coins_03", "ShoppingUIAtlas", SetIcon, "ui_shopping");
    }
}
