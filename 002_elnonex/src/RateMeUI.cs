/*
 * Rate-me popup with five buttons, wired in Awake, each reporting its choice to the analytics
 * service. Never and 5 Stars call SetCanShowRateMe on the local player; Not Now and Close only
 * close the window. Suggestion opens a mail draft and leaves the popup open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX;
using ELNONEX.RB.Data;
using ELNONEX.Service;
using ELNONEX.Utils;

public class RateMeUI : MonoBehaviour
{
    [Header("Button")]
    [SerializeField] private Button m_buttonNever;
    [SerializeField] private Button m_buttonNotNow;
    [SerializeField] private Button m_buttonRateOK;
    [SerializeField] private Button m_buttonClose;
    [SerializeField] private Button m_buttonSuggestion;

    void Awake()
    {
        m_buttonNever.onClick.AddListener(OnNeverClicked);
        m_buttonNotNow.onClick.AddListener(OnNotNowClicked);
        m_buttonRateOK.onClick.AddListener(OnRateOKClicked);
        // The close button shares the Not Now handler, so both report "NotNow".
        m_buttonClose.onClick.AddListener(OnNotNowClicked);
        m_buttonSuggestion.onClick.AddListener(OnSuggestionClicked);
    }

    private void OnSuggestionClicked()
    {
        Services.Get<CountlyService>().SendRateme("Suggestion");
        string email = "support@mail.example";
        // The subject is escaped before it is put into the mailto link.
        string subject = MyEscapeURL("Suggestion");
        Application.OpenURL("mailto:" + email + "?subject=" + subject);
    }

    private string MyEscapeURL(string url)
    {
        // EscapeURL encodes spaces as "+", which mail clients show literally in a mailto subject,
        // so they are replaced with "%20"; for example "A B" becomes "A%20B".
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    private void OnNeverClicked()
    {
        Services.Get<CountlyService>().SendRateme("Never");
        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4, false, false, 0, 0.5f);
        // Saying never records the same flag as rating, unlike Not Now.
        Services.Get<PlayerManager>().GetLocalPlayer(false).SetCanShowRateMe();
        PopupManager.Instance.CloseWindow(gameObject);
    }
    private void OnNotNowClicked()
    {
        Services.Get<CountlyService>().SendRateme("NotNow");
        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4, false, false, 0, 0.5f);
        PopupManager.Instance.CloseWindow(gameObject);
    }
    private void OnRateOKClicked()
    {
        Services.Get<CountlyService>().SendRateme("5Stars");
        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4, false, false, 0, 0.5f);
        Services.Get<PlayerManager>().GetLocalPlayer(false).SetCanShowRateMe();
        // The store link comes from RateMeService, and the popup closes after the link is opened.
        Application.OpenURL(Services.Get<RateMeService>().GetUrl());
        PopupManager.Instance.CloseWindow(gameObject);
    }
}
