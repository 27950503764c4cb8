/*
 * Drives a profile popup that shows either the local player or another player: name, avatar,
 * level, career record, online status, favourite car and achievement rows. Initial fills it: it
 * stores the profile in SrcData and switches edit and friend controls by whether the profile is
 * the local player's. It then starts the avatar, career and achievement requests, whose replies
 * come back through callbacks and game events. For another player, a compare view lists the viewed
 * player's achievement values beside the local player's, using values cached during the first
 * achievement reply. Friend and name listeners live from Awake until destroy, while status and
 * favourite-car listeners follow enable and disable.
 */
using System.Collections;
using System.Collections.Generic;
using ELNONEX;
using RI.RESTConfig;
using ELNONEX.HTTPRequests;
using ELNONEX.SDK;
using UnityEngine;
using ELNONEX.Service;
using ELNONEX.RB.Data;
using ELNONEX.Event;
using UnityEngine.UI;

public class UserProfileUI : ToggleScreenBase
{
    public const int pageProfile = 1;
    public const int pageMoments = 2;
    public const int pageChats = 3;
    public const int pageStats = 4;
    public const int pageSettings = 5;
    public const int pageAbout = 6;
    public const int pageHelp = 7;
    public const int recordWin = 0;
    public const int recordLoss = 1;
    private const float m_barMoveTime = 0.15f;
    private float m_time;
    private ri.Joystick.JoyStickType m_joystickType;
    private long m_profileUserID; // The current profile being displayed, used for refreshing the online/offline status.
    private ELNONEX.Event.GameEventListener m_gameEventListener;

    [SerializeField] private GameObject m_playerDefaultImage;
    [SerializeField] private RawImage m_playerRawImage;
    [SerializeField] private GameObject m_TabGroup;
    [SerializeField] private GameObject m_EditNameIcon;
    [SerializeField] private TMPro.TextMeshProUGUI m_profileLevelText;
    [SerializeField] private TMPro.TextMeshProUGUI m_profileXpText;
    [SerializeField] private TMPro.TextMeshProUGUI m_profileFriendTitleText;
    [SerializeField] private TMPro.TextMeshProUGUI m_profileFriendText;
    [SerializeField] private UserProfileStatsUi m_statsUiTemplate = null;
    [SerializeField] private Transform m_userStatsRoot = null;
    [SerializeField] private TMPro.TextMeshProUGUI m_textRegion = null;

    [SerializeField] private GameObject m_backButtonTitleBar;
    [SerializeField] private GameObject m_panelMine;
    [Header("Compare Stats")]
    [SerializeField] private UserProfileCompareUI m_compareUiTemplate;
    [SerializeField] private TMPro.TextMeshProUGUI m_panelLeftText;
    [SerializeField] private TMPro.TextMeshProUGUI m_panelRightText;
    [SerializeField] private GameObject m_panelCareer;
    [SerializeField] private GameObject m_panelCompare;
    [SerializeField] private GameObject m_panelStats;
    [SerializeField] private GameObject m_sideButtons;
    [SerializeField] private Image m_imageProfile;
    [SerializeField] private Image m_imageCompare;
    [SerializeField] private Transform m_userCompareRoot;
    [SerializeField] private GameObject m_panelProfile;
    [SerializeField] private GameObject m_panelLeft;
    [SerializeField] private GameObject m_panelRight;
    [SerializeField] private GameObject m_line;
    [SerializeField] private RawImage m_leftPlayerRawImage;
    [SerializeField] private RawImage m_rightPlayerRawImage;
    [SerializeField] private GameObject m_leftPlayerDefaultImage;
    [SerializeField] private GameObject m_rightPlayerDefaultImage;

    [Header("Profile Buttons")]
    [SerializeField] private GameObject m_InviteFriendButton;
    [SerializeField] private GameObject m_FollowButton;
    [SerializeField] private GameObject m_challengeLinkButton;

    [Header("Career Record")]
    [SerializeField] private TMPro.TextMeshProUGUI m_totalMatchedPlayedText;
    [SerializeField] private TMPro.TextMeshProUGUI m_winPercentageText;
    [SerializeField] private TMPro.TextMeshProUGUI m_hoursPlayedText;
    [SerializeField] private TMPro.TextMeshProUGUI m_levelText;
    [SerializeField] private TMPro.TextMeshProUGUI m_statusText;
    [SerializeField] private TMPro.TextMeshProUGUI m_lastActiveText;
    [SerializeField] private TMPro.TextMeshProUGUI m_faveCarText;

    public TMPro.TMP_InputField m_playerNameInput;
    public TMPro.TextMeshProUGUI m_bottomTabPlayerName;

