/*
 * Runs a tabbed social screen. Awake instantiates one page per prefab under pageAnchor, wires each
 * tab button to OnTab by index, and positions and fills the friend-request and chat badges. It
 * also subscribes to friend, chat and chat-circle events that keep the badges and the selected tab
 * current. OnTab shows one page and highlights its tab, so tabs, tabsText, tabsDownBar and pages
 * are parallel arrays read by the same index. OnEnable and OnDisable push paired events and
 * bottom-bar changes to the rest of the UI, and a first-visit prompt can lead into the player-name
 * editor.
 */
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.RB.Data;
using ELNONEX.UI;
using ELNONEX.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SocialUI : MonoBehaviour
{

    /// <summary>
    /// Each instance is stored into pages at the same index, replacing whatever the inspector put
    /// there, so pages must be at least as long as prefabs.
    /// </summary>
    [SerializeField] private GameObject[] prefabs;
    [SerializeField] private Button[] tabs;
    [SerializeField] private TextMeshProUGUI[] tabsText;
    [SerializeField] private Image[] tabsDownBar;
    [SerializeField] private GameObject[] pages;
    [SerializeField] private Transform pageAnchor;
    [SerializeField]private RectTransform FriendNotifIconAnchor;
    [SerializeField] private GameObject FriendNotifIconImage;
    [SerializeField] private RectTransform FriendNotifIconImageTrans;
    [SerializeField] private TextMeshProUGUI numOfFriendNotification;

    [SerializeField] private RectTransform ChatNotifIconAnchor;
    [SerializeField] private GameObject ChatNotifIcon;
    [SerializeField] private RectTransform ChatNotifIconImageTrans;
    [SerializeField] private TextMeshProUGUI textChatNotif;

    [SerializeField] private GameObject editNameMessagePanel;

    [SerializeField] private ScBtnEffect m_btnEffect;
    public UserProfileUI profile=null ;

    GameEventListener m_gameEventListener = null;

    /// <summary>
    /// Text colour of the selected tab. Every other tab's text is set to white.
    /// </summary>
    Color ClickedColor = new Color(1.0f, 0.84313726f, 0.25490198f);

    private void Awake()
    {
        for (int i = 0; i < prefabs.Length; i++)
        {
            GameObject page = Instantiate(prefabs[i]);
            Transform pageTransform = page.transform;
            pageTransform.SetParent(pageAnchor, false);
            pages[i] = page;
            // Pages start inactive, so none is visible until OnTab selects one.
            pages[i].SetActive(false);
        }
        // The third page is expected to carry UserProfileUI. profile is null if it doesn't.
        profile = pages[2].GetComponent<UserProfileUI>();

        SetupButtonClicked(); //Add Listerner to tabs
        if (FriendNotifIconImageTrans != null)
        {
            // The anchor's local offset is added once, here, on top of the badge's own anchored
            // position.
            FriendNotifIconImageTrans.anchoredPosition += new Vector2(FriendNotifIconAnchor.localPosition.x, FriendNotifIconAnchor.localPosition.y);
        }
        if (ChatNotifIconImageTrans != null)
        {
            ChatNotifIconImageTrans.anchoredPosition += new Vector2(ChatNotifIconAnchor.localPosition.x, ChatNotifIconAnchor.localPosition.y);
        }

        // Badges are filled only when FriendsService is registered. Otherwise they keep their
        // prefab state until Network_GotFriendNotif arrives.
        if (Services.Has<FriendsService>() )
        {
            if (FriendNotifIconImage != null)
                FriendNotifIconImage.SetActive(Services.Get<FriendsService>().HasRequest());

            if ((numOfFriendNotification != null) && FriendNotifIconImage.activeSelf)
            {
                numOfFriendNotification.text = Services.Get<FriendsService>().NumOfFriendRequest().ToString();
            }
        }
        m_gameEventListener = new GameEventListener();
        m_gameEventListener.ListenForEvent(EGameEvents.Network_GotFriendNotif, OnFriendNotifUpdate);
        m_gameEventListener.ListenForEvent(EGameEvents.UI_PlayerChatCircle, SwitchToChatPage);
        m_gameEventListener.ListenForEvent(EGameEvents.Chat_NotifUpdate, OnChatNotifUpdate);
        MainUiManager mainUIMgr = ManagerComponent<MainUiManager>.Instance;
        // Resets the bottom bar's social tab index to 0 each time this screen is built.
        mainUIMgr.m_BottomTabBar.SocialUITab = 0;

        UIEventListener.Get(GameObjectUtils.FindChildByPath(this.gameObject, "Title/Back Button")).onClick = delegate
        {
            // The back button asks the main UI to step back a tab rather than closing this object
            // itself.
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_StepBackTab, null);
        };
        UpdateChatNotifIcon();
    }

    private EventResult OnFriendNotifUpdate(object args)
    {
        if (FriendNotifIconImage != null)
        {
            FriendNotifIconImage.SetActive(Services.Get<FriendsService>().HasRequest());
        }
        if ((numOfFriendNotification != null) && FriendNotifIconImage.activeSelf)
        {
            numOfFriendNotification.text = Services.Get<FriendsService>().NumOfFriendRequest().ToString();
        }

        return null;
    }

    EventResult OnChatNotifUpdate(object args)
    {
        UpdateChatNotifIcon();
        return null;
    }

    private void OnEnable()
    {
        var eventMgr = Services.Get<EventManager>();
        // OnDisable sends PageAlternative and GarageOn with the opposite values and hides the back
        // button. The other bottom-bar changes made here are not reverted there.
        eventMgr.SendEvent(EGameEvents.UI_PageAlternative, false);
        eventMgr.SendEvent(EGameEvents.UI_GarageOn, true);
        eventMgr.SendEvent(EGameEvents.UI_ChangeHangerMessage, true);
        var mainUIMgr = ManagerComponent<MainUiManager>.Instance;
        mainUIMgr.m_BottomTabBar.ShowBackButton(true);
        mainUIMgr.m_BottomTabBar.ShowGarageButton(false);
        mainUIMgr.m_BottomTabBar.ShowTrainingButton(false);
        mainUIMgr.m_BottomTabBar.OnSettingScreenOpened = null;
        mainUIMgr.m_BottomTabBar.OnSettingScreenClosed = null;

        // When the display name was auto-assigned, the name prompt is shown and the hangar message
        // is turned off. ShowEditPlayerNameWindow turns the message back on after the profile
        // reloads.
        if(Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().autoAppDisplayName)
        {
            if (editNameMessagePanel != null)
            {
                editNameMessagePanel.SetActive(true);
            }
            eventMgr.SendEvent(EGameEvents.UI_ChangeHangerMessage, false);
        }
    }

    private void OnDisable()
    {
        var eventMgr = Services.Get<EventManager>();
        eventMgr.SendEvent(EGameEvents.UI_PageAlternative, true);
        eventMgr.SendEvent(EGameEvents.UI_GarageOn, false);
        var mainUIMgr = ManagerComponent<MainUiManager>.Instance;
        mainUIMgr.m_BottomTabBar.ShowBackButton(false);
    }

    void SetupButtonClicked()
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            // Copies the loop index so each lambda captures its own value. Capturing i directly
            // would give every tab the final loop value.
            int index = i;
            tabs[i].onClick.AddListener(() => OnTabClicked(index));
        }
    }

    public void OnTabClicked(int clickIndex)
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false);
        OnTab(clickIndex);
    }

    public void OnTab(int clickIndex)
    {
        bool clicked = false;
        for (int i = 0; i < tabs.Length; i++)
        {
            // With clickIndex in range, exactly one page is active. An out-of-range index
            // deactivates them all.
            clicked = (i == clickIndex);
            tabsText[i].color = (clicked) ? ClickedColor : Color.white;
            tabsDownBar[i].enabled = clicked;
            pages[i].SetActive(clicked);
        }
    }

    private void OnDestroy()
    {
        if (m_gameEventListener != null)
        {
            m_gameEventListener.Destroy();
            m_gameEventListener = null;
        }
    }

    private EventResult SwitchToChatPage(object p_arg)
    {
        // The chat-circle event always selects tab 0.
        OnTab(0);
        return null;
    }

    public bool IsShowingFtue()
    {
        ChatUI chatUI = null;
        for (int i = 0; i < pages.Length; i++)
        {
            // Only the first page with a ChatUI answers. The method returns false when no page has
            // one.
            chatUI = pages[i].GetComponent<ChatUI>();
            if (chatUI != null)
            {
                return chatUI.IsFtueShowing();
            }
        }
        return false;

    }

    public void OnCloseChallengeFTUEClicked()
    {
        ChatUI chatUI = null;
        for (int i = 0; i < pages.Length; i++)
        {
            // Unlike the other two helpers, this notifies every page that has a ChatUI.
            chatUI = pages[i].GetComponent<ChatUI>();
            if (chatUI != null)
            {
                chatUI.OnButtonCloseChallengeFTUEClicked();
            }
        }
    }

    public void EnableChatFtueOnTop(bool p_enable)
    {
        ChatUI chatUI = null;
        for (int i = 0; i < pages.Length; i++)
        {
            chatUI = pages[i].GetComponent<ChatUI>();
            if (chatUI != null)
            {
                chatUI.EnableFtueEnable(p_enable);
                break;
            }
        }
    }

    void UpdateChatNotifIcon()
    {
        // The badge appears for any positive total and always reads "!" rather than the count.
        ChatNotifIcon.SetActive(Services.Get<ChatManager>().GetTotalNotifCount() > 0);
        textChatNotif.text = "!";
    }

    public void OnMessageOkBtnClick()
    {
        if (editNameMessagePanel != null)
        {
            editNameMessagePanel.SetActive(false);
        }

        // Without an effect component, the editor opens at once. With one, clicks are ignored
        // while the effect plays and the editor opens when it ends.
        if (null == m_btnEffect)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false);
            ShowEditPlayerNameWindow();
            return;
        }

        if(!m_btnEffect.m_IsShowing)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false);
            m_btnEffect.RegisterCb(() =>
            {
                ShowEditPlayerNameWindow();
            });
            m_btnEffect.ShowEffect();
        }
    }

    void ShowEditPlayerNameWindow()
    {
        ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<EditPlayerNameUI>("Assets/Bundles/UIPrefabs/EditPlayerNameUI.prefab", delegate(EditPlayerNameUI p_popupIn)
        {
            p_popupIn.OnOkClickedCallback = () =>
            {
                // After OK, the loading window stays up until the next Network_GotProfile. The
                // handler removes itself, so only the first profile reply closes the loading
                // window and restores the hangar message.
                m_gameEventListener.ListenForEvent(EGameEvents.Network_GotProfile, (object eventData) =>
                {
                    ManagerComponent<MainUiManager>.Instance.ShowLoadingWindow(false);
                    m_gameEventListener.StopListeningForEvent(EGameEvents.Network_GotProfile);
                    Services.Get<EventManager>().SendEvent(EGameEvents.UI_ChangeHangerMessage, true);
                    return null;
                });
                ManagerComponent<MainUiManager>.Instance.ShowLoadingWindow(true);
            };
        },
        false,
        "ui_prefabs",
        true,
        false,
        false);
    }
}
