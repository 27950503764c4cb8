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
/// One row of the request list, holding the sender id and showing their online mark.
/// </summary>
public class FriendRequestUnit : MonoBehaviour 
{
    [SerializeField] private TextMeshProUGUI m_requestName;
    [SerializeField] private GameObject m_yesButton;
    [SerializeField] private GameObject m_noButton;
    [SerializeField] private GameObject m_onlineCheck;

    [SerializeField] private ScBtnEffect m_yesBtnEffect;
    [SerializeField] private ScBtnEffect m_noBtnEffect;

    FriendRequest m_root;
    long m_userId;
    private EventListener m_eventListener;
    private OnlineStatusChecker.UserStatus m_currentStatus;
    /// <summary>
    /// Hides the status text each time a row becomes active.
    /// </summary>
    void OnEnable()
    {
        ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GAME_FRIEND_SHOW_TEXT_STATUS,
                                                       new GameEventTypes.FriendShowTextStatus()
                                                       {
                                                           show = false,
                                                       }
                                                      );
    }

    public void Initial(FriendRequest root, long userId, string name)
    {
        m_root = root;
        m_userId = userId;
        m_requestName.text = name;

        // Initial can run more than once on a row, so the old listener is dropped to avoid two
        // status handlers.
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
        }
        m_eventListener = new EventListener();
        m_eventListener.ListenForEvent(EGameEvents.GAME_USER_STATUS_CHANGE, OnUserStatusChanged);

        SetOnlineCheckMark(Services.Get<OnlineStatusChecker>().GetUserStatus(m_userId));
    }

    public void OnYesBtnClicked()
    {
        // Without a button effect the answer goes out at once; with one it waits for the effect's
        // callback.
        if (null == m_yesBtnEffect)
        {
            ELNONEX.HTTPRequests.RespondToFriendRequest.Send(m_userId, true);
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GAME_CHAT_STROY_REOPEN, m_userId);
            return;
        }

        // A click while the effect is showing is ignored, so one press sends at most one answer.
        if (false == m_yesBtnEffect.m_IsShowing)
        {
            m_yesBtnEffect.RegisterCb(
                () =>
                {
                    ELNONEX.HTTPRequests.RespondToFriendRequest.Send(m_userId, true);
                    ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GAME_CHAT_STROY_REOPEN, m_userId);
                }
            );
            m_yesBtnEffect.ShowEffect();
        }
    }

    public void OnNoBtnClicked()
    {
        if (null == m_noBtnEffect)
        {
            ELNONEX.HTTPRequests.RespondToFriendRequest.Send(m_userId, false);
            return;
        }

        if (false == m_noBtnEffect.m_IsShowing)
        {
            m_noBtnEffect.RegisterCb(
                () =>
                {
                    ELNONEX.HTTPRequests.RespondToFriendRequest.Send(m_userId, false);
                }
            );
            m_noBtnEffect.ShowEffect();
        }
    }

    public OnlineStatusChecker.UserStatus GetStatus()
    {
        return m_currentStatus;
    }

    void SetOnlineCheckMark(OnlineStatusChecker.UserStatus status)
    {
        if (m_onlineCheck != null)
        {
            // Any status other than Offline counts as online here, in-match included.
            m_onlineCheck.SetActive(!(status == OnlineStatusChecker.UserStatus.Offline));
        }

        m_currentStatus = status;
    }

    EventResult OnUserStatusChanged(System.Object evtData)
    {
        var evt = (GameEventTypes.UserStatusChanged)evtData;
        if (evt.userId == m_userId)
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
}