    /// <summary>
    /// Profile currently shown; set by Initial and read by every later callback to know whose data
    /// is on screen and to drop stale replies.
    /// </summary>
    private GetProfile.ProfileDataRoot SrcData;
    private double m_offlineCri = 300;
    /// <summary>
    /// Page to open on the first Update; -1 means it has already been used. Set it through
    /// SetFirstPage before the screen becomes active.
    /// </summary>
    private int m_firstPage = pageProfile;
    private int m_currentPage = pageProfile;
    /// <summary>
    /// Makes the first-page switch in Update run once per instance, not once per enable.
    /// </summary>
    private bool m_firstUpdate = true;
    private List<Toggle> m_pvpServerToggles = new List<Toggle>();
    /// <summary>
    /// Achievement rows for the shown player; once it holds any row, later achievement replies are
    /// ignored, so the rows are built only once per instance.
    /// </summary>
    private List<UserProfileStatsUi> m_statsUis = new List<UserProfileStatsUi>();
    private List<UserProfileCompareUI> m_compareUis = new List<UserProfileCompareUI>();
    /// <summary>
    /// Set by Initial only when the back button is requested for another player's profile; while
    /// true, the next achievement reply also caches its values for the compare view.
    /// </summary>
    private bool m_updateCompareAchievement = false;
    /// <summary>
    /// Viewed player's achievement values keyed by achievement key;
    /// UpdateComparePlayerAchievementsInfo shows only keys found here.
    /// </summary>
    private Dictionary<string, int> m_playerScAchievement = new Dictionary<string, int>();

    #region MonoBehaviour Event

    /// <summary>
    /// These three listeners stay registered until Destroy; the status and favourite-car listeners
    /// are instead added and removed on each enable and disable.
    /// </summary>
    void Awake()
    {
        m_gameEventListener = new ELNONEX.Event.GameEventListener();
        m_gameEventListener.ListenForEvent(EGameEvents.OnFriendUpdate, OnFriendUpdate);
        m_gameEventListener.ListenForEvent(EGameEvents.OnUserNameChanged, OnUserNameChanged);
        m_gameEventListener.ListenForEvent(EGameEvents.ChatChannel_ShowMessageGo, OnShowMineGo);
    }

    private void OnDestroy()
    {
        Destroy();
    }

    /// <summary>
    /// Releases the listener and drops the online-status subscription for whichever user
    /// UpdatePlayerInfo last subscribed.
    /// </summary>
    private void Destroy()
    {
        if (m_gameEventListener != null)
        {
            m_gameEventListener.Destroy();
            m_gameEventListener = null;
        }
        ELNONEX.Utils.Services.Get<OnlineStatusChecker>().UnsubscribeFromUser(m_profileUserID);
    }

    void OnEnable()
    {
        // The listener can be null here only after Destroy has run, so the null check keeps a late
        // enable from throwing.
        if (m_gameEventListener != null)
        {
            m_gameEventListener.ListenForEvent(EGameEvents.UserStatusChanged, OnUserStatusChanged);
            m_gameEventListener.ListenForEvent(EGameEvents.OnGotFaveCar, OnGotFaveCar);
        }

        // Subscribed here and removed in OnDisable so the icon refresh fires only while the popup
        // is visible.
        ELNONEX.ServiceLocator<FaceBookManager>.Instance.UpdateIconCallback += UpdateLocalPlayerRawImage;
        InitPage();
        UpdateLocalPlayerRawImage();
        // Each enable resets the popup to the local player's profile; ShowUserProfile supplies
        // another player's profile through its own call to Initial.
        Initial(ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().GetProfile());
        if (null != m_backButtonTitleBar)
        {
            m_backButtonTitleBar.SetActive(false);
        }
    }

    void OnDisable()
    {
        if (m_gameEventListener != null)
        {
            m_gameEventListener.StopListeningForEvent(EGameEvents.UserStatusChanged);
            m_gameEventListener.StopListeningForEvent(EGameEvents.OnGotFaveCar);
        }

        ELNONEX.ServiceLocator<FaceBookManager>.Instance.UpdateIconCallback -= UpdateLocalPlayerRawImage;
    }

    void Start()
    {
        Button btn = m_InviteFriendButton.GetComponent<Button>();
        if (btn != null)
            btn.onClick.AddListener(OnButtonFriendRequestClicked);

        btn = m_challengeLinkButton.GetComponent<Button>();
        if (btn != null)
            btn.onClick.AddListener(OnChallengeLinkButtonClicked);
    }

    /// <summary>
    /// Runs the deferred first-page switch, then closes the popup on a single click or touch that
    /// lands outside any UI element.
    /// </summary>
    void Update()
    {
        if (m_firstUpdate)
        {
            m_firstUpdate = false;
            // With the defaults, m_firstPage and m_currentPage are both pageProfile, so OnPage
            // returns at once and nothing changes.
            if (m_firstPage != -1)
            {
                OnPage(m_firstPage);
                m_firstPage = -1; // reset it after switch screen.
            }
        }

        // Multi-touch gestures are ignored so pinches or drags with two fingers do not close the
        // popup.
        if (UnityEngine.Input.touchCount > 1) return;
        if (GameUtil.IsPointerOverUIObject()) return;
        if (UnityEngine.Input.GetMouseButtonDown(0))
        {
            OnClose();
        }
    }

