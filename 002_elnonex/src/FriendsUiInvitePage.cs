/*
 * Runs the friends invite page, which switches between a panel of invite buttons and a list of
 * player search results. Invite buttons play a click sound and then hand off to the Facebook
 * manager, to the mail or SMS app through Application.OpenURL, to a QR code popup or to the
 * achievements view. A search is started through a button effect whose callback sends the trimmed
 * query. The answer comes back as a FriendSearchComplete event, which rebuilds rows from a prefab,
 * stacked top to bottom under m_playerListRoot. Reset destroys those rows on each new result and
 * when the page is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Tasks;
using RI.Nakama;
using ELNONEX.SDK;
using ELNONEX.HTTPRequests;
using ELNONEX.Service;
using ELNONEX.Utils;
using System;

public class FriendsUiInvitePage : MonoBehaviour
{
    [SerializeField]
    private GameObject m_buttonAchievement;
    [SerializeField]
    private Image m_imageAchievement;
    [SerializeField]
    private GameObject m_fbBtn;
    [SerializeField]
    private GameObject m_fbInvitePlayBtn;

    [SerializeField]
    private GameObject m_singleFriendTemplate;
    [SerializeField]
    private TMPro.TextMeshProUGUI m_searchInputText;

    [SerializeField]
    private GameObject m_buttonsObject;
    [SerializeField]
    private GameObject m_playerObject;
    [SerializeField]
    private RectTransform m_playerListRoot;
    [SerializeField]
    private GameObject m_playerUnitPrefab;

    [SerializeField]
    private ScBtnEffect m_searchBtnEffect;


    /// <summary>
    /// Registered once in Awake and released in OnDestroy, so it is not tied to the enable/disable
    /// cycle.
    /// </summary>
    private GameEventListener m_gameEventListener = null;
    /// <summary>
    /// Holds every instantiated row object for Reset to destroy; listPlayerUnits holds the matching
    /// components in the same order.
    /// </summary>
    private List<GameObject> listGO = new List<GameObject>();
    private List<FriendSearchUnit> listPlayerUnits = new List<FriendSearchUnit>();
    /// <summary>
    /// Vertical gap in UI units added below each row when stacking results.
    /// </summary>
    float cellPaddingSize = 3f; 

    /// <summary>
    /// Caps how many result entries are examined, not how many rows appear: null entries and the
    /// local player still count toward the 30.
    /// </summary>
    int maxSearchNumber = 30;

    private FaceBookManager _facebookManager;

    private void Awake()
    {
        // Fetched in Awake because OnEnable and OnDisable subscribe and unsubscribe on it.
        _facebookManager = ServiceLocator<FaceBookManager>.Instance;

        m_gameEventListener = new GameEventListener();
        m_gameEventListener.ListenForEvent(EGameEvents.FriendSearchComplete, OnSearchPlayersComplete);
    }

    private void OnDestroy()
    {
        if (m_gameEventListener != null)
        {
            m_gameEventListener.Destroy();
            m_gameEventListener = null;
        }
    }

    private void OnEnable()
    {
        Services.Get<EventManager>().SendEvent(GameEvents.FriendShowTextStatus, new GameEventTypes.FriendShowTextStatus
        {
            show = false
        });
        // Applies the current login state at once, then subscribes for later icon updates;
        // OnDisable removes the same handler, so repeated enable cycles do not stack
        // subscriptions.
        OnLoginCallback();

        _facebookManager.UpdateIconCallback += OnLoginCallback;

        // Each opening starts on the invite buttons rather than on an earlier search result.
        ShowSearchResult(false);

        // achievement
        m_buttonAchievement.SetActive(ManagerComponent<SocialManager>.Instance.IsAuthenticated());
        m_imageAchievement.sprite = Services.Get<ResourceManager>().LoadSprite("icon_google_play", "UIAtlas");
    }

    private void OnDisable()
    {
        _facebookManager.UpdateIconCallback -= OnLoginCallback;
        Reset();
    }
    /// <summary>
    /// Only moves to the logged-in layout and never shows the login button again;
    /// OnApplicationPause sets both states when the app resumes.
    /// </summary>
    private void OnLoginCallback()
    {
        if(_facebookManager.IsLoggedIn)
        {
            m_fbBtn.SetActive(false);
            m_fbInvitePlayBtn.SetActive(true);
        }
    }

    private void OnApplicationPause(bool p_pause)
    {
        // On resume (p_pause false), both buttons are set from the login state, which covers a
        // login finished or dropped while the app was in the background.
        if (!p_pause)
        {
            bool bIsLogin = _facebookManager.IsLoggedIn;
            m_fbBtn.SetActive(!bIsLogin );
            m_fbInvitePlayBtn.SetActive(bIsLogin);
        }
    }

    public void OnFbBtnClick()
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx(SfxType.ButtonClickMidd, false, false, 0.0f, 0.5f, 1f);

        if ( _facebookManager == null )
            return;

        _facebookManager.LoginFb();
    }

    public void OnFbInvitePlayClick()
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx(SfxType.ButtonClickMidd, false, false, 0.0f, 0.5f, 1f);

        if (null != _facebookManager)
        {
            _facebookManager.ShowInviteFbFriendsWin();
            Services.Get<AnalyticsManager>().OnInviteByFB();
        }
    }

    public void OnGpBtnClick()
    {
    }

    public void OnEmailBtnClick()
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx(SfxType.ButtonClickMidd, false, false, 0.0f, 0.5f, 1f);

        // The empty recipient opens a mailto link with no address, so the user picks one in the
        // mail app.
        OnSendEmailOkClick(string.Empty);

        Services.Get<AnalyticsManager>().OnInviteByEmail();
    }

    public void OnSmsBtnClick()
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx(SfxType.ButtonClickMidd, false, false, 0.0f, 0.5f, 1f);

        // The empty number leaves the SMS recipient for the user to fill in.
        OnSendSmsOkClick(string.Empty);

        Services.Get<AnalyticsManager>().OnInviteBySMS();
    }

    public void OnQRBtnClick()
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx(SfxType.ButtonClickMidd, false, false, 0.0f, 0.5f, 1f);

        ManagerComponent<PopupManager>.Instance.LoadFromResThenShowPopup<QRCodeUI>("Assets/Bundles/UIPrefabs/Popup/QRCodeUI.prefab", null, "ui_prefabs", false);
    }

    public void OnButtonAchievementClick()
    {
        ManagerComponent<SocialManager>.Instance.ShowAchievements();
    }

    public void OnButtonDiscordClick()
    {
        Application.OpenURL("https://discordapp.com/channels/277489588069597184/297529071305490433");
        ManagerComponent<SoundManager>.Instance.PlaySfx(SfxType.ButtonClickMidd, false, false, 0.0f, 0.5f, 1f);
    }

    private void OnSendEmailOkClick(string p_str)
    {
        string to = p_str;
        // Subject and body are escaped so that spaces, line breaks and reserved characters survive
        // inside the mailto query string.
        string sbj = SettingScreen.MyEscapeURL(LocalizationManager.Localize(Localize.INVITE_EMAIL_TITLE));
        string body = SettingScreen.MyEscapeURL(LocalizationManager.Localize(Localize.INVITE_EMAIL_DESC) + " \n https://goo.gl/Z0BNCr");
        Application.OpenURL("mailto:" + to + "?subject=" + sbj + "&body=" + body);
    }

    private void OnSendSmsOkClick(string p_str)
    {
        // The SMS body is escaped, like the e-mail fields.
        string body = SettingScreen.MyEscapeURL(LocalizationManager.Localize(Localize.INVITE_EMAIL_TITLE) + " https://goo.gl/Z0BNCr");
        Application.OpenURL("sms:" + p_str + "?body=" + body);
    }

    public void OnSearchBtnClick()
    {
        // Clicks are ignored while the effect is still playing, so each effect run queues at most
        // one search.
        if (m_searchBtnEffect.m_IsShowing == false)
        {
            m_searchBtnEffect.RegisterCb(() => { 
                // The text is checked after removing U+200B zero-width spaces and trimming, so a
                // field that only looks empty sends nothing; " bob" followed by U+200B is sent as
                // "bob".
                if (m_searchInputText.text.Replace("\u200B", string.Empty).Trim().Length > 0)
                {
                    QueryPlayers.Send(m_searchInputText.text.Replace("\u200B", string.Empty).Trim());
                }
            }
            );
            m_searchBtnEffect.ShowEffect();
        }
    }

    private EventResult OnSearchPlayersComplete(object args)
    {
        // Earlier rows are removed first, so results do not pile up across searches.
        Reset();

        // Any payload that is not this array type gives null: no rows are built, but the result
        // panel is still shown, empty.
        GetOnlineStatus.UserAccessTimeData[] playerDatas = args as GetOnlineStatus.UserAccessTimeData[];
        if (playerDatas != null)
        {
            // Entries are prepared in place. Null entries, and entries without match data, are
            // logged and skipped here but are still passed to CreatePlayersList, which filters out
            // only nulls and the local player.
            foreach (GetOnlineStatus.UserAccessTimeData playerData in playerDatas)
            {
                if (playerData == null)
                {
                    RiDebug.LogWarning("Access Time is null!");
                    continue;
                }
                playerData.CalculateStatus();

                GetOnlineStatus.InMatchData data = playerData.data;
                if (data == null)
                {
                    RiDebug.LogWarning("in match data is null!");
                    continue;
                }
                playerData.data.PostProcess();
            }
            CreatePlayersList(playerDatas);
        }
        ShowSearchResult(true);
        return null;
    }

    private void CreatePlayersList(GetOnlineStatus.UserAccessTimeData[] playerDataList)
    {
        if (playerDataList == null)
        {
            return;
        }

        LocalPlayerCtrl LocalPlayerCtrl = Services.Get<PlayerManager>().GetLocalPlayer();
        if (LocalPlayerCtrl == null)
        {
            return;
        }

        // Running offset: each row is placed at its negative value, and the offset then grows by
        // the row's height plus the padding.
        float fCurr = 0f;
        m_playerListRoot.sizeDelta = new Vector2(m_playerListRoot.sizeDelta.x, 0f);
        if (playerDataList != null)
        {
            for (int i = 0; i < playerDataList.Length && i < maxSearchNumber; i++)
            {
                GetOnlineStatus.UserAccessTimeData data = playerDataList[i];

                if (data == null || data.userId == LocalPlayerCtrl.UserId)
                    continue;

                FriendSearchUnit unit = CreatePlayer(data.appDisplayName, data.userId);
                listPlayerUnits.Add(unit);

                // With two rows 80 high, they land at y 0 and y -83, and the root becomes 166 high
                // so that scrolling covers both.
                unit.root.anchoredPosition = new Vector2(unit.root.anchoredPosition.x, -fCurr);

                fCurr += unit.GetHeight() + cellPaddingSize;

            }
            Vector2 sizeDelta = m_playerListRoot.sizeDelta;
            sizeDelta.y = fCurr;
            m_playerListRoot.sizeDelta = sizeDelta;
        }

    }

    private FriendSearchUnit CreatePlayer(string userName, long userId)
    {
        // The row is created unparented and attached with worldPositionStays false, so it takes
        // the list root's local space; scale and rotation are then reset to identity.
        GameObject GO = UnityEngine.Object.Instantiate(m_playerUnitPrefab);
        ApplyShader.ReassignShader(GO);
        GO.transform.SetParent(m_playerListRoot, false);
        GO.transform.localScale = Vector3.one;
        GO.transform.localRotation = Quaternion.identity;

        listGO.Add(GO);

        FriendSearchUnit unit = GO.GetComponent<FriendSearchUnit>();
        // Passing this page lets the row call back into it.
        unit.Initial(userName, userId, this);
        unit.root.anchoredPosition = Vector2.zero;

        return unit;
    }

    private void ShowSearchResult(bool value)
    {
        // The buttons panel and the results panel are always shown one at a time.
        m_buttonsObject.SetActive(!value);
        m_playerObject.SetActive(value);
    }

    private void Reset()
    {
        // Destroy takes effect at the end of the frame, while both lists are cleared at once so
        // new rows can be added straight away.
        for (int i = 0; i < listGO.Count; i++)
        {
            UnityEngine.Object.Destroy(listGO[i]);
        }
        listGO.Clear();
        listPlayerUnits.Clear();
    }
}
