using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GarviVik.SmallWorld;
using HTTPReq = ELNONEX.HTTPRequests;
using ELNONEX.HTTPRequests;
using ELNONEX.Event;
using ELNONEX.Service;
using TMPro;
using ELNONEX.SDK;
using ELNONEX.Utils;

/// <summary>
/// One row of the player search results, with a send-request button and a challenge button.
/// </summary>
public class FriendSearchUnit : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_friendName;
    [SerializeField] private Button m_playButton;
    [SerializeField] private Button m_FriendRequestButton;
    [SerializeField] private GameObject m_onlineCheck;
    [SerializeField] private GameObject m_inMatchCheck;
    [SerializeField] private RawImage m_profileImage;
    [SerializeField] private RectTransform m_transImgExpandArrow;

    private string m_userName = string.Empty;
    private long m_userId;

    public RectTransform root;
    public RectTransform panel;
    private FriendsUiInvitePage parent;
    private EventListener m_eventListener;

    void Awake()
    {
        UIEventListener.Get(m_playButton.gameObject).onClick = OnButtonPlayClicked;
        m_FriendRequestButton.onClick.AddListener(OnButtonFriendRequestClicked);
        // Initial decides the final visibility of the request button for each user.
        m_FriendRequestButton.gameObject.SetActive(true);
    }

    public void OnDestroy()
    {
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }
    }

    public void Initial(string userName, long userId, FriendsUiInvitePage _parent)
    {
        // The listener is kept across Initial calls, so reusing the row only swaps the user id
        // that the status handler matches.
        if (m_eventListener == null)
        {
            m_eventListener = new EventListener();
            m_eventListener.ListenForEvent(EGameEvents.GAME_USER_STATUS_CHANGE, OnUserStatusChanged);
        }

        m_userId = userId;
        m_userName = userName;
        m_friendName.text = userName;
        m_playButton.interactable = true;
        m_FriendRequestButton.interactable = true;

        parent = _parent;

        // The request button is hidden once a request was sent or the player is already a friend.
        m_FriendRequestButton.gameObject.SetActive(!(Services.Get<FriendsService>().HasSentRequest(userId) || Services.Get<FriendsService>().IsFriend(userId)));

        SetOnlineRelate(Services.Get<OnlineStatusChecker>().GetUserStatus(m_userId),
                        Services.Get<OnlineStatusChecker>().GetUserAllowChallenge(m_userId));

        LoadProfileImage();
    }

    EventResult OnUserStatusChanged(System.Object evtData)
    {
        var evt = (GameEventTypes.UserStatusChanged)evtData;
        if (evt.userId != m_userId)
            return null;

        // The challenge flag comes with each status event, so the play button follows both fields.
        SetOnlineRelate(evt.status, evt.canBeChallenged);
        return null;
    }

    public long GetUserId()
    {
        return m_userId;
    }
    void LoadProfileImage()
    {
        Services.Get<ProfileImageService>().LoadFacebookProfileImageWithUserId(m_userId, OnProfileReady);

    }

    private void OnProfileReady(Texture2D profile)
    {
        if (profile == null || null == m_profileImage) return;
        m_profileImage.texture = profile;
        m_profileImage.gameObject.SetActive(true);
    }

    void OnButtonPlayClicked()
    {
        // Stays off after one click to stop a second match setup; only Initial enables it again.
        m_playButton.interactable = false;
        ManagerComponent<SoundManager>.Instance.PlaySfx((int)SFX.BUTTON_CLICK2, false, false, 0.0f, 0.5f, 1.0f);
        ManagerComponent<PopupManager>.Instance.DisableCurrentBasePage();
        ManagerComponent<MainUiManager>.Instance.ShowBottomBar();
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowCoinBtn(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBillBtn(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowUserProfileBtn(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowMiniChat(false);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowUserProfileBtn(true);

        // Wraps the searched player in a friend-list record, the type the group match screen
        // takes.
        ELNONEX.HTTPRequests.GetFriends.FriendListData u = new ELNONEX.HTTPRequests.GetFriends.FriendListData();
        u.user = new HTTPReq.GetPendingFriendRequests.FriendUserData();
        u.user.userId = m_userId;
        u.user.appDisplayName = m_userName;

        ManagerComponent<MainUiManager>.Instance.OpenGroupMatchUI();
        ManagerComponent<MainUiManager>.Instance.GroupMatchUI.AddExtraPlayerAndDefaultTo1v1(u);
    }

    public float GetHeight()
    {
        return panel.sizeDelta.y;
    }

    void OnButtonFriendRequestClicked()
    {
        // The button stays disabled after sending, whatever the answer, until Initial runs again.
        m_FriendRequestButton.interactable = false;

        // Subscribes per click and unsubscribes on the first reply, so only one reply per click is
        // handled.
        m_eventListener.ListenForEvent(EGameEvents.FRIEND_UI_FRIEND_REQUEST, OnFriendRequestCallBack);

        ELNONEX.HTTPRequests.SendFriendRequest.Send(m_userId);
        ELNONEX.Utils.Services.Get<AnalyticsManager>().OnFriendChatRequest(m_userName, true);
    }

    ELNONEX.Event.EventResult OnFriendRequestCallBack(object evtData)
    {
        m_eventListener.StopListeningForEvent(EGameEvents.FRIEND_UI_FRIEND_REQUEST);

        // The reply is read as a bool; a null or false reply shows no popup.
        if (null != evtData && (bool)evtData)
        {
            ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<OneBtnDialoguePopup>
                (
                    "Assets/Bundles/UIPrefabs/Popup/OneBtnDialoguePopup.prefab",
                    (OneBtnDialoguePopup p_popup) =>
                    {
                        p_popup.SetupTitle(ELNONEX.LocalizationManager.Localize(184));
                        p_popup.SetupDesc(string.Format(ELNONEX.LocalizationManager.Localize(185), m_userName));
                        p_popup.SetupBtnText(ELNONEX.LocalizationManager.Localize(16));
                        p_popup.SetupCallBack(
                            () =>
                            {
                                ManagerComponent<PopupManager>.Instance.CloseWindow(p_popup.gameObject);
                            }
                        );
                    },
                    false,
                    "ui_prefabs",
                    true,
                    false,
                    false
                );

        }

        return null;
    }

    void SetOnlineRelate(OnlineStatusChecker.UserStatus status, bool challenge)
    {
        if (m_onlineCheck != null)
        {
            m_onlineCheck.SetActive(!(status == OnlineStatusChecker.UserStatus.Offline));
        }
        if (m_inMatchCheck != null)
        {
            m_inMatchCheck.SetActive(status == OnlineStatusChecker.UserStatus.InMatch);
        }
        if (m_playButton != null)
        {
            // Play is offered only if the player allows challenges and is plainly Online, not in a
            // match.
            m_playButton.gameObject.SetActive(challenge && status == OnlineStatusChecker.UserStatus.Online);
        }
    }
}
