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
using ELNONEX.Utils;
/// <summary>
/// One row of the friends list that expands to show unfriend and private chat and offers a
/// challenge when the friend is online.
/// </summary>
public class FriendUnit : MonoBehaviour
{
    [SerializeField] private HeadIconUI m_headIconUI;
    [SerializeField] private TextMeshProUGUI m_friendName;
    [SerializeField] private Button m_playButton;
    [SerializeField] private ScBtnEffect m_playBtnEffect;
    [SerializeField] private Button m_unfriendButton;
    [SerializeField] private ScBtnEffect m_unFriendBtnEffect;
    [SerializeField] private Button m_privateChatButton;
    [SerializeField] private ScBtnEffect m_privateChatBtnEffect;
    [SerializeField] private GameObject m_onlineCheck;
    [SerializeField] private GameObject m_inMatchCheck;
    [SerializeField] private UnityEngine.RectTransform m_transImgExpandArrow;

    public HTTPReq.GetFriends.FriendListData srcData;
    public RectTransform root;
    public RectTransform panel;

    FriendsUiListPage parent;
    bool isExpand = false;

    GameObject tempWindow;

    private OnlineStatusChecker.UserStatus m_currentStatus;
    public OnlineStatusChecker.UserStatus GetStatus()
    {
        return m_currentStatus;
    }

    void Awake()
    {
        UIEventListener.Get(m_playButton.gameObject).onClick = OnButtonPlayClicked;
        // Clicking anywhere on the panel toggles the expanded state.
        PointerEventTrigger.Get(panel.gameObject).OnClick = ExpandOrUnexpand;
        m_unfriendButton.onClick.AddListener(OnButtonUnfriendClicked);
        m_privateChatButton.onClick.AddListener(OnButtonPrivateChatClicked);

        // Rows start collapsed with every action button hidden until status and expansion show
        // them.
        m_unfriendButton.gameObject.SetActive(false);
        m_privateChatButton.gameObject.SetActive(false);

        m_playButton.gameObject.SetActive(false);
    }

    private EventListener m_eventListener;
    public void Initial(HTTPReq.GetFriends.FriendListData data, FriendsUiListPage _parent)
    {
        srcData = data;
        m_friendName.text = srcData.user.appDisplayName;
        m_playButton.interactable = true;

        parent = _parent;

        LoadProfileImage();

        // Initial can be called again on the same row, so the old listener goes first to keep one
        // status handler.
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
        }
        m_eventListener = new EventListener();
        m_eventListener.ListenForEvent(EGameEvents.GAME_USER_STATUS_CHANGE, OnUserStatusChanged);