    #endregion


    /// <summary>
    /// Fires when the Facebook icon callback runs and on enable; with no avatar string nothing is
    /// loaded and the current image stays.
    /// </summary>
    private void UpdateLocalPlayerRawImage()
    {
        string avatar = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().Avatar;
        if (!string.IsNullOrEmpty(avatar))
        {
            ELNONEX.Utils.Services.Get<ProfileImageService>().LoadFacebookProfileImageWithAvatar(avatar, OnProfileReady);           
        }
    }

    //get the player info and set the imange
    private void UpdatePlayerRawImage(long userId)
    {
        string avatar = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().Avatar;
        if (avatar != "" && 
            userId == ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().UserId)
        {
            ELNONEX.Utils.Services.Get<ProfileImageService>().LoadFacebookProfileImageWithAvatar(avatar, OnProfileReady);
         
        }
        else
        {
            ELNONEX.Utils.Services.Get<ProfileImageService>().LoadFacebookProfileImageWithUserId(userId, OnProfileReady);
        }
    }

    /// <summary>
    /// Shows the loaded texture or falls back to the default image when the texture is null, and
    /// mirrors the same texture into the left compare slot.
    /// </summary>
    private void OnProfileReady(Texture2D texture)
    {
        if (texture != null)
        {
            if (m_playerRawImage != null)
            {
                m_playerRawImage.texture = texture;
                m_playerRawImage.gameObject.SetActive(true);
            }

            if (m_playerDefaultImage != null)
            {
                m_playerDefaultImage.SetActive(false);
            }
        }
        else
        {
            if (m_playerRawImage != null)
            {
                m_playerRawImage.gameObject.SetActive(false);
            }

            if (m_playerDefaultImage != null)
            {
                m_playerDefaultImage.SetActive(true);
            }
        }

        OnLeftProfileReady(texture);        
    }

    /// <summary> Before Screen set active, set first page. </summary>
    public void SetFirstPage(int page)
    {      
        m_firstPage = page;
    }

    /// <summary> Show user profile with given profile data. </summary>
    static public void ShowUserProfile(GetProfile.ProfileDataRoot profileData, bool showChallengeLink = true, bool showBackbutton = false)
    {
        // The victory result screen is closed and the base page disabled before loading; OnClose
        // re-enables one of them when the popup closes.
        MainUiManager.Instance.CloseVictoryResultUI();
        PopupManager p = ManagerComponent<PopupManager>.Instance;
        p.DisableCurrentBasePage();
        p.LoadFromResThenShowPopup<UserProfileUI>(
            "Assets/Bundles/UIPrefabs/Popup/Panel_UserProfile.prefab",
            delegate(UserProfileUI p_popup)
            {
                // Initial and the rect insets run in the load callback, after the prefab instance
                // exists.
                p_popup.Initial(profileData, showChallengeLink, showBackbutton);
                RectTransform rt = p_popup.transform as RectTransform;
                // Insets the stretched rect by 78.3 on the left and right and by 186 at the top
                // and bottom.
                rt.offsetMin = new Vector2(78.3f, 186);
                rt.offsetMax = new Vector2(-78.3f, -186);
            },
            "ui_prefabs", false);
        // Moving the bottom tab bar to the last sibling draws it above the newly loaded popup.
        MainUiManager.Instance.m_BottomTabBar.gameObject.transform.SetAsLastSibling();
    }


    /// <summary> Init profile with profile data. </summary>
    public void Initial(GetProfile.ProfileDataRoot profileData, bool showChallengeLink = true, bool showVictoryBackbutton = false)
    {
        SrcData = profileData;
        bool isMyProfile = profileData.userId == ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().UserId;
        // The back button and the cache of achievements for comparing are enabled only for another
        // player's profile, and only when the caller asks for the back button.
        if (null != m_backButtonTitleBar && showVictoryBackbutton && !isMyProfile)
        {
            m_backButtonTitleBar.SetActive(showVictoryBackbutton);
            m_updateCompareAchievement = true;
        }

        m_TabGroup.SetActive(isMyProfile);
        m_playerNameInput.interactable = isMyProfile;
        m_EditNameIcon.SetActive(isMyProfile);
        m_InviteFriendButton.SetActive(!isMyProfile);
        m_profileLevelText.gameObject.SetActive(isMyProfile);
        m_profileXpText.gameObject.SetActive(isMyProfile);
     
        if (!isMyProfile)
        {
            // Another player's profile opens on the profile side of the compare toggle.
            InitCompareGroup();
        }

        if (m_profileFriendText != null)
            m_profileFriendText.gameObject.SetActive(isMyProfile);
        if (m_profileFriendTitleText != null)
            m_profileFriendTitleText.gameObject.SetActive(isMyProfile);
        if (m_textRegion != null)
            m_textRegion.text = profileData.data.matchmaking_region;

        if (!isMyProfile)
        {
            // The invite button is hidden if the user is already a friend and shown but disabled
            // if a request is pending.
            m_InviteFriendButton.SetActive(!ELNONEX.Utils.Services.Get<FriendsService>().IsFriend(SrcData.userId));
            Button inviteBtn = m_InviteFriendButton.GetComponent<Button>();
            if (inviteBtn != null)
                inviteBtn.interactable = !ELNONEX.Utils.Services.Get<FriendsService>().HasSentRequest(SrcData.userId);
        }

        // The challenge link button is always hidden here, whatever showChallengeLink says.
        if (m_challengeLinkButton != null)
            m_challengeLinkButton.SetActive(false);

        m_playerNameInput.text = profileData.appDisplayName;
        UpdatePlayerRawImage(profileData.userId);
        // UpdatePlayerInfo also moves the online-status subscription to this profile's user.
        UpdatePlayerInfo();

        long requestedUserId = profileData.userId;
        GetScAchievement.Send(requestedUserId, p_data =>
        {
            // Only the reply for the profile currently displayed is used.
            if (SrcData != null && SrcData.userId == requestedUserId)
                UpdatePlayerAchievementsInfo(p_data);
        });
    }

