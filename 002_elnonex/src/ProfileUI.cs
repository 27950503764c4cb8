/*
 * Fills a profile popup for one user from a server profile record, then loads the rest through a
 * chain of callbacks. After Init sets the display name, editability, online status, country and
 * matchmaking region, the chain runs ranked data, then rank, then career record and a
 * favourite-car request. The answer to that request arrives as a game event, which starts the
 * achievement request, and that reply builds one row per achievement and finally reveals the tier
 * block. A single event listener made in Awake carries the favourite-car, status and rename events
 * and is torn down on destruction. The close paths run the optional back callback and then close
 * the window.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.Res;
using ELNONEX.Service;
using ELNONEX.RB.Data;
using ELNONEX.HTTPRequests;


public class ProfileUI : MonoBehaviour, IPopupClosed
{
        [Header("Info")]
        [SerializeField] private ProfileImageView m_profileImageView;
        [SerializeField] private InputField m_inputPlayerName;
        [SerializeField] private GameObject m_imageEditorIcon;
        [SerializeField] private Text m_textStatus;
        [SerializeField] private Text m_textCountry;
        [SerializeField] private Text m_textRegion;
        [SerializeField] private GameObject m_userID;
        [SerializeField] private Text m_textUserID;
        [SerializeField] private Slider m_profileSliderXpBar;
        
        [Header("Rank")]
        [SerializeField] GameObject m_tierRoot;
        [SerializeField] public Image m_imageTier;
        [SerializeField] public Text m_textTier;
        [SerializeField] public Text m_textplayerStarNum;
        [SerializeField] public List<Image> m_imageStarOn;
        [SerializeField] public List<RectTransform> m_starRoots;


        // ---------------Career Record---------------------
        [Header("Career Record")]
        [SerializeField] private Text m_textTotalMatches;
        [SerializeField] private Text m_textWinPercentage;
        [SerializeField] private Text m_textHoursPlayed;
        [SerializeField] private Text m_textLevel;
        [SerializeField] private Text m_textFaveCar;
        [SerializeField] private Text m_textCareerWins;

        //-------------------Statistics-------------------
        [Header("Statistics")]
        [SerializeField] private GameObject m_radarGroup;
        [SerializeField] private GameObject m_detialGroup;
        [SerializeField] private RadarMesh m_radarMesh;
        
        [SerializeField] private Transform m_statsUiRoot;
        [SerializeField] private UserProfileStatsUi m_statsUiTemplate;
        // ----------

        private GameEventListener m_gameEventListener = null;
        /// <summary>
        /// Cached from the profile so that status-change events can be matched against the viewed
        /// user.
        /// </summary>
        private long m_profileUserID;               // 玩家ID
        private GetProfile.ProfileDataRoot m_profileData;      // 玩家基本信息
        private Action m_onBackButtonCallback;

        /// <summary>
        /// Offset added to a tier number to get its localization id; for example tier 3 gives 3 +
        /// 917 = 920.
        /// </summary>
        private const int LOCALIZE_TIER_NAME_INIT_NUM = 917;


        // -------------- LIFE CYCLE -----------------
        #region LIFE CYCLE

        // 初始化监听
        void Awake()
        {
            // The listener is created here and the favourite-car handler is registered here, so
            // Init must run after Awake; the rest of the profile flow depends on this event
            // arriving.
            m_gameEventListener = new GameEventListener();
            m_gameEventListener.ListenForEvent(EGameEvents.FAVECAR_FOUND, OnGotFaveCar);
        }


        // 销毁
        void Destroy()
        {
            // Null check plus reset makes a second teardown call do nothing.
            if (m_gameEventListener != null)
            {
                m_gameEventListener.Destroy();
                m_gameEventListener = null;
            }
        }

        void OnDestroy()
        {
            // With no arguments this resolves to the private Destroy above, not to the static
            // UnityEngine.Object.Destroy.
            Destroy();
        }

        #endregion

        // ---------------- PUBLIC ------------------
        #region PUBLIC

        public void Init(GetProfile.ProfileDataRoot profileData, Action onBackButtonCallback = null)
        {
            m_onBackButtonCallback = onBackButtonCallback;
            m_profileData = profileData;
            // The id is copied out because event handlers compare against it later.
            m_profileUserID = m_profileData.userId;
            InitPlayerInfo();
        }

        #endregion

        // --------------- INITIAL ------------------
        #region INIT PROFILE INFO

        // 初始化玩家信息
        private void InitPlayerInfo()
        {
            Services.Get<ProfileImageService>().UpdateProfileImage(m_profileImageView, m_profileData.userId);

            // 显示玩家基本信息-昵称/地区/头像
            bool isLocalPlayer = m_profileData.userId == Services.Get<PlayerManager>().GetLocalPlayer(false).UserId;
            // Only the local player's own profile allows editing the name, and the editor icon
            // follows the same flag.
            m_inputPlayerName.interactable = isLocalPlayer;
            m_inputPlayerName.text = m_profileData.appDisplayName;
            m_imageEditorIcon.SetActive(isLocalPlayer);


            if (null != m_tierRoot)
            {
                // The tier block stays hidden until UpdatePlayerAchievementsInfo has built the
                // statistics rows at the end of the callback chain.
                m_tierRoot.SetActive(false);
            }

            // 判断是否在线状态
            if (isLocalPlayer)
            {
                SetOnlineText(OnlineStatusChecker.UserStatus.Online);
            }
            else
            {
                // The guard keeps a repeated Init from registering the status handler a second
                // time; the handler then keeps the label current after this first lookup.
                if (m_gameEventListener != null && !m_gameEventListener.isListeningForEvent(EGameEvents.USER_STATUS_CHANGED))
                {
                    m_gameEventListener.ListenForEvent(EGameEvents.USER_STATUS_CHANGED, OnUserStatusChanged);
                }

                SetOnlineText(Services.Get<OnlineStatusChecker>().GetUserStatus(m_profileUserID));
            }

            // 地区设置
            if (isLocalPlayer)
            {
                string region = PreciseLocale.GetRegion();
                m_textCountry.text = region;
                // The device region is shown in place of the stored country; when they differ,
                // only the in-memory local player is updated, not the server profile.
                if (m_profileData.data.client__Country != region)
                {
                    // Too bad. Can't change now. Will correct soon.
                    // But do it locally.
                    Services.Get<PlayerManager>().GetLocalPlayer(false).Country = region;
                }
            }
            else
            {
                m_textCountry.text = m_profileData.data.client__Country;
            }

            m_textRegion.text = m_profileData.data.matchmaking_region;
            m_userID.SetActive(false);

            // Ranked data arrives asynchronously, and everything after it (career record,
            // favourite car, statistics) is started from its callback.
            InitRank();

            
            
        }

        // 在线状态
        private void SetOnlineText(OnlineStatusChecker.UserStatus status)
        {
            if (m_textStatus == null)
            {
                return;
            }

            // InMatch is shown as online; any status not listed here leaves the label unchanged.
            switch (status)
            {
                case OnlineStatusChecker.UserStatus.InMatch:
                case OnlineStatusChecker.UserStatus.Online:
                    m_textStatus.text = LocalizationManager.Localize(370); // ONLINE
                    break;
                case OnlineStatusChecker.UserStatus.Offline:
                    m_textStatus.text = LocalizationManager.Localize(371); // OFFLINE
                    break;
            }
        }

        private EventResult OnUserStatusChanged(object args)
        {
            GameEventTypes.UserStatusChanged data = (GameEventTypes.UserStatusChanged)args;
            // Status events for every user come through this handler, so only those for the viewed
            // user are applied.
            if (data.userId == m_profileUserID)
            {
                SetOnlineText(data.status);
            }

            return null;
        }


        #endregion

        // ---------------------------------------------------

        #region INIT RANK

        // 初始化玩家段位
        private void InitRank()
        {
            Services.Get<PlayerManager>().GetPlayerRankedData(m_profileUserID, SetRankedData);
        }

        // 设置玩家段位数据
        private void SetRankedData(GetRankedDataRequest.RankedPlayerItem tempRankedData)
        {
            // With no ranked record or an empty tier string, SetupRank never runs, so the career
            // record, favourite car and statistics are not loaded either.
            if (tempRankedData != null && !string.IsNullOrEmpty(tempRankedData.tier))
            {
                int tier = Services.Get<TournamentService>().GetTierNumByServerFormat(tempRankedData.tier);
                SetupRank(tier, tempRankedData.won);
            }
        }

        // 根据不同的段位显示不同的图片
        private void SetupRank(int tier, int won)
        {
            // Zero or negative tiers show the unranked label; positive tiers use the offset
            // constant.
            if (tier <= 0)
            {
                m_textTier.text = LocalizationManager.Localize(897).ToUpper(); // UNRANKED
            }
            else
            {
                m_textTier.text = LocalizationManager.Localize(tier + LOCALIZE_TIER_NAME_INIT_NUM).ToUpper(); // TIER x
            }

            Services.Get<TournamentService>().SetTierImg(tier, m_imageTier, 1f, true);

            SetPlayerStarNum(won);

            // The career record is started from here so that it runs only after rank data has been
            // applied.
            InitPlayerCareerRecord();
        }

        // 设置玩家获得的星星数(获胜局数)
        private void SetPlayerStarNum(int won)
        {
            if (m_textplayerStarNum != null)
            {
                m_textplayerStarNum.text = won.ToString();
            }
        }


        #endregion

        // ----------------------------------------------------

        #region CAREER RECORD

        // 初始化玩家游戏记录
        private void InitPlayerCareerRecord()
        {
            PlayerXP playerXP = null;

            // Another user's profile builds PlayerXP from that user's profile data together with
            // the local player's XP level table; the local player's own profile, or a profile
            // whose id is 0, uses the locally held PlayerXP.
            if (m_profileData != null && m_profileData.userId != 0 && m_profileData.userId != Services.Get<PlayerManager>().GetLocalPlayer(false).UserId)
            {
                // We are viewing someone else's XP progress.
                // Unfortunately we don't track this data server-side so the only way to get
                // something near to what we need is to use client data in the query and bootstrap
                // the profile data with XP level info that we know locally. Since XP levels are
                // computed in the same way everywhere, this actually works. We're just guessing from
                // client-provided data.
                // If a new level is added on the server, this data becomes out of date. That's okay,
                // because there's no way to correct that situation until a new Star Chase version
                // is deployed anyway.
                playerXP = new PlayerXP(m_profileData.data, Services.Get<PlayerManager>().GetLocalPlayer(false).GetXpLevelData());
            }
            else
            {
                LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(false);
                playerXP = localPlayer.GetPlayerXP(); //包含许多和玩家游戏相关的信息，如 失败局数，每辆车每次使用的次数，每个undercut花的时间...
            }

            // Progress is measured inside the current level; for example CurXP 150, PreviousMaxXP
            // 100 and MaxXP 300 give 50 out of 200, a bar at 0.25.
            SetXP(playerXP.CurXP - playerXP.PreviousMaxXP, playerXP.MaxXP - playerXP.PreviousMaxXP);

            // Total matches counts losses, wins and career wins together.
            m_textTotalMatches.text = (playerXP.TimesLosses + playerXP.TimesWins + playerXP.TimesCareerWins).ToString();

            // Calculating the total won percentage.
            if (playerXP.TimesWins == 0 && playerXP.TimesLosses == 0 && playerXP.TimesCareerWins == 0)
            {
                // The all-zero case is handled separately so that the division below never has a
                // zero denominator.
                m_textWinPercentage.text = "0.00%";
            }
            else
            {
                // For example 3 wins, 1 career win and 4 losses give 4 * 100 / 8 = 50.00%.
                m_textWinPercentage.text = ((playerXP.TimesWins + playerXP.TimesCareerWins) * 100.0f /
                    (playerXP.TimesLosses + playerXP.TimesWins + playerXP.TimesCareerWins)).ToString("0.00") + "%";
            }                                                                                                      //四舍五入保留小数点后2位+符号“%”

            // Calculating the total playtime of this driver.
            m_textHoursPlayed.text = string.Format(LocalizationManager.Localize(1071), (playerXP.TimePlayedInSec / 3600.0f).ToString("0.00"));  // Played {0} hours

            m_textLevel.text = m_profileData.data.level.ToString();

            // The reply arrives as the FAVECAR_FOUND event handled by OnGotFaveCar, which then
            // starts the statistics request.
            GetFavoriteCar.Send(m_profileUserID);

            // The total number of career wins. This is also displayed.
            m_textCareerWins.text = (playerXP.TimesWins + playerXP.TimesCareerWins).ToString("N0");
        }


        // 显示后端发来的玩家等级和XP值
        private void SetXP(int current, int max)
        {
            if (null != m_profileSliderXpBar)
            {
                // The float cast keeps the division from truncating, and Clamp01 holds the slider
                // value within 0 to 1.
                m_profileSliderXpBar.value = Mathf.Clamp01((float)current / max);
            }
        }

        #endregion

        // ----------------------------------------------

        #region STATISTICS

        private EventResult OnGotFaveCar(object evtData)
        {
            // The event payload is the favourite car id; an id below 1 means none was found.
            int favcarId = (int)evtData;
            SingleCarDataRoot favcarData = null;
            if (favcarId < 1)
            {
                RiDebug.LogWarning("Favorite car is missing, defaulting to selected car");
                // The fallback uses the local player's selected car, whichever profile is being
                // viewed.
                favcarData = Services.Get<GarageService>().GetCarDataByUnitId(Services.Get<PlayerManager>().GetLocalPlayer(false).GetSelectedCarUnitId());
            }
            else
            {
                favcarData = Services.Get<GarageService>().GetCarInfoById(favcarId);
            }

            // Without translated data the favourite-car label keeps its previous text.
            if (favcarData != null && favcarData.translated != null && m_textFaveCar != null)
            {
                m_textFaveCar.text = favcarData.translated.display_name + " " + favcarData.translated.sub_name;
            }

            // Data we can show now.
            // Call this function here so that we can use this callback to mean "all external data has been received" when the
            // current player is being viewed. We can get statistics from player car data without needing to query the server.
            InitPlayerStatistics();

            return null;
        }


        private void InitPlayerStatistics()
        {
            // The achievement reply goes to UpdatePlayerAchievementsInfo, which is the last step
            // of the chain.
            GetScAchievement.Send(m_profileData.userId, UpdatePlayerAchievementsInfo);
        }

        private void ShowStatisticsGroup(bool isRadar)
        {
            // Exactly one of the radar and detail groups is visible at a time.
            m_radarGroup.SetActive(isRadar);
            m_detialGroup.SetActive(!isRadar);
        }

        private void UpdatePlayerAchievementsInfo(AchievementService.AchievementData p_data)
        {
            if (p_data == null)
            {
                return;
            }

            if (m_statsUiRoot == null)
            {
                return;
            }
            // Existing children mean the rows were already built, so a repeated reply adds no
            // duplicates.
            if (m_statsUiRoot.childCount > 0)
            {
                return;
            }
            if (m_statsUiTemplate != null)
            {
                // Each enum value except NONE becomes one row, labelled and valued by its name
                // string.
                foreach (AchievementSettings.AchievementType achiType in Enum.GetValues(typeof(AchievementSettings.AchievementType)))
                {
                    if (achiType == AchievementSettings.AchievementType.NONE)
                    {
                        // We don't show all the achievements in this list.
                        continue;
                    }
                    string achiName = achiType.ToString();

                    // The clone is created in world space and only parented afterwards, so its
                    // local position, scale and rotation are reset once it sits under the root.
                    GameObject newObj = Instantiate(m_statsUiTemplate.gameObject, Vector3.one, Quaternion.identity);
                    if (null != newObj)
                    {
                        UserProfileStatsUi newUi = newObj.GetComponent<UserProfileStatsUi>();
                        newUi.Setup(LocalizationManager.Localize(AchievementService.AchievementData.GetL10nId(achiName)), p_data.GetAchievementValue(achiName));
                        newUi.transform.SetParent(m_statsUiRoot);
                        newUi.transform.localPosition = new Vector3(0, 0, 0);
                        newUi.transform.localScale = Vector3.one;
                        newUi.transform.localRotation = UnityEngine.Quaternion.identity;
                        newObj.SetActive(true);
                    }
                }
            }

            if (null != m_tierRoot)
            {
                // Revealing the tier block here marks the whole load chain as finished.
                m_tierRoot.SetActive(true);
            }
        }

        #endregion


        // ---------------- ACTION ---------------

        #region ACTION
        public bool OnPopupClosed()
        {
            // Returning true reports to the popup manager that the close request was handled.
            OnButtonCloseClicked();
            return true;
        }

        public void OnButtonCloseClicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f);


            // The back callback runs before the window is closed.
            if (m_onBackButtonCallback != null)
            {
                m_onBackButtonCallback();
            }
            // Unity's overloaded null check catches the case where the callback has already
            // destroyed this component or its object.
            if (this != null && gameObject != null)
            {
                PopupManager.Instance.CloseWindow(gameObject);
            }
        }
        public void OnInputPlayerNameSelect()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f);
        }

        // 验证输入昵称是否有非法字符
        public void OnInputPlayerNameFocusLost()
        {
            string playerName = m_inputPlayerName.text;

            // A name with invalid characters is replaced by the local player's stored name and is
            // not sent.
            if (ChangeUserName.HasInvalidCharacters(playerName, true))
            {
                m_inputPlayerName.text = Services.Get<PlayerManager>().GetLocalPlayer(false).Name;
                return;
            }
            // 监听返回的事件
            m_gameEventListener.ListenForEvent(EGameEvents.ON_NAME_CHANGE, OnUserNameChanged);

            // 发送http请求，修改昵称
            ChangeUserName.Send(playerName);
        }
        // 发送修改昵称，名称后收到的返回数据
        private EventResult OnUserNameChanged(object evtData)
        {
            // The handler removes itself, so the listener covers only the one pending rename
            // reply.
            m_gameEventListener.StopListeningForEvent(EGameEvents.ON_NAME_CHANGE);


            // The payload is read as a success flag; on success the profile is fetched again to
            // pick up the new name.
            if (evtData != null && (bool)evtData)
            {
                // 重新请求获取玩家昵称
                GetProfile.Send();
            }

            return null;
        }

        // 玩家信息明细
        public void OnButtonDetialsClicked()
        {
            // Toggles the view: if the radar group is visible the detail group is shown, otherwise
            // the radar group is shown.
            ShowStatisticsGroup(!m_radarGroup.activeInHierarchy);
        }

        #endregion
}