        SetOnlineCheckMark(Services.Get<OnlineStatusChecker>().GetUserStatus(srcData.user.userId));
    }

    EventResult OnUserStatusChanged(System.Object evtData)
    {
        var evt = (GameEventTypes.UserStatusChanged)evtData;
        if (evt.userId == srcData.user.userId)
            SetOnlineCheckMark(evt.status);
        return null;
    }

    public void OnDestroy()
    {
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }
    }

    void LoadProfileImage()
    {
        m_headIconUI.Initial(srcData.user.userId);
    }

    void OnButtonPlayClicked()
    {
        // Each action waits for its button effect to finish; clicks while it is showing are
        // ignored.
        if (m_playBtnEffect.m_IsShowing == false)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx((int)SFX.BUTTON_CLICK2);
            m_playBtnEffect.RegisterCb(
                () =>
                {
                    ManagerComponent<PopupManager>.Instance.DisableCurrentBasePage();
                    ManagerComponent<MainUiManager>.Instance.ShowBottomBar();
                    ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowCoinBtn(true);
                    ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBillBtn(true);
                    ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowUserProfileBtn(true);
                    ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowMiniChat(false);
                    // The profile button is turned on and then off again, so it ends hidden for
                    // this flow.
                    ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowUserProfileBtn(false);

                    ManagerComponent<MainUiManager>.Instance.OpenGroupMatchUI();
                    ManagerComponent<MainUiManager>.Instance.GroupMatchUI.AddExtraPlayerAndDefaultTo1v1(srcData);
                }
            );
            m_playBtnEffect.ShowEffect();
        }
    }

    public float GetHeight()
    {
        return panel.sizeDelta.y;
    }

    void OnButtonUnfriendClicked()
    {
        if (false == m_unFriendBtnEffect.m_IsShowing)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx((int)SFX.BUTTON_CLICK4);
            m_unFriendBtnEffect.RegisterCb(
                () =>
                {
                    ManagerComponent<PopupManager>.Instance.LoadDialogTwoButtonBox(delegate (TwoBtnDialoguePopup p_popup)
                                                                                   {
                                                                                       p_popup.SetTitleText(ELNONEX.LocalizationManager.Localize(LocalizationID.FRIEND_UI_UNFRIEND_POPUP_TITLE));
                                                                                       p_popup.SetBodyText(string.Format(ELNONEX.LocalizationManager.Localize(LocalizationID.FRIEND_UI_UNFRIEND_POPUP_CONTENT), srcData.user.appDisplayName));
                                                                                       p_popup.SetLeftBtnText(ELNONEX.LocalizationManager.Localize(LocalizationID.COMMON_BTN_NO));
                                                                                       p_popup.SetRightBtnText(ELNONEX.LocalizationManager.Localize(LocalizationID.COMMON_BTN_YES));
                                                                                       p_popup.SetRightBtnCb(
                                                                                           () =>
                                                                                           {
                                                                                               // call remove friend
                                                                                               Services.Get<FriendsService>().RemoveFriend(srcData.user.userId, null);
                                                                                               parent.RemoveUnit(this);
                                                                                           }
                                                                                       );
                                                                                   },
                                                                                   false
                                                                                  );
                }
            );
            m_unFriendBtnEffect.ShowEffect();
        }
    }

    void OnButtonPrivateChatClicked()
    {
        if (false == m_privateChatBtnEffect.m_IsShowing)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx((int)SFX.BUTTON_CLICK4);
            m_privateChatBtnEffect.RegisterCb(
                () =>
                {
                    RiDebug.Log("Try to create group chat with ID : " + srcData.user.userId);
                    Services.Get<EventManager>().SendEvent(EGameEvents.FRIEND_UI_CLOSE, null);
                    // Chat opens half a second after the friends screen is asked to close, so the
                    // two steps do not overlap.
                    Services.Get<ELNONEX.TimerManager>().Schedule(0.5f, delegate (ELNONEX.Timer p_timer)
                    {
                        Services.Get<EventManager>().SendEvent(573, (System.Object)srcData.user.userId);
                    });
                }
            );
            m_privateChatBtnEffect.ShowEffect();
        }
    }

    void ExpandOrUnexpand()
    {
        if (isExpand)
            Unexpand();
        else
        {
            Expand();
            // Only expanding is broadcast, so other rows can collapse and keep one row open.
            Services.Get<EventManager>().SendEvent(EGameEvents.FRIEND_UI_ITEM_EXPAND, this);
        }
    }

    public bool CheckExpanded()
    {
        return isExpand;
    }

    void Expand()
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx((int)SFX.BUTTON_CLICK5);
        m_transImgExpandArrow.localEulerAngles = Vector3.forward * 180;

        m_unfriendButton.gameObject.SetActive(true);
        m_privateChatButton.gameObject.SetActive(true);

        // Expanded rows are 250 high and collapsed rows 145; the page relays out after each
        // change.
        panel.sizeDelta = new Vector2(panel.sizeDelta.x, 250);

        // The page relays out before the flag is set, so during that call this row still reports
        // its old state.
        parent.ResetPosition();

        isExpand = true;
    }

    public void Unexpand()
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx((int)SFX.BUTTON_CLICK5);
        m_transImgExpandArrow.localEulerAngles = Vector3.zero;

        m_unfriendButton.gameObject.SetActive(false);
        m_privateChatButton.gameObject.SetActive(false);

        panel.sizeDelta = new Vector2(panel.sizeDelta.x, 145);

        parent.ResetPosition();

        isExpand = false;
    }

    public void SetOnlineCheckMark(OnlineStatusChecker.UserStatus status)
    {
        if (m_onlineCheck != null)
        {
            m_onlineCheck.SetActive(!(status == OnlineStatusChecker.UserStatus.Offline));
            // The play button follows status only when an online mark is set, and shows only for
            // Online.
            m_playButton.gameObject.SetActive(status == OnlineStatusChecker.UserStatus.Online);
        }
        if (m_inMatchCheck != null)
        {
            m_inMatchCheck.SetActive(status == OnlineStatusChecker.UserStatus.InMatch);
        }

        m_currentStatus = status;
    }

    /// <summary>
    /// Overrides play visibility from the challenge setting, and the local player's own row never
    /// shows it.
    /// </summary>
    public void SetDisableAllowChallenge(bool p_disableChallenge)
    {
        if (null != m_playButton)
        {
            m_playButton.gameObject.SetActive(!p_disableChallenge);

            if (srcData.user.userId == Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().UserId)
            {
                m_playButton.gameObject.SetActive(false);
            }
        }
    }
}
