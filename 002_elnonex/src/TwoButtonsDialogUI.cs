/*
 * Drives a two-button dialog whose texts, icon and click callbacks are filled in through setters
 * before the user acts. A left or right click plays a sound, runs the stored callback and then
 * closes the window through PopupManager. When a button has an effect component, the callback and
 * the close are handed to that effect and deferred rather than run at once. The close button is
 * ignored while the icon shows an enabled "wifi" sprite.
 */
using ELNONEX.Event;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TwoButtonsDialogUI : MonoBehaviour 
{
    private enum EChildren
    {
        Title,
        Body,
        ButtonLeft,
        ButtonRight
    }

    [SerializeField]
    private TMPro.TextMeshProUGUI m_titleText;
    [SerializeField]
    private TMPro.TextMeshProUGUI m_bodyText;
    [SerializeField]
    private TMPro.TextMeshProUGUI m_leftBtnText;
    [SerializeField]
    private TMPro.TextMeshProUGUI m_rightBtnText;
    [SerializeField]
    private Image m_icon;
    [SerializeField]
    private ScBtnEffect m_leftBtnEffect;
    [SerializeField]
    private ScBtnEffect m_rightBtnEffect;
    private GameEventListener m_eventListener = null;
    private Dictionary<EChildren, GameObject> m_children;

    private UIEventListener.VoidDelegate m_buttonLeftOnClicked = null;
    private UIEventListener.VoidDelegate m_buttonRightOnClicked = null;

    /// <summary>
    /// True only when a sprite is set, its name contains "wifi" (case-sensitive) and the icon is
    /// enabled. For example, an enabled sprite named "icon_wifi" gives true, but the same sprite on
    /// a disabled icon gives false.
    /// </summary>
    public bool IsConnectChecking
    {
        get
        {
            if (null != m_icon.sprite)
            {
                return m_icon.sprite.name.Contains("wifi") && m_icon.enabled;
            }
            return false;
        }
    }
    public void SetTitleText(string p_title)
    {
        m_titleText.text = p_title;
    }

    public void SetBodyText(string p_body)
    {
		m_bodyText.text = p_body;
    }

    public void SetLeftBtnText(string p_leftBtnText)
    {
        m_leftBtnText.text = p_leftBtnText;
    }

    public void SetRightBtnText(string p_rightBtnText)
    {
        m_rightBtnText.text = p_rightBtnText;
    }

    /// <summary>
    /// A null callback is allowed; a click then only plays the sound and closes the dialog.
    /// </summary>
    public void SetLeftBtnCb(UIEventListener.VoidDelegate p_cb)
    {
        m_buttonLeftOnClicked = p_cb;
    }

    public void SetRightBtnCb(UIEventListener.VoidDelegate p_cb)
    {
        m_buttonRightOnClicked = p_cb;
    }

    /// <summary>
    /// A non-null sprite enables the icon, but passing null does not disable it, so the icon keeps
    /// its previous enabled state.
    /// </summary>
    public void SetIcon(Sprite sprite)
    {
        m_icon.sprite = sprite;
        if (null != m_icon.sprite)
        {
            m_icon.enabled = true;
        }
        
    }

    /// <summary>
    /// With no effect component, the sound, the callback and the close happen immediately.
    /// Otherwise a click while m_IsShowing is true does nothing, which keeps repeated taps from
    /// queuing a second callback.
    /// </summary>
    public virtual void OnButtonLeftClicked()
    {
        if (null == m_leftBtnEffect)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4);

            if (m_buttonLeftOnClicked != null) 
            {
                // The callback runs before CloseWindow, so it still sees the dialog open.
                m_buttonLeftOnClicked();
            }
            ManagerComponent<PopupManager>.Instance.CloseWindow(gameObject);
        }
        else if (false == m_leftBtnEffect.m_IsShowing)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4);

            // The callback and the close are registered before ShowEffect starts the effect.
            m_leftBtnEffect.RegisterCb(() =>
            {
                if (m_buttonLeftOnClicked != null)
                {
                    m_buttonLeftOnClicked();
                }
                ManagerComponent<PopupManager>.Instance.CloseWindow(gameObject);
            });
            m_leftBtnEffect.ShowEffect();
        }
    }

    /// <summary>
    /// Mirrors OnButtonLeftClicked using the right-hand text, effect and callback.
    /// </summary>
    public virtual void OnButtonRightClicked()
    {
        if (null == m_rightBtnEffect)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4);
            if (m_buttonRightOnClicked != null)
            {
                m_buttonRightOnClicked();
            }
            ManagerComponent<PopupManager>.Instance.CloseWindow(gameObject);
        }
        else if (false == m_rightBtnEffect.m_IsShowing)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4);
            m_rightBtnEffect.RegisterCb(() =>
            {
                if (m_buttonRightOnClicked != null)
                {
                    m_buttonRightOnClicked();
                }
                ManagerComponent<PopupManager>.Instance.CloseWindow(gameObject);
            });
            m_rightBtnEffect.ShowEffect();
        }
    }

    public void OnCloseBtnClick()
    {
        // The sound plays even when the close is then blocked by the connection check.
        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4);

        if (IsConnectChecking)
        {
            return;
        }

        ManagerComponent<PopupManager>.Instance.CloseWindow(gameObject);
    }
}
