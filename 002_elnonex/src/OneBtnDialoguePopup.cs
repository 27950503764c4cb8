/*
 * A one-button dialogue that fades itself in each time it is enabled and reports its button press
 * through a callback. Awake collects every child text and image and makes them transparent,
 * leaving the two backgrounds almost invisible. OnEnable then runs linear tweeners that raise the
 * alpha of the backgrounds and the contents. A press either runs the callback at once or, when a
 * button effect is assigned, hands the callback to that effect to run.
 */
using UnityEngine;
using TMPro;
using ELNONEX.Utils;
using ELNONEX.Event;

public class OneBtnDialoguePopup : MonoBehaviour 
{
    [SerializeField]
    TextMeshProUGUI m_titleText;
    [SerializeField]
    TextMeshProUGUI m_descText;
    [SerializeField]
    TextMeshProUGUI m_btnText;
    [SerializeField]
    UnityEngine.UI.Image m_icon;
    [SerializeField]
    UnityEngine.UI.Image m_blackBg;
    [SerializeField]
    UnityEngine.UI.Image m_imageBackground;

    [SerializeField]
    ScBtnEffect m_btnEffect;

    /// <summary>
    /// True only when the icon has a sprite whose name contains "wifi" and the icon is currently
    /// enabled.
    /// </summary>
    public bool IsConnectChecking
    {
        get
        {
            if (null != m_icon.sprite)
            {
                return (m_icon.sprite.name.Contains("wifi") && m_icon.enabled);
            }
            return false;
        }
    }

    PopupManager.OnBtnClickCallback m_cb;

	TextMeshProUGUI[] m_allTexts;
	UnityEngine.UI.Image[] m_allImages;

    void Awake()
    {
        GetAllUiComponents();
        SetAllImagesAlpha(0f);
        SetAllTextsAlpha(0f);

        // SetAllImagesAlpha skips the two backgrounds, so they are given an alpha of 1/255 here
        // instead of zero.
        m_blackBg.color = new Color(m_blackBg.color.r, m_blackBg.color.g, m_blackBg.color.b, 1 / 255.0f);
        m_imageBackground.color = new Color(m_imageBackground.color.r, m_imageBackground.color.g, m_imageBackground.color.b, 1 / 255.0f);
    }

	void OnEnable()
	{
		FadeinShow();
    }

    public void SetupTitle(string p_str)
    {
        m_titleText.text = p_str;
    }

    public void SetupDesc(string p_str)
    {
        m_descText.text = p_str;
    }

    public void SetupBtnText(string p_str)
    {
        m_btnText.text = p_str;
    }

    public void SetupIcon(Sprite value)
    {
        m_icon.sprite = value;
        // A null sprite leaves the icon's enabled state as it was.
        if (null != m_icon.sprite)
        {
            m_icon.enabled = true;
        }
    }

    public void SetupCallBack(PopupManager.OnBtnClickCallback p_cb)
    {
        m_cb = p_cb;
    }

    public void OnBtnClick()
    {
        if (null == m_btnEffect)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4, false, false, 0.0f);
            if (null != m_cb)
            {
                m_cb();
            }

            return;
        }

        // While the effect is already showing, further clicks neither play the sound nor register
        // the callback again.
        if (!m_btnEffect.m_IsShowing)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4, false, false, 0.0f);
            m_btnEffect.RegisterCb(
                () => {
                    if (null != m_cb)
                    {
                        m_cb();
                    }
                    return; 
                });
            m_btnEffect.ShowEffect();
        }
    }

	public void FadeinShow()
	{
        // Each tweener passes its current value to a delegate that writes it as an alpha. The
        // black background is driven toward 150/255 and the panel background toward 230/255.
        var blackBgAlphaTweener = new RiLinearTweener(0f, 150 / 255.0f, 0.2f, 0f, delegate(float p_val) {
			m_blackBg.color = new Color(m_blackBg.color.r, m_blackBg.color.g, m_blackBg.color.b, p_val);
		}, 0.03f, null);

        var bgAlphaTweener = new RiLinearTweener(0f, 230 / 255.0f, 0.2f, 0f, delegate(float p_val) {
            m_imageBackground.color = new Color(m_imageBackground.color.r, m_imageBackground.color.g, m_imageBackground.color.b, p_val);
        }, 0.03f, null);

		ManagerComponent<PopupManager>.Instance.EnableShowingEffect(0.2f);

        // Texts and non-background images share one alpha value, so the contents fade in together.
        var bgTweener = new RiLinearTweener(0f, 1f, 1f, 0.1f, delegate(float p_val) {
			SetAllTextsAlpha(p_val);
			SetAllImagesAlpha(p_val);
		}, 0.03f, null);
	}

	void GetAllUiComponents()
	{
		m_allTexts = gameObject.GetComponentsInChildren<TextMeshProUGUI>();
		m_allImages = gameObject.GetComponentsInChildren<UnityEngine.UI.Image>();
	}

	void SetAllTextsAlpha(float p_val)
    {
		for (int ii = 0; ii < m_allTexts.Length; ++ii)
        {
			if (null != m_allTexts[ii])
            {
				m_allTexts[ii].color = new Color(m_allTexts[ii].color.r, m_allTexts[ii].color.g, m_allTexts[ii].color.b, p_val);
            }
        }
    }

	void SetAllImagesAlpha(float p_val)
	{
		for (int ii = 0; ii < m_allImages.Length; ++ii)
		{
			if (null != m_allImages[ii])
			{
				// The two backgrounds are skipped so the content fade does not overwrite the alpha
				// that FadeinShow gives them.
				if(m_allImages[ii] != m_blackBg && m_allImages[ii] != m_imageBackground)
					m_allImages[ii].color = new Color(m_allImages[ii].color.r, m_allImages[ii].color.g, m_allImages[ii].color.b, p_val);
			}
		}
	}
}
