/*
 * Shows a player profile popup with name, head icon, level and XP, career record, online status,
 * last-active time, favourite car and a grid of achievement stats. The popup shows either the
 * local player or another player; for another player it adds a friend request button and a compare
 * tab that sets both players' achievements side by side. Show rebuilds the view from the local
 * profile through Initial, and callers may call Initial again with another player's data.
 * Achievement and favourite-car data arrive asynchronously, through HTTP callbacks and through
 * game events registered on a GameEventListener in Awake. The listener is torn down in Destroy,
 * along with the online-status subscription set up in UpdatePlayerInfo.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ELNONEX.Common;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.Service;
using ELNONEX.RB.Data;

namespace ELNONEX.UI
{
  /// <summary>
  /// Implements IPopupClosed, so closing through the popup manager runs the same OnClose path as
  /// the close and back buttons.
  /// </summary>
  public class UserProfileUI : MonoBehaviourUi, IPopupClosed
  {
    /// <summary>
    /// Page ids compared against m_currentPage and m_firstPage; within this class only pageProfile
    /// and pageChats change behaviour.
    /// </summary>
    public const int pageProfile = 1;
    public const int pageMoments = 2;
    public const int pageChats = 3;
    public const int pageStats = 4;
    public const int pageSettings = 5;
    public const int pageAbout = 6;
    public const int pageHelp = 7;

    public const int recordWin = 0;
    public const int recordLoss = 1;

    [SerializeField] private ScrollRect m_scrollRect;
    [SerializeField] private GameObject m_playerDefaultImage;
    [SerializeField] private HeadIconUI m_headIconUI;

    [SerializeField] private GameObject m_EditNameIcon;
    [SerializeField] private TMPro.TextMeshProUGUI m_profileLevelText;
    [SerializeField] private TMPro.TextMeshProUGUI m_profileXpText;
    [SerializeField] private TMPro.TextMeshProUGUI m_profileFriendTitleText;
    [SerializeField] private TMPro.TextMeshProUGUI m_profileFriendText;
    [SerializeField] private TMPro.TextMeshProUGUI m_codeText;

    [SerializeField] private UserProfileStatsUi m_statsUiTemplate;
    [SerializeField] private Transform m_userStatsRoot;
    [SerializeField] private TMPro.TextMeshProUGUI m_textRegion;
    [SerializeField] private TMPro.TextMeshProUGUI m_textCountryY;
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
    [SerializeField] private TMPro.TextMeshProUGUI m_textToggleProfile;
    [SerializeField] private TMPro.TextMeshProUGUI m_textToggleCompare;
    [SerializeField] private Color m_colorToggleOn;
    [SerializeField] private Transform m_userCompareRoot;
    [SerializeField] private GameObject m_panelProfile;
    [SerializeField] private GameObject m_panelLeft;
    [SerializeField] private GameObject m_panelRight;
    [SerializeField] private GameObject m_line;
    [SerializeField] private HeadIconUI m_leftHeadIconUI;
    [SerializeField] private HeadIconUI m_rightHeadIconUI;

    [Header("Profile Buttons")]
    [SerializeField] private GameObject m_InviteFriendButton;
    [SerializeField] private GameObject m_FollowButton;
    [SerializeField] private GameObject m_challengeLinkButton;

    [Header("Career Record")]
    [SerializeField] private TMPro.TextMeshProUGUI m_totalMatchedPlayedText;
    [SerializeField] private TMPro.TextMeshProUGUI m_winPercentageText;
    [SerializeField] private TMPro.TextMeshProUGUI m_careerWinsText;
    [SerializeField] private TMPro.TextMeshProUGUI m_hoursPlayedText;
    [SerializeField] private TMPro.TextMeshProUGUI m_levelText;
    [SerializeField] private TMPro.TextMeshProUGUI m_statusText;
    [SerializeField] private TMPro.TextMeshProUGUI m_lastActiveText;
    [SerializeField] private TMPro.TextMeshProUGUI m_faveCarText;

    [SerializeField] private GameObject editNameMessagePanel;

    /// <summary>
    /// Page opened on the first Update, then set to -1 so it is applied once; SetFirstPage must run
    /// before that first Update to matter.
    /// </summary>
    private int m_firstPage = pageProfile;
    /// <summary>
    /// OnPage ignores a request equal to this value, and InitPage resets it to pageProfile on every
    /// Show.
    /// </summary>
    private int m_currentPage = pageProfile;

    public TMPro.TMP_InputField m_playerNameInput;
    public TMPro.TextMeshProUGUI m_bottomTabPlayerName;
    /// <summary>
    /// Invoked by OnClose before the popup closes; Initial overwrites it on each call, so Show's
    /// default-argument call clears it.
    /// </summary>
    public Action m_onBackButtonCallback = null;

    private float m_time = 0;
    private bool m_firstUpdate = true;
    private ri.Joystick.JoyStickType m_joystickType;
    /// <summary>
    /// User whose online status is subscribed in UpdatePlayerInfo and unsubscribed in Destroy;
    /// OnUserStatusChanged also uses it to filter events.
    /// </summary>
    private long m_profileUserID;

    private double m_offlineCri = 300;
    /// <summary>
    /// Profile last passed to Initial; the friend request and its confirmation text read its userId
    /// and appDisplayName.
    /// </summary>
    private HTTPRequests.GetProfile.ProfileDataRoot SrcData;
    private List<Toggle> m_pvpServerToggles = new List<Toggle>();
    /// <summary>
    /// Stat rows cloned from m_statsUiTemplate; the count sizes the grid in ResizeGrid and stops
    /// UpdatePlayerAchievementsInfo from building rows a second time.
    /// </summary>
    private List<UserProfileStatsUi> m_statsUis = new List<UserProfileStatsUi>();
    private List<UserProfileCompareUI> m_compareUis = new List<UserProfileCompareUI>();

    private GameEventListener m_gameEventListener;
    /// <summary>
    /// Viewed player's achievement values keyed by AchievementType name, filled by
    /// UpdateCheckAchievementsInfo and read as one side of each compare row.
    /// </summary>
    private Dictionary<string, int> m_playerScAchievement = new Dictionary<string, int>();
    /// <summary>
    /// Set by Initial when a victory back button is requested for another player's profile; it
    /// selects UpdateCheckAchievementsInfo as the achievement callback and is cleared once that
    /// callback has filled m_playerScAchievement.
    /// </summary>
    private bool m_updateCompareAchievement = false;

    /// <summary>
    /// Gates Update; Hide clears it so a hidden popup neither opens its first page nor closes on
    /// clicks.
    /// </summary>
    private bool m_canUpdate = true;

    #region Public Method

    public UserProfileUI()
    {
    }
    #endregion

    #region class function

    public bool OnPopupClosed()
    {
      OnClose();
      return true;
    }

    /// <summary>
    /// Registers handlers that stay active for the object's whole life, while the status handler is
    /// added and removed in Show and Hide. GetComponent results are null-checked, but both button
    /// objects must be assigned in the inspector.
    /// </summary>
    private void Awake()
    {
      m_gameEventListener = new GameEventListener();
      m_gameEventListener.ListenForEvent((int)EGameEvents.FriendsListUpdated_GameData, OnFriendUpdate);
      m_gameEventListener.ListenForEvent((int)EGameEvents.ChangeUserName_GameData, OnUserNameChanged);
      m_gameEventListener.ListenForEvent((int)EGameEvents.ChatChannel_ShowMessageGo, OnShowMineGo);
      m_gameEventListener.ListenForEvent((int)EGameEvents.FB_Update_Profile_Image, OnUpdateFacebookProfileImage);
      m_gameEventListener.ListenForEvent((int)EGameEvents.Garage_GotFavourite, OnGotFaveCar);

      Button button = m_InviteFriendButton.GetComponent<Button>();
      if(button != null)
      {
        button.onClick.AddListener(OnButtonFriendRequestClicked);
      }

      button = m_challengeLinkButton.GetComponent<Button>();
      if (button != null)
      {
        button.onClick.AddListener(OnChallengeLinkButtonClicked);
      }
      m_canUpdate = true;
    }


    /// <summary>
    /// Called when showing the <see cref="UserProfileUI"/> page.
    /// </summary>
    public override void Show()
    {
      // Always shows the local player's profile: Initial is called with default arguments, so the
      // back callback is cleared and no victory back button is requested.
      m_scrollRect.enabled = true;
      m_canUpdate = true;
      InitPage();
      // Checked before listening so a repeated Show doesn't register the status handler twice;
      // Hide removes it again.
      if (m_gameEventListener != null && m_gameEventListener.isListeningForEvent((int)EGameEvents.PlayerStatusUpdated_GameData) == false)
      {
        m_gameEventListener.ListenForEvent((int)EGameEvents.PlayerStatusUpdated_GameData, OnUserStatusChanged);
      }

      //update profile image
      UpdateLocalPlayerRawImage();

      // The title-bar back button is forced off afterwards, because Initial only turns it on for
      // other players' profiles.
      Initial(Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile());

      if (null != m_backButtonTitleBar)
      {
        m_backButtonTitleBar.SetActive(false);
      }

      // While autoAppDisplayName is set, a prompt panel is shown whose OK button opens
      // EditPlayerNameUI through OnEditNameMessageOkayButtonClick.
      if (Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().autoAppDisplayName)
      {
        if (null != editNameMessagePanel)
        {
          editNameMessagePanel.SetActive(true);
        }
      }
      else
      {
        if (null != editNameMessagePanel)
        {
          editNameMessagePanel.SetActive(false);
        }
      }
      Services.Get<EventManager>().SendEvent(EGameEvents.Scoreboard_SetActive, true);
      Services.Get<EventManager>().SendEvent(EGameEvents.Banner_SetActive, 215);
      Services.Get<EventManager>().SendEvent(EGameEvents.DailyBonus_SetActive, false);
    }

    /// <summary>
    /// Called when hiding the <see cref="UserProfileUI"/> page.
    /// </summary>
    public override void Hide()
    {
      // Stops scrolling and Update handling and drops only the status listener; the handlers from
      // Awake remain until Destroy.
      m_scrollRect.enabled = false;
      m_canUpdate = false;
      if (m_gameEventListener != null)
      {
        m_gameEventListener.StopListeningForEvent((int)EGameEvents.PlayerStatusUpdated_GameData);
      }
    }

    private void OnDestroy()
    {
      Destroy();
    }

    /// <summary>
    /// Runs from OnDestroy; nulling the listener makes a repeated call skip its teardown. The
    /// unsubscribe uses the last m_profileUserID set by UpdatePlayerInfo, which is 0 if Initial
    /// never ran.
    /// </summary>
    private void Destroy()
    {
      if (m_gameEventListener != null)
      {
        m_gameEventListener.Destroy();
        m_gameEventListener = null;
      }
      Services.Get<OnlineStatusChecker>().UnsubscribeFromUser(m_profileUserID);
    }

    private void Update()
    {
      if(!m_canUpdate)
      {
        return;
      }

      // The first page is applied here rather than in Show, so SetFirstPage called after Show
      // still counts; if it equals m_currentPage, OnPage returns without a sound.
      if (m_firstUpdate)
      {
        m_firstUpdate = false;
        if (m_firstPage != -1)
        {
          OnPage(m_firstPage);
          m_firstPage = -1;
        };
      }
      // Multi-touch and pointers over any UI element are ignored, so only a single click on empty
      // space closes the popup.
      if (UnityEngine.Input.touchCount > 1)
      {
        return;
      }

      if (GameUtil.GetPointerOverUIObject().Count > 0)
      {
        return;
      }

      if (UnityEngine.Input.GetMouseButtonDown(0))
      {
        OnClose();
      }
    }

    /// <summary>
    /// The main and left compare head icons always show the same user; UpdatePlayerRawImage does
    /// the same for an arbitrary user id.
    /// </summary>
    private void UpdateLocalPlayerRawImage()
    {
      m_headIconUI.Initial(Services.Get<PlayerManager>().GetLocalPlayerUserID());
      m_leftHeadIconUI.Initial(Services.Get<PlayerManager>().GetLocalPlayerUserID());
    }

    private void UpdatePlayerRawImage(long userId)
    {
      m_headIconUI.Initial(userId);
      m_leftHeadIconUI.Initial(userId);
    }

    public void SetFirstPage(int page)
    {
      m_firstPage = page;
    }

    private const float m_barMoveTime = 0.15f;

    #endregion

    /// <summary>
    /// Configures every own-versus-other toggle for profileData, fills name, region and stats, and
    /// finally requests the viewed player's achievements. UpdatePlayerInfo reads SrcData, so the
    /// assignment must stay first.
    /// </summary>
    public void Initial(HTTPRequests.GetProfile.ProfileDataRoot profileData, bool showChallengeLink = true, bool showVictoryBackbutton = false, System.Action onBackButtonCallback = null)
    {
      SrcData = profileData;

      m_onBackButtonCallback = onBackButtonCallback;

      bool isViewingOwnProfile = (profileData.userId == Services.Get<PlayerManager>().GetLocalPlayer(false).UserId);
      // The compare flag is set only when a victory back button is requested for someone else's
      // profile, and stays set until UpdateCheckAchievementsInfo clears it.
      if (null != m_backButtonTitleBar && showVictoryBackbutton && !isViewingOwnProfile)
      {
        m_backButtonTitleBar.SetActive(showVictoryBackbutton);
        m_updateCompareAchievement = true;
      }

      m_playerNameInput.interactable = isViewingOwnProfile;
      m_EditNameIcon.SetActive(isViewingOwnProfile);
      m_InviteFriendButton.SetActive(!isViewingOwnProfile);

      m_profileLevelText.gameObject.SetActive(isViewingOwnProfile);
      m_profileXpText.gameObject.SetActive(isViewingOwnProfile);

      if (isViewingOwnProfile == false)
      {
        InitCompareGroup();
      }

      if (m_profileFriendText != null)
      {
        m_profileFriendText.gameObject.SetActive(isViewingOwnProfile);
      }

      if (m_profileFriendTitleText != null)
      {
        m_profileFriendTitleText.gameObject.SetActive(isViewingOwnProfile);
      }

      if (m_codeText != null)
      {
        // Always the local player's referral code, even while another player's profile is shown.
        m_codeText.text = Services.Get<PlayerManager>().GetLocalPlayer(false).ReferralCode;
      }

      if (m_textRegion != null)
      {
        m_textRegion.text = profileData.data.matchmaking_region;
      }

      if (m_textCountryY != null)
      {
        // Taken from the device locale, not from profileData, unlike the matchmaking region above.
        m_textCountryY.text = PreciseLocale.GetRegion();
      }

      if (!isViewingOwnProfile)
      {
        // The invite button is hidden for existing friends and left visible but disabled when a
        // request was already sent.
        m_InviteFriendButton.SetActive(!Services.Get<FriendsService>().IsFriend(SrcData.userId));
        Button button = m_InviteFriendButton.GetComponent<Button>();
        if (button != null)
        {
          button.interactable = !Services.Get<FriendsService>().HasSentRequest(SrcData.userId);
        }
      }

      m_playerNameInput.text = profileData.appDisplayName;
      UpdatePlayerRawImage(profileData.userId);
      UpdatePlayerInfo();

      if (m_updateCompareAchievement)
      {
        HTTPRequests.GetScAchievement.Send(profileData.userId, UpdateCheckAchievementsInfo);
      }
      else
      {
        HTTPRequests.GetScAchievement.Send(profileData.userId, UpdatePlayerAchievementsInfo);
      }
    }

    /// <summary>
    /// Builds one stat row for each AchievementType except NONE, labelled with its localized name
    /// and value. When rows already exist it returns at once, so the existing rows are kept and the
    /// new data is not shown.
    /// </summary>
    private void UpdatePlayerAchievementsInfo(AchievementService.AchievementData p_data)
    {
      if (p_data == null)
      {
        return;
      }

      if (m_statsUis.Count > 0)
      {
        return;
      }

      if (m_statsUiTemplate != null)
      {
        foreach (AchievementSettings.AchievementType type in Enum.GetValues(typeof(AchievementSettings.AchievementType)))
        {
          if (type == AchievementSettings.AchievementType.NONE)
          {
            continue;
          }

          string key = type.ToString();

          // Each clone is reparented under m_userStatsRoot and its local position, scale and
          // rotation are reset so the layout places it.
          GameObject statsUiClone = UnityEngine.Object.Instantiate(m_statsUiTemplate.gameObject, Vector3.one, Quaternion.identity);
          if (null != statsUiClone)
          {
            UserProfileStatsUi statsUi = statsUiClone.GetComponent<UserProfileStatsUi>();
            statsUi.Setup(LocalizationManager.Localize(AchievementService.AchievementData.GetL10nId(key)), p_data.GetAchievementValue(key));
            m_statsUis.Add(statsUi);

            statsUi.transform.SetParent(m_userStatsRoot);
            statsUi.transform.localPosition = new Vector3(0, 0, 0);
            statsUi.transform.localScale = Vector3.one;
            statsUi.transform.localRotation = Quaternion.identity;
            statsUiClone.SetActive(true);
          }
        }
      }
      ResizeGrid();
    }

    /// <summary>
    /// Destroys and rebuilds every stat row; with the compare flag set it also records each value
    /// in m_playerScAchievement. The dictionary is cleared first so Add meets no duplicate keys,
    /// and the flag is cleared after the loop, so only the first response after Initial fills it.
    /// </summary>
    private void UpdateCheckAchievementsInfo(AchievementService.AchievementData p_data)
    {
      if (p_data == null)
      {
        return;
      }

      if (m_statsUis != null)
      {
        for (int i = 0; i < m_statsUis.Count; ++i)
        {
          UnityEngine.Object.Destroy(m_statsUis[i].gameObject);
          m_statsUis[i] = null;
        }
        m_statsUis.Clear();
      }

      if (m_playerScAchievement != null && m_updateCompareAchievement)
      {
        m_playerScAchievement.Clear();
      }

      if (m_statsUiTemplate != null)
      {
        foreach (AchievementSettings.AchievementType type in Enum.GetValues(typeof(AchievementSettings.AchievementType)))
        {
          if (type == AchievementSettings.AchievementType.NONE)
          {
            continue;
          }

          string key = type.ToString();
          int value = p_data.GetAchievementValue(key);
          string l10nKey = LocalizationManager.Localize(AchievementService.AchievementData.GetL10nId(key));

          GameObject statsUiClone = UnityEngine.Object.Instantiate(m_statsUiTemplate.gameObject, Vector3.one, Quaternion.identity);
          if (null != statsUiClone)
          {
            UserProfileStatsUi statsUi = statsUiClone.GetComponent<UserProfileStatsUi>();
            statsUi.Setup(l10nKey, value);
            m_statsUis.Add(statsUi);

            statsUi.transform.SetParent(m_userStatsRoot);
            statsUi.transform.localPosition = new Vector3(0, 0, 0);
            statsUi.transform.localScale = Vector3.one;
            statsUi.transform.localRotation = Quaternion.identity;
            statsUiClone.SetActive(true);

            if (m_playerScAchievement != null && m_updateCompareAchievement)
            {
              m_playerScAchievement.Add(key, value);
            }
          }
        }

        m_updateCompareAchievement = false;
      }
      ResizeGrid();
    }

    /// <summary>
    /// Sets the grid height to 50 per row plus one spare row; for example 10 rows give 550.
    /// </summary>
    private void ResizeGrid()
    {
      if (m_userStatsRoot == null)
      {
        return;
      }
      RectTransform rt = m_userStatsRoot.GetComponent<RectTransform>();
      if (null != rt && m_statsUis != null)
      {
        //Resize panel height to fit all stats.Maybe can use better way.
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, (m_statsUis.Count + 1) * 50);
      }
    }

    /// <summary>
    /// Disables the button at once so repeated clicks send no more requests, and adds the result
    /// listener for this one request.
    /// </summary>
    private void OnButtonFriendRequestClicked()
    {
      Button button = m_InviteFriendButton.GetComponent<Button>();
      if (button != null)
      {
        button.interactable = false;
      }

      m_gameEventListener.ListenForEvent((int)EGameEvents.Network_SentFriendRequest, OnFriendRequestCallBack);
      HTTPRequests.SendFriendRequest.Send(SrcData.userId);
    }

    /// <summary>
    /// The payload is read as a bool success flag, and the confirmation popup appears only when it
    /// is true. The listener is removed first so a single result is handled per click.
    /// </summary>
    private EventResult OnFriendRequestCallBack(object evtData)
    {
      m_gameEventListener.StopListeningForEvent((int)EGameEvents.Network_SentFriendRequest);
      if (evtData != null && (bool)evtData)
      {
        PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
          {
            p_popup.transform.SetAsLastSibling();
            p_popup.SetTitleText(LocalizationManager.Localize("L_TITLE_FRIEND_REQ_SENT"));
            p_popup.SetBodyText(string.Format(LocalizationManager.Localize("L_BODY_FRIEND_REQ_SENT"),
              SrcData.appDisplayName));
          });
      }
      return null;
    }

    /// <summary>
    /// The link is copied only when the dialogue's right button is pressed, not when the dialogue
    /// opens.
    /// </summary>
    private void OnChallengeLinkButtonClicked()
    {
      PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
      {
        p_popup.transform.SetAsLastSibling();
        p_popup.SetTitleText("COPY SUCCESSFUL!");
        p_popup.SetBodyText("SUCCESSFULLY COPIED LINK TO CLIPBOARD!");
        p_popup.SetRightButtonCallback(() =>
        {
          LaunchUrl.CopyChallengeUrlToClipboard();
        });
      });
    }

    /// <summary>
    /// Records the page and plays the tab sound; HandlePlayerNameNotSet may then reset the page to
    /// pageProfile.
    /// </summary>
    public void OnPage(int _page)
    {
      if (_page == m_currentPage)
      {
        return;
      }

      SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f);
      m_currentPage = _page;



      HandlePlayerNameNotSet();
    }

    /// <summary>
    /// The chats page needs a chosen name: if the local player never changed theirs, the page
    /// reverts to pageProfile and the edit-name window opens instead.
    /// </summary>
    private void HandlePlayerNameNotSet()
    {
      // Check if player name is changed
      if (m_currentPage != pageChats || Services.Get<PlayerManager>().GetLocalPlayer(false).HadNameChanged())
      {
        return;
      }

      // If not changed, force to profile page
      m_currentPage = pageProfile;

      // Request player to change name
      PopupManager.Instance.LoadFromResThenShowWindowAsync<EditPlayerNameUI>("Assets/Bundles/UIPrefabs/EditPlayerNameUI.prefab", (p_popup) => {}, "ui_editplayername", true);
    }

    /// <summary>
    /// The back callback runs before the popup closes. The this != null test uses Unity's
    /// overloaded equality, so a destroyed component skips ClosePopup.
    /// </summary>
    public void OnClose()
    {
      if (m_onBackButtonCallback != null)
      {
        m_onBackButtonCallback();
      }

      SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f);
      if (this != null && this.gameObject != null)
      {
        PopupManager.Instance.ClosePopup(this.gameObject);
      }
    }

    /// <summary>
    /// A name with invalid characters is reverted to the local player's current name and nothing is
    /// sent; otherwise the request result comes back as ChangeUserName_GameData in
    /// OnUserNameChanged.
    /// </summary>
    public void OnPlayerNameInputFocusLost()
    {
      string playerName = m_playerNameInput.text;
      if (HTTPRequests.ChangeUserName.HasInvalidCharacters(playerName))
      {
        // Reset the name input
        m_playerNameInput.text = Services.Get<PlayerManager>().GetLocalPlayer(false).Name;
      }
      else
      {
        HTTPRequests.ChangeUserName.Send(playerName);
      }

    }

    /// <summary>
    /// Refreshes the input from the local player's stored name rather than the typed text; a
    /// payload of true also closes the popup.
    /// </summary>
    private EventResult OnUserNameChanged(object data)
    {
      m_playerNameInput.text = Services.Get<PlayerManager>().GetLocalPlayer(false).Name;
      if(m_bottomTabPlayerName != null)
      {
        m_bottomTabPlayerName.text = string.Format("<color=#C4CAF4ff>{0}</color>", m_playerNameInput.text);
      }
      if (data != null && (bool)data)
      {
        OnClose();
      }
      return null;
    }

    public void InitPage()
    {
      m_currentPage = pageProfile;
      m_time = 0;
    }

    /// <summary>
    /// For another player, XP counts come from SrcData.data together with the local player's level
    /// table; otherwise the local player's own XP is used and the XP-to-next-level line is filled.
    /// Both paths subscribe to online status for m_profileUserID before reading it.
    /// </summary>
    private void UpdatePlayerInfo()
    {
      PlayerXP xp = null;
      if (SrcData != null && SrcData.userId != 0 && SrcData.userId != Services.Get<PlayerManager>().GetLocalPlayer(false).UserId)
      {
        xp = new PlayerXP(SrcData.data, Services.Get<PlayerManager>().GetLocalPlayer(false).GetXpLevelData());
        m_profileUserID = SrcData.userId;
      }
      else
      {
        LocalPlayerCtrl player = Services.Get<PlayerManager>().GetLocalPlayer(false);
        xp = player.GetPlayerXP();
        m_profileUserID = Services.Get<PlayerManager>().GetLocalPlayer(false).UserId;
        UpdateXpLevelData(player.GetXpLevelData());
      }
      Services.Get<OnlineStatusChecker>().SubscribeToUser(m_profileUserID);

      if (SrcData != null)
      {
        m_profileLevelText.text = LocalizationManager.Localize("L_LABEL_LEVEL") + " " + SrcData.data.level.ToString();
        m_levelText.text = SrcData.data.level.ToString();
      }

      // Matches played is losses plus wins plus career wins, and the win percentage is (wins +
      // career wins) * 100 divided by that total; for example 3 wins, 1 career win and 4 losses
      // give 8 matches and 50.00. When all counts are zero it shows 0.00, so no division by zero
      // occurs.
      m_totalMatchedPlayedText.text = (xp.TimesLosses + xp.TimesWins + xp.TimesCareerWins).ToString();
      m_careerWinsText.text = (xp.TimesWins + xp.TimesCareerWins).ToString("N0");
      if (xp.TimesWins == 0 && xp.TimesLosses == 0 && xp.TimesCareerWins == 0)
      {
        m_winPercentageText.text = "0.00";
      }
      else
      {
        m_winPercentageText.text = (((xp.TimesWins + xp.TimesCareerWins) * 100f) / (xp.TimesLosses + xp.TimesWins + xp.TimesCareerWins)).ToString("0.00");
      }
      // Converts seconds to hours with two decimals; for example 5400 seconds shows 1.50.
      m_hoursPlayedText.text = (xp.TimePlayedInSec / 3600f).ToString("0.00");

      SetOnlineText(Services.Get<OnlineStatusChecker>().GetUserStatus(m_profileUserID));
      SetLastActiveTimeText(Services.Get<OnlineStatusChecker>().GetAccessTime(m_profileUserID));

      // The favourite car arrives later as Garage_GotFavourite and is shown by OnGotFaveCar.
      HTTPRequests.GetFavoriteCar.Send(m_profileUserID);
    }

    /// <summary>
    /// When the level reaches the length of the reward table, the text reads as maxed. Otherwise
    /// the XP still needed is the table entry for the current level minus the score, with the index
    /// clamped to the last entry; for example level 3, score 1200 and data[2].xp 1500 show 300.
    /// </summary>
    private void UpdateXpLevelData(List<XpLevelDataBase> data)
    {
      if (SrcData == null || data == null)
      {
        return;
      }
      if (Services.Get<PlayerManager>().GetLocalPlayer(false).GetXpLevelRewardData().Length <= SrcData.data.level)
      {
        m_profileXpText.text = LocalizationManager.Localize("L_LIGHTSPEED_PROGRESS_BAR_MAXED");
        return;
      }
      int currentXp = SrcData.data.score;
      int currentLevel = SrcData.data.level;
      m_profileXpText.text = string.Format(LocalizationManager.Localize("L_LABEL_XP_TO_NEXT_LEVEL"), data[Math.Min(data.Count, currentLevel) - 1].xp - currentXp);
    }

    /// <summary>
    /// An id below 1 means no favourite was returned, and the local player's selected car is used
    /// whichever profile is shown. The text changes only when car data with a translation is found.
    /// </summary>
    private EventResult OnGotFaveCar(object evtData)
    {
      int carId = (int)evtData;
      SingleCarDataRoot json = null;
      if (carId < 1)
      {
        RiDebug.LogWarning("Favorite car is missing, defaulting to selected car");
        json = Services.Get<GarageService>().GetCarDataByUnitId(Services.Get<PlayerManager>().GetLocalPlayer(false).GetSelectedCarUnitId());
      }
      else
      {
        json = Services.Get<GarageService>().GetCarInfoById(carId);
      }
      if(json != null && json.translated != null)
      {
        m_faveCarText.text = json.translated.display_name + " " + json.translated.sub_name;
      }
      return null;
    }

    /// <summary>
    /// InMatch is shown as online; any status not handled below leaves the current text unchanged.
    /// </summary>
    private void SetOnlineText(ELNONEX.Service.OnlineStatusChecker.UserStatus status)
    {
      if (m_statusText == null)
      {
        return;
      }
      switch (status)
      {
        case Service.OnlineStatusChecker.UserStatus.InMatch:
        case Service.OnlineStatusChecker.UserStatus.Online:
          m_statusText.text = LocalizationManager.Localize("L_ONLINE");
          break;
        case Service.OnlineStatusChecker.UserStatus.Offline:
          m_statusText.text = LocalizationManager.Localize("L_OFFLINE");
          break;
      }
    }

    private void SetLastActiveTimeText(long serverTime)
    {
      if (m_lastActiveText == null)
      {
        return;
      }
      m_lastActiveText.text = CalculateTimeAgo(serverTime);
    }

    /// <summary>
    /// Both times are in milliseconds, as the division by 1000 shows. The result is the largest
    /// non-zero unit, with + when the next smaller unit is non-zero: a difference of 3,725,000 ms
    /// is 1h 2m 5s and gives 1H+, and 90 seconds gives 1M+. A time of zero or less gives an empty
    /// string, and a time later than the server time gives 0S.
    /// </summary>
    private string CalculateTimeAgo(long p_pastTime)
    {
      string timeAgo = string.Empty;
      if (p_pastTime <= 0)
      {
        return timeAgo;
      }
      //Use timespan: 209 = 3 minute 29 second, timespan.totalseconds = 209 second, timespan.seconds = 29 second
      TimeSpan t = TimeSpan.FromSeconds((Services.Get<ELNONEX.Networking.Realtime.RTAService>().GetServerEpocTime() - p_pastTime) / 1000);

      //In Days
      if (t.Days > 0)
      {
        timeAgo += t.Days + "D";
        if (t.Hours > 0)
        {
          timeAgo += "+";
        }
        return timeAgo;
      }

      //In Hours
      if (t.Hours > 0)
      {
        timeAgo += t.Hours + "H";
        if (t.Minutes > 0)
        {
          timeAgo += "+";
        }
        return timeAgo;
      }

      //In Mins
      if (t.Minutes > 0)
      {
        timeAgo += t.Minutes + "M";
        if (t.Seconds > 0)
        {
          timeAgo += "+";
        }
        return timeAgo;
      }

      //In seconds
      if (t.Seconds > 0)
      {
        timeAgo += t.Seconds + "S";
       
      }
      
      else if(t.Seconds <= 0)
      {
        timeAgo = "0S";
      }
      return timeAgo;
    }

    /// <summary>
    /// Only events for the shown user update the text; last active is set to the current server
    /// time, so it normally reads 0S.
    /// </summary>
    private EventResult OnUserStatusChanged(object args)
    {
      GameEventTypes.UserStatusChanged data = (GameEventTypes.UserStatusChanged)args;
      if (data.userId == m_profileUserID)
      {
        SetOnlineText(data.status);
        SetLastActiveTimeText(Services.Get<ELNONEX.Networking.Realtime.RTAService>().GetServerEpocTime());
      }
      return null;
    }

    /// <summary>
    /// Shows the number of entries in the local friends list, whichever profile is displayed.
    /// </summary>
    private EventResult OnFriendUpdate(object p_arg)
    {
      if (m_profileFriendText != null)
      {
        m_profileFriendText.text = Services.Get<FriendsService>().GetFriendsList().Count.ToString();
      }
      return null;
    }

    public void OnTabClick()
    {
      SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f);
    }

    /// <summary>
    /// Shows the side buttons and starts on the profile tab.
    /// </summary>
    private void InitCompareGroup()
    {
      if (null == m_sideButtons)
      {
        return;
      }
      m_sideButtons.gameObject.SetActive(true);
      SetCompareButtonStatus(true);
    }

    public void OnSideProfileButtonClick()
    {
      SetCompareButtonStatus(true);
      OnTabClick();
    }

    /// <summary>
    /// Compare rows are requested only when none exist yet, after a 0.5 second timer; later presses
    /// reuse the rows already built.
    /// </summary>
    public void OnSideCompareButtonClick()
    {
      if (m_compareUis != null && m_compareUis.Count == 0)
      {
        Services.Get<TimerManager>().Schedule(0.5f, OnDelayUpdateCompareData);
      }
      SetCompareButtonStatus(false);
      OnTabClick();
    }

    /// <summary>
    /// Fetches the local player's achievements as the other side of the comparison and shows their
    /// head icon on the right.
    /// </summary>
    private void OnDelayUpdateCompareData(Timer timer)
    {
      HTTPRequests.GetScAchievement.Send(Services.Get<PlayerManager>().GetLocalPlayer(false).UserId, UpdateComparePlayerAchievementsInfo);
      UpdateRightPlayerRawImage(Services.Get<PlayerManager>().GetLocalPlayer(false).UserId);
    }

    /// <summary>
    /// true shows the profile tab panels and false shows the compare panel. The highlight colour
    /// marks the active tab's text, and each tab's image is visible only while the other tab is
    /// active. If any checked reference is missing, nothing changes.
    /// </summary>
    private void SetCompareButtonStatus(bool showProfile)
    {
      if (null == m_imageCompare || null == m_imageProfile || null == m_panelCareer
        || null == m_playerNameInput
        || null == m_panelStats || null == m_panelCompare
        || null == m_panelLeftText || null == m_panelRightText
        || null == m_panelProfile || null == m_line || null == m_panelLeft || null == m_panelRight)
      {
        return;
      }
      m_textToggleProfile.color = !showProfile ? Color.white : m_colorToggleOn;
      m_textToggleCompare.color = showProfile ? Color.white : m_colorToggleOn;

      m_imageProfile.gameObject.SetActive(!showProfile);
      m_imageCompare.gameObject.SetActive(showProfile);

      m_panelCareer.gameObject.SetActive(showProfile);
      m_panelStats.gameObject.SetActive(showProfile);
      m_panelCompare.gameObject.SetActive(!showProfile);

      m_panelProfile.gameObject.SetActive(showProfile);
      m_line.SetActive(showProfile);
      m_panelLeft.SetActive(showProfile);
      m_panelRight.SetActive(showProfile);

      // The left header takes the viewed player's name from the input field, and the right header
      // takes the local player's name.
      if (!showProfile)
      {
        m_panelLeftText.SetText(m_playerNameInput.text);
        m_panelRightText.SetText(Services.Get<PlayerManager>().GetLocalPlayer(false).Name);
      }
    }

    /// <summary>
    /// p_data holds the local player's values; each row is given the viewed player's value from
    /// m_playerScAchievement followed by the local value. Types missing from the dictionary get no
    /// row, and the dictionary is empty unless the compare flag was set when the viewed profile's
    /// achievements loaded.
    /// </summary>
    private void UpdateComparePlayerAchievementsInfo(AchievementService.AchievementData p_data)
    {
      if (p_data == null || m_playerScAchievement == null)
      {
        return;
      }

      if (m_compareUis != null)
      {
        for (int i = 0; i < m_compareUis.Count; ++i)
        {
          UnityEngine.Object.Destroy(m_compareUis[i].gameObject);
          m_compareUis[i] = null;
        }
        m_compareUis.Clear();
      }
      if (m_compareUiTemplate != null && m_userCompareRoot != null)
      {
        int value = 0;
        string l10nKey = string.Empty;
        foreach (AchievementSettings.AchievementType type in Enum.GetValues(typeof(AchievementSettings.AchievementType)))
        {
          if (type == AchievementSettings.AchievementType.NONE)
          {
            continue;
          }

          string key = type.ToString();
          int leftValue = p_data.GetAchievementValue(key);
          string l10nKey1 = LocalizationManager.Localize(AchievementService.AchievementData.GetL10nId(key));

          value = 0;
          GameObject compareUiClone = UnityEngine.Object.Instantiate(m_compareUiTemplate.gameObject, Vector3.one, Quaternion.identity);
          if (null != compareUiClone)
          {
            UserProfileCompareUI compareUi = compareUiClone.GetComponent<UserProfileCompareUI>();
            if (!m_playerScAchievement.ContainsKey(key))
            {
              continue;
            }

            value = m_playerScAchievement[key];
            compareUi.Setup(l10nKey1, value, leftValue);
            m_compareUis.Add(compareUi);

            compareUi.transform.SetParent(m_userCompareRoot);
            compareUi.transform.localPosition = new Vector3(0, 0, 0);
            compareUi.transform.localScale = Vector3.one;
            compareUi.transform.localRotation = Quaternion.identity;
            compareUiClone.SetActive(true);
          }

        }
      }
      ResizeCompareGrid();
    }

    /// <summary>
    /// Sets the height to 27 per row with no spare row; for example 12 rows give 324.
    /// </summary>
    private void ResizeCompareGrid()
    {
      if (null == m_userCompareRoot)
      {
        return;
      }
      RectTransform rt = m_userCompareRoot.GetComponent<RectTransform>();
      if (null != rt && m_compareUis != null)
      {
        //Resize panel height to fit all stats.Maybe can use better way.
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, m_compareUis.Count * 27);
      }
    }

    private void UpdateRightPlayerRawImage(long userId)
    {
      m_rightHeadIconUI.Initial(userId);
    }

    /// <summary>
    /// When back button clicked. back to pervious top UI window.
    /// </summary>
    public void OnBackButtonClick()
    {
      OnClose();
    }

    /// <summary>
    /// After OK in the edit-name window, a loading window appears and the popup waits for
    /// Network_GotProfile. OnGotProfile then hides the loading window and calls Show, which
    /// rebuilds the view with the new name.
    /// </summary>
    public void OnEditNameMessageOkayButtonClick()
    {
      if (null != editNameMessagePanel)
      {
        editNameMessagePanel.SetActive(false);
      }
      PopupManager.Instance.LoadFromResThenShowWindowAsync<EditPlayerNameUI>("Assets/Bundles/UIPrefabs/EditPlayerNameUI.prefab", (p_popupIn) =>
      {
        p_popupIn.OnOkClickedCallback = () =>
        {
          MainUiManager.Instance.ShowLoadingWindow(() =>
          {
            if (m_gameEventListener.isListeningForEvent((int)EGameEvents.Network_GotProfile) == false)
            {
              m_gameEventListener.ListenForEvent((int)EGameEvents.Network_GotProfile, OnGotProfile);
            }
          });
        };
      }, "ui_editplayername", true);
    }

    #region Event Processer Functions
    /// <summary>
    /// Stops listening before Show, so later profile updates don't trigger another rebuild.
    /// </summary>
    private EventResult OnGotProfile(object evtData)
    {
      MainUiManager.Instance.HideLoadingWindow();
      m_gameEventListener.StopListeningForEvent((int)EGameEvents.Network_GotProfile);
      Show();
      return null;
    }

    /// <summary>
    /// Payloads that are not bool are ignored.
    /// </summary>
    private EventResult OnShowMineGo(object eventData)
    {
      if (null != m_panelMine && eventData is bool)
      {
        m_panelMine.SetActive((bool)eventData);
      }
      return null;
    }
    private EventResult OnUpdateFacebookProfileImage(object eventData)
    {
      UpdateLocalPlayerRawImage();
      return null;
    }
    #endregion
  }
}