    /// <summary>
    /// Builds one stats row per achievement entry under m_userStatsRoot, labelled with the
    /// localized name and its integer value.
    /// </summary>
    private void UpdatePlayerAchievementsInfo(GetScAchievement.ScAchievementData p_data)
    {
        if (p_data == null) return;
        // Rows are never rebuilt: once any exist, later replies for a different profile leave the
        // old rows in place.
        if (m_statsUis.Count > 0) return;

        // The cache is cleared only when a compare refresh is pending, so values from an earlier
        // profile are replaced rather than merged.
        if (m_playerScAchievement != null && m_updateCompareAchievement)
        {
            m_playerScAchievement.Clear();
        }

        if (m_statsUiTemplate != null)
        {
            foreach (DictionaryEntry pair in p_data.achievements)
            {
                // Each row is created unparented and then attached, so its local position, scale
                // and rotation are reset explicitly after SetParent.
                GameObject newObj = GameObject.Instantiate(m_statsUiTemplate.gameObject, Vector3.one, Quaternion.identity) as GameObject;
                if (null != newObj)
                {
                    UserProfileStatsUi newStatsUi = newObj.GetComponent<UserProfileStatsUi>();
                    newStatsUi.Setup(ELNONEX.LocalizationManager.Localize(p_data.GetL10nId(pair.Key.ToString())), (int)pair.Value);
                    m_statsUis.Add(newStatsUi);

                    newStatsUi.transform.SetParent(m_userStatsRoot);
                    newStatsUi.transform.localPosition = new Vector3(0, 0, 0);
                    newStatsUi.transform.localScale = Vector3.one;
                    newStatsUi.transform.localRotation = Quaternion.identity;
                    newObj.SetActive(true);

                    if (m_playerScAchievement != null && m_updateCompareAchievement)
                    {
                        // Dictionary.Add would throw on a duplicate key; the cache was cleared
                        // above, so each key from this reply is added once.
                        m_playerScAchievement.Add(pair.Key.ToString(), (int)pair.Value);
                    }
                }
            }
            // Cleared after one pass so only the first reply after Initial fills the compare
            // cache.
            m_updateCompareAchievement = false;
        }
        ResizeGrid();
    }

