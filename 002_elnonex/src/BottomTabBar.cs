/*
 * Runs the lobby's bottom bar: it answers button presses, swaps the PopupManager's base page and
 * shows or hides the bar's own buttons. The Garage, Match, Leaderboard and Social toggle handlers
 * share one pattern. Each ignores the press while the lobby controller is transitioning, closes
 * the settings screen if it is open, plays a click sound and hands the page change to the lobby
 * controller. The Show*Ui methods load the matching prefab as the new base page and show or hide
 * the mini chat, garage and training buttons to suit it. Start registers event handlers that feed
 * mini-chat clicks, game over, show/hide requests and gift lists into the bar. The settings
 * open/close pair share m_isSettingScreenDisplay, and SocialUITab carries a one-shot tab request
 * from OnUserProfileClick into ShowSocialUi.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using ELNONEX;
using ELNONEX.Common;
using static ELNONEX.HTTPRequests.ClaimGift;
using ELNONEX.UI;
using ELNONEX.Utils;
using ELNONEX.RB.Data;
using ELNONEX.Event;
using TMPro;
/// <summary>
/// This class is a control script for the GUI rectangle that
/// is displayed at the bottom of the screen in the lobby.
/// </summary>
public class BottomTabBar : CommonUiBase
{
    /// <summary>
    /// Tabs of the social page, stored as plain ints in SocialUITab and passed to SocialUI.OnTab,
    /// so the member order sets the numbers (Chat 0, Friends 1, Profile 2).
    /// </summary>
    public enum SocialTabType
    {
        Chat,
        Friends,
        Profile,
    }


    // Inspector-controlled publics
    [SerializeField] private HeadIconUI m_headIconUI;
    [SerializeField] private PlayerStatusBar m_upperBar;
    [SerializeField] GameObject m_userProfile;
    [SerializeField] UpperBarProfileController m_profileUi;
    [SerializeField] ELNONEX.DailyBonusController m_dailyBonusUi;
    [SerializeField] RectTransform m_currenciesRect;
    [SerializeField] GameObject m_coinToggle;
    [SerializeField] GameObject m_billToggle;
    [SerializeField] GameObject m_dailyBonus;
    [SerializeField]
    CanvasGroup m_canvasGroupButtonBack;
    [SerializeField] GameObject m_buttonBack;
    [SerializeField] GameObject m_ImageLogo;
    /// <summary>
    /// Resting local X of the back button, read the first time it is shown; 0 doubles as "not read
    /// yet", so an origin of exactly 0 is read again on every show.
    /// </summary>
    float m_buttonBackOriginX;
    [SerializeField] private Image m_garageCarIcon;

    [SerializeField] private TextMeshProUGUI m_userId;
    [SerializeField] private TextMeshProUGUI m_userName;

    public GameObject m_goMask;

    [SerializeField] LobbyController m_lobbyManager;

    [SerializeField] ELNONEX.UI.ChatMiniUI m_chatMiniUi;

    [SerializeField] NewsCenterController m_newsCenterController;
    
    [SerializeField] private GameObject m_openSettingScreenButton;

    [SerializeField] private GameObject m_closeSettingScreenButton;

    [SerializeField] GameObject m_garageButton;

    [SerializeField] GameObject m_garageNotifIcon;

    [SerializeField] TextMeshProUGUI m_garageNotifCount;

    [SerializeField] GameObject m_trainingButton;

    // Effect
    [SerializeField] GameObject getCoin2DFlashTrail;
    [SerializeField] Animation getCoin2DFlashTrailAnim;

    /// <summary>
    /// True while the last gift list had at least one entry; the garage and training toggles skip
    /// the crowd sound fade while it is set.
    /// </summary>
    bool m_isGift = false;

    private Animation m_animation;

    private ELNONEX.Event.GameEventListener m_eventListener;

    private bool _bGameOver = false;

    private Toggle m_previousToggle = null;

    private GameObject m_loadingUIGameObj;

    /// <summary>
    /// Set at the end of Start, so Started reports whether event registration has run.
    /// </summary>
    private bool m_started = false;

    public PlayerStatusBar UpperBar
    {
        get
        {
            return m_upperBar;
        }
    }

    public LobbyController m_LobbyController
    {
        get
        {
            return m_lobbyManager;
        }
    }

    public NewsCenterController m_NewsCenterController
    {
        get
        {
            return m_newsCenterController;
        }
    }

    public GameObject GarageButton
    {
        get
        {
            return m_garageButton;
        }
    }

    public GameObject TrainingButton
    {
        get
        {
            return m_trainingButton;
        }
    }

    public bool Started
    {
        get
        {
            return m_started;
        }
    }

    private void Awake()
    {
        // Called on the same car settings service that UpdateGarageCarIcon reads from on the next
        // line; the returned value is discarded.
        Services.Get<CarResSettings>().GetDatasEnumerator();
        UpdateGarageCarIcon();
        ManagerComponent<PopupManager>.Instance.EnableMotionBlur(false);
        m_animation = GetComponent<Animation>();
        // The settings open/close buttons are wired in code rather than the Inspector, so their
        // handlers are attached before any Start runs.
        m_openSettingScreenButton.GetComponent<Button>().onClick.AddListener(delegate { OnOpenSettingScreen(); });
        m_closeSettingScreenButton.GetComponent<Button>().onClick.AddListener(delegate { OnCloseSettingScreen(); });
    }

    // Use this for initialization
    void Start()
    {
        // register event
        m_eventListener = new ELNONEX.Event.GameEventListener();
        // The three lobby events are routed into this bar; HandleShowBottomTabBar expects a boxed
        // bool as its payload.
        m_eventListener.ListenForEvent((int)EGameEvents.Lobby_OnChatMiniClicked, HandleOnChatMiniClicked);
        m_eventListener.ListenForEvent((int)EGameEvents.MainGame_GameOver, OnGameOver);
        m_eventListener.ListenForEvent((int)EGameEvents.Lobby_ShowBottomTabBar, HandleShowBottomTabBar);

        // The garage badge starts hidden until OnGotGifts reports a non-zero count.
        if(m_garageNotifIcon != null)
        {
            m_garageNotifIcon.SetActive(false);
        }

        // gift
        m_eventListener = new ELNONEX.Event.GameEventListener();
        // Gift lists arrive here and drive both the garage badge and the m_isGift flag.
        m_eventListener.ListenForEvent((int)EGameEvents.Mail_GotGifts, OnGotGifts);
        
        
        m_started = true;
        // Hides the back button at start; this also schedules the delayed anchoredPosition reset
        // to (0,0).
        ShowBackButton(false);
    }

    private EventResult OnGameOver(object eventData)
    {
        // Only records the flag; the null return is the event result for the listener.
        _bGameOver = true;

        return null;
    }

    public void CloseFX()
    {
        getCoin2DFlashTrail.SetActive(false);
    }

    public void PlayCoinsFX()
    {
        getCoin2DFlashTrail.SetActive(true);
        // Stopping first makes the "flashicon" clip restart from its start even if it is already
        // playing.
        getCoin2DFlashTrailAnim.Stop();
        getCoin2DFlashTrailAnim.Play("flashicon");
    }
   
    /// <summary>
    /// Displays the lower edge toolbar on the screen.
    /// </summary>
    public override void Show()
    {
        RiDebug.LogWarning("Showing mainbar");
        gameObject.SetActive(true);

        // Refreshes currencies, head icon and car icon on every show, because values may have
        // changed while the bar was inactive.
        UpdateCurrencies();

        int LocalPlayerScore = Services.Get<PlayerManager>().GetLocalPlayer(false).m_LeaderboardScore;

        m_profileUi.Show();

        UpdatePlayerRawImage();
        UpdateGarageCarIcon();
    }

    /// <summary>
    /// Removes the lower edge toolbar from the screen.
    /// </summary>
    public override void Hide()
    {
        RiDebug.LogWarning("Hiding mainbar");
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing, for now.
    /// </summary>
    public override void Clear()
    {
        // Intentionally blank (for now)
    }

    private void UpdatePlayerRawImage()
    {
        // The head icon is rebuilt from the local player's user id each time the bar is shown.
        m_headIconUI.Initial(Services.Get<PlayerManager>().GetLocalPlayerUserID());
    }

    /// <summary>
    /// Called by the Shop toggle on the toolbar.
    /// </summary>
    /// <param name="p_toggle"></param>
    public void OnShopToggle(bool p_toggle)
    {
        RiDebug.LogError("Shop is not in the bottom tab bar now");
        // Making this the last sibling draws the bar above the other UI under the same parent,
        // since Unity UI renders later siblings on top.
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// Called by the Challenge URL button on the toolbar.
    /// Copies the challenge URL to the clipboard.
    /// </summary>
    public void OnChallengeURLClicked()
    {
        LaunchUrl.CopyChallengeUrlToClipboard();
    }

    /// <summary>
    /// Shows or Hides the Back button based on the given boolean value
    /// </summary>
    /// <param name="show">True to show, false to hide.</param>
    public void ShowBackButton(bool show)
    {
        // Any slide or fade still running from an earlier call is stopped by name, so quick
        // show/hide calls do not leave two tweens writing to the button.
        iTween.StopByName("BackButtonPositionTween");
        iTween.StopByName("BackButtonAlphaTween");

        if (show)
        {
            if (m_buttonBackOriginX == 0)
            {
                m_buttonBackOriginX = m_buttonBack.transform.localPosition.x;
            }

            float buttonBackWidth = (m_buttonBack.transform as RectTransform).sizeDelta.x;
            // The button starts one width plus 50 units to the right of its origin. For example,
            // with an origin of 100 and a width of 80 it starts at 230 and slides to 100.
            m_buttonBack.transform.localPosition = new Vector3(m_buttonBackOriginX + buttonBackWidth + 50, m_buttonBack.transform.localPosition.y, m_buttonBack.transform.localPosition.z);
            m_canvasGroupButtonBack.alpha = 0;

            Hashtable ht = new Hashtable();
            ht.Add("name", "BackButtonPositionTween");
            // Ignoring time scale lets the slide finish even when the game is paused or slowed.
            ht.Add("ignoretimescale", true);
            ht.Add("from", m_buttonBackOriginX + buttonBackWidth + 50);
            ht.Add("to", m_buttonBackOriginX);
            ht.Add("time", 0.15f);
            ht.Add("onupdatetarget", gameObject);       
            // iTween calls this method by name on this object every frame, so renaming
            // OnBackButtonPositionUpdate breaks the slide without any compile error.
            ht.Add("onupdate", "OnBackButtonPositionUpdate");
            iTween.ValueTo(gameObject, ht);

            Hashtable ht2 = new Hashtable();
            ht2.Add("name", "BackButtonAlphaTween");
            ht2.Add("ignoretimescale", true);
            // The alpha tween runs over the same 0.15 s as the slide, so the button fades in while
            // it moves.
            ht2.Add("from", 0);
            ht2.Add("to", 1);
            ht2.Add("time", 0.15f);
            ht2.Add("onupdatetarget", gameObject);
            ht2.Add("onupdate", "OnBackButtonAlphaUpdate");
            iTween.ValueTo(gameObject, ht2);
        }

        // Runs for both show and hide; hiding deactivates the button at once without any tween.
        m_buttonBack.SetActive(show);

        // The 0.15 s delay equals the tween time, so the anchored position is snapped after the
        // slide would have ended, on both the show and the hide path.
        Services.Get<TimerManager>().Schedule(0.15f, delegate (Timer timer)
        {
            // to ensure the button will still locate as (0,0) as expected;
            m_buttonBack.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        });
    }

    void OnBackButtonPositionUpdate(float value)
    {
        // Only X follows the tween value; Y and Z are copied from the current position each frame.
        m_buttonBack.transform.localPosition = new Vector3(value, m_buttonBack.transform.localPosition.y, m_buttonBack.transform.localPosition.z);
    }

    void OnBackButtonAlphaUpdate(float value)
    {
        m_canvasGroupButtonBack.alpha = value;
    }

    /// <summary>
    /// Shows or Hides the logo image based on the given boolean value
    /// </summary>
    /// <param name="show">True to show, false to hide.</param>
    public void ShowLogoImage(bool show)
    {
        m_ImageLogo.SetActive(show);
    }

    public void OnGarageToggle() 
    {
        // The same guard opens every tab toggle, so presses made during a lobby transition are
        // dropped, including the click sound.
        if (m_lobbyManager.IsTransitioning)
        {
            return;
        }

        // The settings screen is closed first so that its restore logic runs before the lobby
        // switches pages.
        if (m_isSettingScreenDisplay)
        {
            OnCloseSettingScreen();
        }

        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);

        if(!m_isGift)
        {
            // The crowd sound fade runs only when m_isGift is false, that is, when the last gift
            // list was empty or null.
            ManagerComponent<SoundManager>.Instance.PlaySfxVolumeFade(true, SoundManager.SFX_DEFINE.SFX_CROWD, 0f, 0.5f, true, 5.0f);
        }

        m_lobbyManager.OnGarageUI();
    }

    public void ShowGarageUi()
    {
        // Does nothing when the popup manager already reports being in the garage, so repeated
        // calls do not stack garage pages.
        if(!ManagerComponent<PopupManager>.Instance.InGarage)
        {
            ShowMiniChat(false);
            ShowGarageButton(false);
            ShowTrainingButton(false);

            // The current popup is closed only once the local player has finished FTUE; before
            // that it stays open over the garage.
            if(Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data.IsFinishedFTUE())
            {
                ManagerComponent<PopupManager>.Instance.CloseCurrentPopup();
            }
            
            ManagerComponent<MainUiManager>.Instance.CloseGroupMatchUI();
            ManagerComponent<PopupManager>.Instance.DisableCurrentBasePage();
            // The callback runs once GarageUi has loaded; moving the bar to last sibling there
            // keeps it drawn above the newly shown page.
            ManagerComponent<PopupManager>.Instance.LoadFromResThenShowBasePage<GarageUi>("Assets/Bundles/UIPrefabs/Popup/GarageUi.prefab", "GarageUi", delegate (GarageUi p_popup)
            {               
                p_popup.Show();
                transform.SetAsLastSibling();
            });
        }
    }

    public void OnTrainingToggle()
    {
        if (m_lobbyManager.IsTransitioning)
        {
            return;
        }

        if (m_isSettingScreenDisplay)
        {
            OnCloseSettingScreen();
        }

        // GetCurrentBasePage must return a page here; GetComponent yields null when it is not a
        // match selection page, and the null check skips the back step.
        MatchSelectionUi matchSelectUi = ManagerComponent<PopupManager>.Instance.GetCurrentBasePage().GetComponent<MatchSelectionUi>();
        if (null != matchSelectUi)
        {
            // When the match selection page is inside a sub-menu other than training, a back press
            // is sent through the event system first, so the training click starts from its main
            // menu.
            if (!matchSelectUi.IsInMainMenu() && !matchSelectUi.m_trainingSelectionUi.gameObject.activeSelf)
            {
                OnBackClicked();
            }
        }

        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
        if (!m_isGift)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfxVolumeFade(true, SoundManager.SFX_DEFINE.SFX_CROWD, 0f, 0.5f, true, 5.0f);
        }
        // The training page opens only when the current base page name contains
        // "MatchSelectionUi"; on other pages only the sounds play.
        if (ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("MatchSelectionUi"))
        {
            ManagerComponent<PopupManager>.Instance.GetCurrentBasePage().GetComponent<MatchSelectionUi>().OnTrainingClick();
        }
    }

    public void OnMatchToggle()
    {
        if (m_lobbyManager.IsTransitioning)
        {
            return;
        }

        if(m_isSettingScreenDisplay)
        {
            OnCloseSettingScreen();
        }
        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
        m_lobbyManager.OnMatchesUI();
    }

    public void ShowMatchesUi()
    {
        // The mini chat, garage and training buttons hidden by the garage and social pages come
        // back for the matches page.
        ShowMiniChat(true);
        ShowGarageButton(true);
        ShowTrainingButton(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(false);
        if (!ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("MatchSelectionUi"))
        {
            ManagerComponent<PopupManager>.Instance.CloseCurrentPopup();
            ManagerComponent<PopupManager>.Instance.DisableCurrentBasePage();
            // The loaded page's MatchSelectionUi is stored on MainUiManager so other code can
            // reach it without searching.
            ManagerComponent<MainUiManager>.Instance.m_MatchSelectionUi =  ManagerComponent<PopupManager>.Instance.LoadFromResThenShowBasePage<MatchSelectionUi>("Assets/Bundles/UIPrefabs/Popup/MatchSelectionUi.prefab", "MatchSelectionUi").GetComponent<MatchSelectionUi>();
        }
        else
        {
            // When the page is already current, calling its OnEnable directly refreshes it without
            // reloading the prefab.
            ManagerComponent<PopupManager>.Instance.GetCurrentBasePage().GetComponent<MatchSelectionUi>().OnEnable();
        }
    }

    public void OnLeaderboardToggle()
    {
        if (m_lobbyManager.IsTransitioning)
        {
            return;
        }

        if(m_isSettingScreenDisplay)
        {
            OnCloseSettingScreen();
        }
        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);

        m_lobbyManager.OnLeaderBoardUI();
    }

    public void ShowLeaderboardUi()
    {
        // The page is reloaded only when the current base page name does not contain
        // "LeaderBoardUi"; the refresh-dot event is sent with false in that case only.
        if (!ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("LeaderBoardUi"))
        {
            ManagerComponent<PopupManager>.Instance.CloseCurrentPopup();
            ManagerComponent<PopupManager>.Instance.DisableCurrentBasePage();
            ManagerComponent<PopupManager>.Instance.LoadFromResThenShowBasePage<RankingUIElements>("Assets/Bundles/UIPrefabs/Popup/RankingsUi.prefab", "RankingsUi", delegate (RankingUIElements p_popup)
            {
            });
            transform.SetAsLastSibling();
            Services.Get<EventManager>().SendEvent((int)EGameEvents.LeaderboardUI_HideRefreshDot, false);
        }
    }

    public void OnSocialToggle()
    {
        if (m_lobbyManager.IsTransitioning)
        {
            return;
        }
        if(m_isSettingScreenDisplay)
        {
            OnCloseSettingScreen();
        }

        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);

        m_lobbyManager.OnSocialUI();
    }

    public void ShowSocialUi()
    {
        // Both the local player and its profile must exist; otherwise the social page is not
        // opened and the buttons stay as they are.
        if (Services.Get<PlayerManager>().GetLocalPlayer(false) == null ||
         Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile() == null)
        {
            return;
        }

        // Hide Upper Tool Bar
        ShowMiniChat(false);
        ShowGarageButton(false);
        ShowTrainingButton(false);

        // Profile is used only when it was explicitly requested; every other value falls back to
        // Chat. This choice is made before the load starts.
        int tmpSocialUITab = (int)SocialTabType.Profile == SocialUITab ? (int)SocialTabType.Profile : (int)SocialTabType.Chat;
        if (!ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("SocialUI"))
        {
            ManagerComponent<PopupManager>.Instance.CloseCurrentPopup();
            ManagerComponent<PopupManager>.Instance.DisableCurrentBasePage();

            ManagerComponent<MainUiManager>.Instance.CloseGroupMatchUI();

            ManagerComponent<PopupManager>.Instance.LoadFromResThenShowBasePage<SocialUI>("Assets/Bundles/UIPrefabs/Popup/SocialUI.prefab", "SocialUI", delegate (SocialUI p_popup)
            {
                p_popup.profile.m_bottomTabPlayerName = m_userName;
                // The callback reads SocialUITab again when the page finishes loading. If Profile
                // was not requested and FriendsService is registered with a pending request, the
                // page opens on Friends instead of Chat.
                if ((int)SocialTabType.Profile != SocialUITab)
                {
                    if (Services.Has<FriendsService>() && Services.Get<FriendsService>().HasRequest())
                    {
                        tmpSocialUITab = (int)SocialTabType.Friends;
                    }
                }
                SocialUITab = tmpSocialUITab;
                p_popup.OnTab(SocialUITab);
                // After the tab is applied, the request resets to Chat, so each Profile request is
                // used once.
                SocialUITab = (int)SocialTabType.Chat;
                Services.Get<EventManager>().SendEvent((int)EGameEvents.LeaderboardUI_HideRefreshDot, false);
            }, true, true);

            transform.SetAsLastSibling();
        }
        else
        {
            // When SocialUI is already the base page, nothing reloads and only the pending tab
            // request is cleared.
            SocialUITab = (int)SocialTabType.Chat;
        }
    }

    /// <summary>
    /// Backing store for SocialUITab; it holds a SocialTabType cast to int and defaults to Chat.
    /// </summary>
    private int _SocialUITab = (int)SocialTabType.Chat;
    public int SocialUITab
    {
        get
        {
            return _SocialUITab;
        }

        set
        {
            _SocialUITab = value;
        }
    }

    public void OnSettingsClick()
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
        ManagerComponent<PopupManager>.Instance.LoadFromResThenShowPopup<PlayerInfoUi>("Assets/Bundles/UIPrefabs/Popup/SettingsUi.prefab", delegate (PlayerInfoUi p_popup)
        {
        });
    }

    public void OnUserProfileClick()
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
        // Sets a one-shot Profile request that ShowSocialUi or the open SocialUI page uses before
        // the reset below.
        SocialUITab = (int)SocialTabType.Profile;

        if (ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("SocialUI"))
        {
            SocialUI SocialUIHandle = ManagerComponent<PopupManager>.Instance.GetCurrentBasePage().GetComponent<SocialUI>();
            if (SocialUIHandle != null)
            {
                SocialUIHandle.OnTab(SocialUITab);
            }
        }
        else
        {
            // Opening goes through OnSocialToggle, so a lobby transition or an open settings
            // screen is handled the same way as a tab press.
            OnSocialToggle();
        } // else ... end
        // The request is cleared here whichever branch ran, so later social opens default to Chat.
        SocialUITab = (int)SocialTabType.Chat;
    }

    public void OnBackClicked()
    {
        // The back press is only broadcast; whichever listener handles Lobby_OnBackPressed does
        // the navigation.
        Services.Get<EventManager>().SendEvent((int)EGameEvents.Lobby_OnBackPressed, null);
    }

    private void OpenAboutPage()
    {
        ManagerComponent<MainUiManager>.Instance.HideBottomBar();
        ManagerComponent<PopupManager>.Instance.DisableCurrentBasePage();
        ManagerComponent<PopupManager>.Instance.LoadFromResThenShowPopup<UserProfileUI>("Assets/Bundles/UIPrefabs/Popup/Panel_UserProfile.prefab", delegate (UserProfileUI p_popup)
        {
            // The popup is filled from the local player's profile and opened directly on its about
            // page.
            p_popup.Initial(Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile());
            p_popup.m_bottomTabPlayerName = m_userName;
            p_popup.SetFirstPage(UserProfileUI.pageAbout);
        });
    }    
    private ELNONEX.RB.Data.CarResSettings.Setting m_curCarResSettings;
    private void UpdateGarageCarIcon()
    {
        ELNONEX.RB.Data.CarResSettings.Setting setting = null;
        // A selected car id of 0 means no car is selected, and the icon then falls back to the
        // setting with id 29.
        if (Services.Get<MainGameDataManager>().selectedCarData.SelectedCarId == 0)
        {
            setting = Services.Get<ELNONEX.RB.Data.CarResSettings>().GetSetting(29);
        }
        else
        {
            setting = Services.Get<ELNONEX.RB.Data.CarResSettings>().GetSetting(Services.Get<MainGameDataManager>().selectedCarData.SelectedCarId);
        }

        SetGarageCarIcon(setting);
    }

    public void SetGarageCarIcon(ELNONEX.RB.Data.CarResSettings.Setting p_setting)
    {
        // The setting is kept so RefreshGarageCarIcon can reload the sprite later without looking
        // the car up again.
        m_curCarResSettings = p_setting;

        RefreshGarageCarIcon();
    }

    public void RefreshGarageCarIcon()
    {
        // With no setting stored, the icon is left as it is.
        if (m_curCarResSettings != null)
        {
            string model2d = m_curCarResSettings.car2Dimage;
            Sprite spr = Services.Get<ResourceManager>().LoadSprite(model2d, m_curCarResSettings.car2DimagesAtlas);
            // A failed sprite load keeps the previous icon rather than clearing it.
            if (null != spr)
            {
                m_garageCarIcon.sprite = spr;
            }
        }
    }

    /// <summary>
    /// Update and Show coins and Bills. 
    /// </summary>
    public void UpdateCurrencies()
    {
        m_upperBar.UpdateCurrencies();
    }

    public void ShowUserProfileBtn(bool p_enable)
    {
        m_userProfile.SetActive(p_enable);
    }

    public void ShowCoinBtn(bool p_enable)
    {
        m_coinToggle.SetActive(p_enable);
    }

    public Vector3 GetCoinsAmountPosition()
    {
        // Returns the world position of the coin toggle's "Value" child; that child must exist or
        // the call throws.
        GameObject child = GameObjectUtils.FindChild(m_coinToggle, "Value");
        return child.transform.position;
    }

    /// <summary>
    /// Fade in currencies layer
    /// </summary>
    /// <param name="p_completeCb"></param>
    public void FadeInCurrecies(System.Action p_completeCb = null)
    {
        // The start value is written before the tweener is built, so the bar is already off its
        // resting spot on the first frame.
        m_currenciesRect.anchoredPosition = new Vector2(0, 200);
        // The tweener runs the Y value from 200 down to -25, and the lambda writes each value to
        // anchoredPosition with X pinned at 0; p_completeCb is handed to the tweener.
        ELNONEX.Utils.RiLinearTweener Tweener = new ELNONEX.Utils.RiLinearTweener(200, -25, 0.6f, 0.0f, new System.Action<float>((float p_val) =>
        {
            m_currenciesRect.anchoredPosition = new Vector2(0, p_val);
        }), 0.03f, p_completeCb);
    }

    /// <summary>
    /// Fade out currencies layer
    /// </summary>
    /// <param name="p_completeCb"></param>
    public void FadeOutCurrecies(System.Action p_completeCb = null)
    {
        // Mirror of FadeInCurrecies: Y snaps to the resting -25 and the tweener runs it up to 200.
        m_currenciesRect.anchoredPosition = new Vector2(0, -25);
        ELNONEX.Utils.RiLinearTweener Tweener = new ELNONEX.Utils.RiLinearTweener(-25, 200, 0.6f, 0.0f, new System.Action<float>((float p_val) =>
        {
            m_currenciesRect.anchoredPosition = new Vector2(0, p_val);
        }), 0.03f, p_completeCb);
    }

    /// <summary>
    /// Reset bar position in currency layer
    /// </summary>
    public void ResetCurrencyBar()
    {
        // -25 is the resting Y that the fade-in ends on and the fade-out starts from.
        m_currenciesRect.anchoredPosition = new Vector2(0, -25);
    }
    
    public void ShowBillBtn(bool p_enable)
    {
        m_billToggle.SetActive(p_enable);
    }

    public void ShowDailyBonusBtn(bool p_enable)
    {
        m_dailyBonus.SetActive(p_enable);
    }
    
    public void ShowUserID()
    {
    }

    private EventResult HandleOnChatMiniClicked(object eventData)
    {
        // A mini-chat click is routed through OnSocialToggle, so the transition guard and settings
        // close also apply to it.
        OnSocialToggle();

        return null;
    }

    private EventResult HandleShowBottomTabBar(object eventData)
    {
        // The payload must be a boxed bool; a null or other type throws when unboxed.
        if ((bool)eventData)
        {
            Show();
        }
        else
        {
            Hide();
        }

        return null;
    }

    private void ShowUserProfileUI(PopupManager.LoadPopupComplete<UserProfileUI> callback)
    {
        ManagerComponent<MainUiManager>.Instance.HideBottomBar();
        // On the garage page the garage switches itself through SimpleSwitch(false) instead of
        // being disabled, and any other base page is disabled.
        if (ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("GarageUi"))
        {
            GameObject curPage = ManagerComponent<PopupManager>.Instance.GetCurrentBasePage();
            GarageUi Garage = null;
            if (curPage != null)
            {
                Garage = curPage.GetComponent<GarageUi>();
                if (Garage != null)
                {
                    Garage.SimpleSwitch(false);
                }
            }
        }
        else
        {
            ManagerComponent<PopupManager>.Instance.DisableCurrentBasePage();
        }
        ManagerComponent<PopupManager>.Instance.LoadFromResThenShowPopup<UserProfileUI>("Assets/Bundles/UIPrefabs/Popup/Panel_UserProfile.prefab", delegate (UserProfileUI p_popup)
        {
            p_popup.Initial(Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile());
            p_popup.m_bottomTabPlayerName = m_userName;
            // The callback is optional and runs after the profile and name label are set, so it
            // sees a filled popup.
            if (callback != null)
            {
                callback.Invoke(p_popup);
            }
        });
    }

    public void RefreshMiniChat()
    {
        if (null != m_chatMiniUi)
        {
            m_chatMiniUi.ReFresh();
        }
    }

    public void ShowMiniChat(bool p_show)
    {
        if (null != m_chatMiniUi)
        {
            // The null checks let scenes without this widget call these show methods, and the
            // active check skips SetActive calls that would change nothing.
            if (m_chatMiniUi.gameObject.activeSelf != p_show)
            {
                m_chatMiniUi.gameObject.SetActive(p_show);
            }
        }
    }

    public void ShowGarageButton(bool show)
    {
        if (null != m_garageButton)
        {
            if (m_garageButton.activeSelf != show)
            {
                m_garageButton.SetActive(show);
            }
        }
    }

    public void ShowTrainingButton(bool show)
    {
        if (null != m_trainingButton)
        {
            if (m_trainingButton.activeSelf != show)
            {
                m_trainingButton.SetActive(show);
            }
        }
    }

    private EventResult OnGotGifts(object args)
    {
        // args must be a List<GiftData> or null; a null list counts as zero gifts.
        List<GiftData> giftData = (List<GiftData>)args;
        int giftCount = 0;
        if (giftData != null)
        {         
            giftCount = giftData.Count;
        }

        // The count drives the badge, its text and m_isGift. For example, three gifts show the
        // badge with "3", and zero hides it and re-enables the crowd sound fade.
        m_isGift = giftCount > 0;

        if (m_garageNotifIcon != null)
        {
            m_garageNotifIcon.SetActive(giftCount > 0);
        }

        if (m_garageNotifCount != null)
        {
            m_garageNotifCount.text = giftCount.ToString();
        }

        return null;
    }

    #region SettingsScreen

    /// <summary>
    /// 标识设置菜单是否开启
    /// </summary>
    public bool IsSettingScreenDisplay
    {
        get { return m_isSettingScreenDisplay; }
    }

    private bool m_isSettingScreenDisplay = false;

    /// <summary>
    /// 用于实现设置菜单开启的回调方法
    /// </summary>
    public Action OnSettingScreenOpened;
    
    /// <summary>
    /// 用于实现设置菜单关闭的回调方法
    /// </summary>
    public Action OnSettingScreenClosed;
    
    /// <summary>
    /// 打开设置菜单
    /// </summary>
    public void OnOpenSettingScreen()
    {
        // The opened callback runs before any state changes, so it still sees the settings screen
        // as closed.
        if (null != OnSettingScreenOpened)
        {
            OnSettingScreenOpened();
        }


        m_isSettingScreenDisplay = true;
        m_openSettingScreenButton.SetActive(false);
        m_closeSettingScreenButton.SetActive(true);
        // The back button is shown through MainUiManager's bottom bar reference rather than this
        // instance.
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(true);
        PopupManager tmpPopupManager = ManagerComponent<PopupManager>.Instance;

        if (tmpPopupManager.InGarage)
        {
            // In the garage, both side bars are closed and flagged closed, and the panels are
            // hidden; OnCloseSettingScreen re-activates the panels but does not reopen the bars.
            GarageUi uiGarage = tmpPopupManager.GetCurrentBasePage().GetComponent<GarageUi>();
            uiGarage.CloseSideBar();
            uiGarage.CloseRightSideBar();
            uiGarage.m_SideBar.m_IsOpen = false;
            uiGarage.m_RightSideBar.m_IsOpen = false;
            uiGarage.RightPanel.gameObject.SetActive(false);
            uiGarage.LeftSideBar.gameObject.SetActive(false);
            uiGarage.RightSideBar.gameObject.SetActive(false);

        }
        else
        {
            // Outside the garage, the whole base page is deactivated; on close it is reactivated
            // only when no closed callback is set.
            tmpPopupManager.GetCurrentBasePage().SetActive(false);
        }
        // An open user profile popup is closed so the settings popup does not stack on top of it.
        if (tmpPopupManager.GetCurrentPopupName().Contains("UserProfile"))
        {
            tmpPopupManager.CloseCurrentPopup();
        }

        tmpPopupManager.LoadFromResThenShowPopup<SettingScreenElements>("Assets/Bundles/UIPrefabs/Popup/SettingScreen.prefab", null);
        // Moving the bar to last sibling keeps it above the settings popup just loaded, so the
        // close button stays reachable.
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// 关闭设置菜单
    /// </summary>
    public void OnCloseSettingScreen()
    {
        m_isSettingScreenDisplay = false;
        m_openSettingScreenButton.SetActive(true);
        m_closeSettingScreenButton.SetActive(false);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(false);
        PopupManager tmpPopupManager = ManagerComponent<PopupManager>.Instance;
        if (tmpPopupManager.InGarage)
        {
            GarageUi uiGarage = tmpPopupManager.GetCurrentBasePage().GetComponent<GarageUi>();
            uiGarage.RightPanel.gameObject.SetActive(true);
            uiGarage.LeftSideBar.gameObject.SetActive(true);
            uiGarage.RightSideBar.gameObject.SetActive(true);
            // Back in the garage, the garage and training buttons stay hidden and the back button
            // returns, matching what ShowGarageUi set up.
            ShowGarageButton(false);
            ShowTrainingButton(false);
            ShowBackButton(true);
        }
        else
        {  //If the user is coming from the main menu
            // With no closed callback, the base page hidden on open is reactivated. With a
            // callback set, the page is left to the callback and the back button stays visible.
            if (null == OnSettingScreenClosed)
            {
                ManagerComponent<PopupManager>.Instance.GetCurrentBasePage().SetActive(true);
            }
            else
            {
                ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(true);
                OnSettingScreenClosed();
            }
        }
       
        // The popup is closed by its instance name, which Unity forms by adding "(Clone)" to the
        // prefab name, so renaming the SettingScreen prefab breaks this lookup.
        ManagerComponent<PopupManager>.Instance.ClosePopupByName("SettingScreen(Clone)");
    }

    #endregion

    private void ShowLoadingUI(bool show)
    {
        if (show)
        {
            // The returned window object is kept so the hide branch can close this same window.
            m_loadingUIGameObj = ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<SimpleLoadingUI>("Assets/Bundles/UIPrefabs/SimpleLoadingUI.prefab", delegate (SimpleLoadingUI p_popup)
            {
                // The loading window is made partly transparent, so the UI behind it stays
                // visible.
                p_popup.SetTransparent(0.4f);
            });
        }
        else
        {
            ManagerComponent<PopupManager>.Instance.CloseWindow(m_loadingUIGameObj);
            // The reference is cleared after closing, so a later hide call passes null to
            // CloseWindow instead of the old window.
            m_loadingUIGameObj = null;
        }
    }
}