    /// <summary>
    /// Fits the stats container height to its rows at 50 units each; for example 6 rows give a
    /// height of 300, while the width is kept.
    /// </summary>
    private void ResizeGrid()
    {
        if (m_userStatsRoot == null) return;

        RectTransform rt = m_userStatsRoot.GetComponent<RectTransform>();
        if (null != rt && null != m_statsUis)
        {
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, m_statsUis.Count * 50);
        }
    }

    // ---------------------------------------------------
    // Friend related:
    // ---------------------------------------------------
    private void OnButtonFriendRequestClicked()
    {
        Button btn = m_InviteFriendButton.GetComponent<Button>();
        if (btn != null)
            btn.interactable = false;

        m_gameEventListener.ListenForEvent(EGameEvents.Network_SentFriendRequest, OnFriendRequestCallBack);
        SendFriendRequest.Send(SrcData.userId);
        ELNONEX.Utils.Services.Get<ELNONEX.AnalyticsManager>().OnFriendChatRequest(SrcData.userId.ToString(), true);
    }

    /// <summary>
    /// The listener is removed on the first result whatever it holds; only a true result shows the
    /// confirmation dialog naming the player.
    /// </summary>
    private EventResult OnFriendRequestCallBack(object evtData)
    {
        m_gameEventListener.StopListeningForEvent(EGameEvents.Network_SentFriendRequest);

        if(evtData != null && (bool)evtData)
        {
            PopupManager.LoadPopupComplete<OneBtnDialoguePopup> dele = delegate (OneBtnDialoguePopup p_popup)
            {
                if (p_popup != null)
                {
                    p_popup.SetupTitle(ELNONEX.LocalizationManager.Localize(184));
                    p_popup.SetupDesc(string.Format(ELNONEX.LocalizationManager.Localize(185), SrcData.appDisplayName));
                    p_popup.SetupBtnText(ELNONEX.LocalizationManager.Localize(16));
                    p_popup.SetupCallBack(() =>
                    {
                        ManagerComponent<PopupManager>.Instance.CloseWindow(p_popup.gameObject);
                    });
                }
            };
            ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<OneBtnDialoguePopup>(
                "Assets/Bundles/UIPrefabs/Popup/OneBtnDialoguePopup.prefab",
                dele, false);
        }

        return null;
    }

    /// <summary>
    /// The link is copied only when the dialog's button is pressed, and the dialog is closed after
    /// the copy.
    /// </summary>
    private void OnChallengeLinkButtonClicked()
    {
        ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<OneBtnDialoguePopup>(
                "Assets/Bundles/UIPrefabs/Popup/OneBtnDialoguePopup.prefab",
        delegate (OneBtnDialoguePopup p_popup) 
        {
            if (p_popup != null)
            {
                p_popup.SetupTitle("COPY SUCCESSFUL!");
                p_popup.SetupDesc("SUCCESSFULLY COPIED LINK TO CLIPBOARD!");
                p_popup.SetupBtnText(ELNONEX.LocalizationManager.Localize(16));
                p_popup.SetupCallBack(() =>
                {
                    ELNONEX.Common.LaunchUrl.CopyChallengeUrlToClipboard();
                    ManagerComponent<PopupManager>.Instance.CloseWindow(p_popup.gameObject);
                });
            }
        });
    }

    //------------------- UI BUTTON CALLBACKS -------------------
    public void OnPage(int _page)
    {
        if (_page == m_currentPage) return;
        ManagerComponent<SoundManager>.Instance.PlaySfx((int)SoundConstant.OpenBackpackMenu);
        m_currentPage = _page;
        HandlePlayerNameNotSet();
    }

    /// <summary>
    /// Opening the chats page before the local player has ever changed name sends the page back to
    /// profile and opens the name editor instead.
    /// </summary>
    private void HandlePlayerNameNotSet()
    {
        if (m_currentPage == pageChats && !ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().HadNameChanged())
        {
            m_currentPage = pageProfile;
            PopupManager.LoadPopupComplete<EditPlayerNameUI> dele = delegate (EditPlayerNameUI p_popup)
            {
            };
            ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<EditPlayerNameUI>(
                "Assets/Bundles/UIPrefabs/EditPlayerNameUI.prefab",
                dele, false);
        }
    }

    /// <summary>
    /// Does nothing while the current base page name contains SocialUI. Otherwise it closes the
    /// popup and restores the rankings page or the victory result screen, whichever it came from.
    /// </summary>
    public void OnClose()
    {
        if (ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("SocialUI")) return;
        ManagerComponent<SoundManager>.Instance.PlaySfx((int)SoundConstant.OpenBackpackMenu);
        // The Unity null check guards against the object already being destroyed when a late click
        // or event calls this.
        if (this != null && gameObject != null)
        {
            ManagerComponent<PopupManager>.Instance.ClosePopup(gameObject);
        }
        // The base page is read again after ClosePopup, so the branch looks at the page that is
        // current once the popup is gone.
        if (ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("RankingsUi(Clone)"))
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.OnPvpTabClick, true);
            ManagerComponent<PopupManager>.Instance.EnableCurrentBasePage();
        }
        else
        {
            MainUiManager.Instance.EnableVictoryResultUI();
        }        
    }

    /// <summary>
    /// A name with invalid characters is reverted to the local player's stored name and not sent;
    /// any other text goes to the server as is.
    /// </summary>
    public void OnPlayerNameInputFocusLost()
    {
        string s = m_playerNameInput.text;
        if (ChangeUserName.HasInvalidCharacters(s, true))
        {
            m_playerNameInput.text = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().Name;
            return;
        }
        ChangeUserName.Send(s);
    }

    /// <summary>
    /// Always shows the stored local name, so a rejected change simply restores the old text; a
    /// true payload also closes the popup.
    /// </summary>
    private EventResult OnUserNameChanged(object data)
    {
        m_playerNameInput.text = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().Name;

        if (m_bottomTabPlayerName != null)
            m_bottomTabPlayerName.text = string.Format("<color=#C4CAF4ff>{0}</color>", m_playerNameInput.text);

        if (data != null && (bool)data)
        {
            OnClose();
        }

        return null;
    }

    /// <summary>
    /// Resets page and timer state on each enable, before Initial fills the data.
    /// </summary>
    public void InitPage()
    {
        m_currentPage = pageProfile;
        m_time = 0;
    }


    /// <summary>
    /// Another player's career comes from SrcData; the local player's, or a profile with user id 0,
    /// comes from the local player. Either way, the chosen user becomes the one watched for status
    /// and favourite-car updates.
    /// </summary>
    private void UpdatePlayerInfo()
    {
        ELNONEX.RB.Data.PlayerXP playerXP = null;
        if (SrcData != null && SrcData.userId != 0 && SrcData.userId != ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().UserId)
        {
            playerXP = new ELNONEX.RB.Data.PlayerXP(SrcData.data, ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().m_XpSettings);
            m_profileUserID = SrcData.userId;
        }
        else
        {
            LocalPlayerCtrl localPlayer = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer();
            playerXP = localPlayer.GetPlayerXP();
            m_profileUserID = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().UserId;

            UpdateXpLevelData(localPlayer.GetXpLevelData());
        }

        // Subscribes to the newly shown user; only Destroy unsubscribes, and only the last user
        // set here.
        ELNONEX.Utils.Services.Get<ELNONEX.Service.OnlineStatusChecker>().SubscribeToUser(m_profileUserID);

        if (SrcData != null)
        {
            m_profileLevelText.text = ELNONEX.LocalizationManager.Localize(220) + " " + SrcData.data.level;
            m_levelText.text = SrcData.data.level.ToString();
        }
        m_totalMatchedPlayedText.text = (playerXP.TimesLosses + playerXP.TimesWins).ToString();
        // No matches would divide by zero, so the percentage is written as 0.00 directly.
        if (playerXP.TimesWins == 0 && playerXP.TimesLosses == 0)
        {
            m_winPercentageText.text = "0.00";
        }
        else
        {
            // Percentage of wins with two decimals; for example 3 wins and 1 loss give 300 / 4 =
            // 75.00.
            m_winPercentageText.text = string.Format("{0:0.00}", (playerXP.TimesWins * 100.0f) / (playerXP.TimesLosses + playerXP.TimesWins));
        }
        // Seconds to hours with two decimals; for example 5400 seconds give 1.50.
        m_hoursPlayedText.text = string.Format("{0:0.00}",(playerXP.TimePlayedInSec / 3600.0f));
        SetOnlineText(ELNONEX.Utils.Services.Get<ELNONEX.Service.OnlineStatusChecker>().GetUserStatus(m_profileUserID));
        SetLastActiveTimeText(ELNONEX.Utils.Services.Get<ELNONEX.Service.OnlineStatusChecker>().GetAccessTime(m_profileUserID));

        // The reply arrives as the OnGotFaveCar event, which is handled only while the popup is
        // enabled.
        GetFavoriteCar.Send(m_profileUserID);
    }

    /// <summary>
    /// Shows the XP still needed for the next level as the table entry at level - 1 minus the
    /// current score; for example level 3 with score 1200 and data[2].xp of 1500 shows 300.
    /// </summary>
    private void UpdateXpLevelData(List<XpLevelDataBase> data)
    {
        if (SrcData == null || data == null) return;
        int xp = SrcData.data.score;
        int lvl = SrcData.data.level;

        m_profileXpText.text = string.Format(ELNONEX.LocalizationManager.Localize(227), (data[lvl - 1].xp - xp));
    }

    private EventResult OnGotFaveCar(object evtData)
    {
        // The event payload is cast straight to int; ids below 1 fall back to the local player's
        // selected car, whichever profile is shown.
        int faveCarId = (int)evtData;
        if (faveCarId < 1)
        {
            RiDebug.LogWarning("Favorite car is missing, defaulting to selected car");
            faveCarId = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().GetSelectedCarId();
        }

        SingleCarDataRoot dataRoot = ELNONEX.Utils.Services.Get<MainGameDataManager>().m_GarageData.GetCarInfoById(faveCarId);

        // If the car is not found or has no translated data, the previous text stays.
        if (dataRoot != null && dataRoot.translated != null)
        {
            m_faveCarText.text = dataRoot.translated.display_name + " " + dataRoot.translated.sub_name;
        }

        return null;
    }

    private void SetOnlineText(OnlineStatusChecker.UserStatus status)
    {
        if (m_statusText == null) return;
        // Online and InMatch share the same text; any other status leaves the text unchanged.
        switch (status)
        {
            case OnlineStatusChecker.UserStatus.Online:
            case OnlineStatusChecker.UserStatus.InMatch:
                m_statusText.text = ELNONEX.LocalizationManager.Localize(370); // Online
                break;
            case OnlineStatusChecker.UserStatus.Offline:
                m_statusText.text = ELNONEX.LocalizationManager.Localize(371); // Offline
                break;
        }
    }

    private void SetLastActiveTimeText(long serverTime)
    {
        if (m_lastActiveText == null) return;

        m_lastActiveText.text = CalculateTimeAgo(serverTime);
    }

    /// <summary>
    /// Turns a past millisecond server timestamp into a short age with only its largest unit,
    /// adding + when the next smaller unit is non-zero. For example, a gap of 9,000,000 ms is 9000
    /// s, that is 2 h 30 min, so it returns 2H+.
    /// </summary>
    private string CalculateTimeAgo(long p_pastTime)
    {
        string returnTime = string.Empty;
        // A missing or zero time gives an empty string instead of an age.
        if (p_pastTime <= 0) return returnTime;
        // The millisecond gap is divided by 1000 as a long, so fractions of a second are dropped
        // before the TimeSpan is built.
        System.TimeSpan timeSpan = System.TimeSpan.FromSeconds((ELNONEX.Utils.Services.Get<ELNONEX.Networking.Realtime.RTAService>().GetServerEpocTime() - p_pastTime) / 1000);
        if (timeSpan.Days > 0)
        {
            returnTime += timeSpan.Days + "D";
            if (timeSpan.Hours > 0) returnTime += "+";
        }
        else if (timeSpan.Hours > 0)
        {
            returnTime += timeSpan.Hours + "H";
            if (timeSpan.Minutes > 0) returnTime += "+";
        }
        else if (timeSpan.Minutes > 0)
        {
            returnTime += timeSpan.Minutes + "M";
            if (timeSpan.Seconds > 0) returnTime += "+";
        }
        else if (timeSpan.Seconds > 0)
        {
            returnTime += timeSpan.Seconds + "S";
        }
        else if (timeSpan.Seconds <= 0)
        {
            returnTime = "0S";
        }

        return returnTime;
    }

    private EventResult OnUserStatusChanged(object args)
    {
        // Status events arrive for every subscribed user, so only those for the profile on screen
        // update the labels.
        GameEventTypes.UserStatusChanged data = (GameEventTypes.UserStatusChanged)args;
        if (data.userId == m_profileUserID)
        {
            SetOnlineText(data.status);
            SetLastActiveTimeText(data.accessTime);
        }
        return null;
    }

    private EventResult OnFriendUpdate(object p_arg)
    {
        // Counts the local player's friends, not the profile's; the label is shown only on the
        // local player's own profile.
        if (m_profileFriendText != null)
        {
            m_profileFriendText.text = ELNONEX.Utils.Services.Get<FriendsService>().GetFriendsList().Count.ToString();
        }
        return null;
    }

    public void OnTabClick()
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx((int)SoundConstant.OpenBackpackMenu);
    }

    /// <summary>
    /// Does nothing if the side buttons are not assigned; otherwise shows them with the profile
    /// side selected.
    /// </summary>
    private void InitCompareGroup()
    {
        if (null == m_sideButtons)
        {
            return;
        }
        m_sideButtons.SetActive(true);
        SetCompareButtonStatus(true);
    }

    public void OnSideProfileButtonClick()
    {
        SetCompareButtonStatus(true);
        OnTabClick();
    }

    /// <summary>
    /// Compare rows are requested only while none exist, after a one-second timer; they are rebuilt
    /// only by UpdateComparePlayerAchievementsInfo.
    /// </summary>
    public void OnSideCompareButtonClick()
    {
        if (m_compareUis != null && m_compareUis.Count == 0)
        {
            ELNONEX.Utils.Services.Get<ELNONEX.TimerManager>().Schedule(1.0f, OnDelayUpdateCompareData);
        }

        SetCompareButtonStatus(false);
        OnTabClick();
    }

    /// <summary>
    /// Fetches the local player's achievements for the right column and loads the local player's
    /// avatar into the right image by user id.
    /// </summary>
    private void OnDelayUpdateCompareData(ELNONEX.Timer timer)
    {
        GetScAchievement.Send(ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().UserId, UpdateComparePlayerAchievementsInfo);
        UpdateRightPlayerRawImage(ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().UserId);
    }

    /// <summary>
    /// Does nothing unless every panel and label is assigned. Otherwise it shows the profile and
    /// career panels or the compare panel, and the side icon opposite to the current view is shown.
    /// </summary>
    private void SetCompareButtonStatus(bool showProfile)
    {
        if (null == m_imageCompare || 
            null == m_imageProfile ||
            null == m_panelCareer ||
            null == m_playerNameInput || 
            null == m_panelStats ||
            null == m_panelCompare ||
            null == m_panelLeftText ||
            null == m_panelRightText ||
            null == m_panelProfile ||
            null == m_line ||
            null == m_panelLeft ||
            null == m_panelRight)
        {
            return;
        }

        m_imageProfile.gameObject.SetActive(!showProfile);
        m_imageCompare.gameObject.SetActive(showProfile);
        m_panelCareer.gameObject.SetActive(showProfile);
        m_panelStats.gameObject.SetActive(showProfile);
        m_panelCompare.gameObject.SetActive(!showProfile);
        m_panelProfile.gameObject.SetActive(showProfile);
        m_line.SetActive(showProfile);
        m_panelLeft.SetActive(showProfile);
        m_panelRight.SetActive(showProfile);

        // In compare view the left label takes the shown player's name from the input field and
        // the right label the local player's name.
        if (!showProfile)
        {
            m_panelLeftText.SetText(m_playerNameInput.text);
            m_panelRightText.SetText(ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().Name);
        }
    }


    /// <summary>
    /// Rebuilds the compare rows from the local player's reply. Each key also cached in
    /// m_playerScAchievement gets a row with the shown player's value on the left and the local
    /// value on the right.
    /// </summary>
    private void UpdateComparePlayerAchievementsInfo(GetScAchievement.ScAchievementData p_data)
    {
        if (p_data == null) return;
        if (m_playerScAchievement == null) return;

        if (m_compareUis != null)
        {
            // Old rows are destroyed and the list cleared first, so repeated replies never stack
            // rows.
            for (int i = 0; i < m_compareUis.Count; i++)
            {
                GameObject.Destroy(m_compareUis[i].gameObject);
                m_compareUis[i] = null;
            }
            m_compareUis.Clear();
        }

        if (null != m_compareUiTemplate && null != m_userCompareRoot)
        {
            int currentValue = 0;
            string L10n = string.Empty;
            foreach (DictionaryEntry pair in p_data.achievements)
            {
                currentValue = 0;
                GameObject newObj = GameObject.Instantiate(m_compareUiTemplate.gameObject, Vector3.one, Quaternion.identity) as GameObject;
                if (null != newObj)
                {
                    UserProfileCompareUI newCompareUi = newObj.GetComponent<UserProfileCompareUI>();
                    // Keys missing from the cache get no row; the instantiated object is still
                    // created but left unparented.
                    if (m_playerScAchievement.ContainsKey(pair.Key.ToString()))
                    {
                        currentValue = m_playerScAchievement[pair.Key.ToString()];
                        newCompareUi.Setup(ELNONEX.LocalizationManager.Localize(p_data.GetL10nId(pair.Key.ToString())), currentValue, (int)pair.Value);
                        m_compareUis.Add(newCompareUi);

                        newCompareUi.transform.SetParent(m_userCompareRoot);
                        newCompareUi.transform.localPosition = new Vector3(0, 0, 0);
                        newCompareUi.transform.localScale = Vector3.one;
                        newCompareUi.transform.localRotation = Quaternion.identity;
                        newObj.SetActive(true);
                    }
                }
            }
        }
        ResizeCompareGrid();
    }

    /// <summary>
    /// Fits the compare container height to 27 units per row; for example 6 rows give 162.
    /// </summary>
    private void ResizeCompareGrid()
    {
        if (null == m_userCompareRoot)
        {
            return;
        }

        RectTransform rt = m_userCompareRoot.GetComponent<RectTransform>();
        if (null != rt && null != m_compareUis)
        {
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, m_compareUis.Count * 27);
        }
    }

    /// <summary>
    /// Loads any user's avatar into the left compare slot by user id.
    /// </summary>
    private void UpdateLeftPlayerRawImage(long userId)
    {
        ELNONEX.Utils.Services.Get<ProfileImageService>().LoadFacebookProfileImageWithUserId(userId, OnLeftProfileReady);
    }

    private void OnLeftProfileReady(Texture2D texture)
    {
        SetProfileImage(texture, m_leftPlayerRawImage, m_leftPlayerDefaultImage);
    }

    private void UpdateRightPlayerRawImage(long userId)
    {
        ELNONEX.Utils.Services.Get<ProfileImageService>().LoadFacebookProfileImageWithUserId(userId, OnRightProfileReady);
    }

    private void OnRightProfileReady(Texture2D texture)
    {
        SetProfileImage(texture, m_rightPlayerRawImage, m_rightPlayerDefaultImage);
    }

    /// <summary>
    /// Shared show-or-fallback logic for the compare avatars: a texture shows the raw image and
    /// hides the default, while null does the reverse; any unassigned target is skipped.
    /// </summary>
    private void SetProfileImage(Texture2D texture, RawImage image, GameObject defultImage)
    {
        if (texture != null)
        {
            if (image != null)
            {
                image.texture = texture;
                image.gameObject.SetActive(true);
            }

            if (defultImage != null)
            {
                defultImage.SetActive(false);
            }
        }
        else
        {
            if (image != null)
            {
                image.gameObject.SetActive(false);
            }

            if (defultImage != null)
            {
                defultImage.SetActive(true);
            }
        }
    }

    public void OnBackButtonClick()
    {
        OnClose();
    }

    /// <summary>
    /// Only a bool payload is acted on; it shows or hides the mine panel directly.
    /// </summary>
    private EventResult OnShowMineGo(object eventData)
    {
        if (null != m_panelMine && eventData is bool)
        {
            m_panelMine.SetActive((bool)eventData);
        }

        return null;
    }

}
