/*
 * Shows an incoming NewsCenter request (friend requests and any other type routed here) with the
 * sender's picture, name, level and tournament rank. Accept, Reject and Close become accept and
 * reject events on the game event bus. Setup fills the name and level from PlayerManager's cached
 * profile and starts a leaderboard query; the rank image and the loading overlay wait for the
 * Network_GotEventsByPlayers reply. Each click handler disables its button and clears its handler
 * after one press, and SetVisible(true) restores both.
 */
using ELNONEX;
using ELNONEX.Event;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;
using static ELNONEX.HTTPRequests.GetProfile;
using ELNONEX.RB.Data;

public class NewsCenterFriendRequestUI : MonoBehaviour
{
    [SerializeField] private GameObject m_loadingUI = null;
    [SerializeField] private ProfileImageView m_profileImageView = null;
    [SerializeField] private Text m_textName = null;
    [SerializeField] private Text m_textLevel = null;
    [SerializeField] private Image m_imageRank = null;
    [SerializeField] private Button m_buttonAccept = null;
    [SerializeField] private Button m_buttonReject = null;
    [SerializeField] private Button m_buttonClose = null;

    /// <summary>
    /// Set by Setup and cleared by SetVisible(false); it is the payload of the accept and reject
    /// events.
    /// </summary>
    private GameEventTypes.FriendRequest m_friendRequest = null;
    private GameEventListener m_eventListener = null;

    #region Monobehaviour Methods
    private void Awake()
    {
        m_eventListener = new GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.NewsCenter_ForceDismiss, OnForceDismiss);
        m_eventListener.ListenForEvent(EGameEvents.Network_GotEventsByPlayers, OnGotEventsByPlayers);
        UIEventListener.Get(m_buttonAccept.gameObject).onClick = OnButtonAcceptClicked;
        UIEventListener.Get(m_buttonReject.gameObject).onClick = OnButtonRejectClicked;
        UIEventListener.Get(m_buttonClose.gameObject).onClick = OnButtonRejectClicked;
        // Starts hidden, which also clears any request.
        SetVisible(false);
    }

    void OnDestroy()
    {
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }
    }
    #endregion

    #region public API
    public void Setup(GameEventTypes.NewsCenterRequestBase requestBase)
    {
        m_loadingUI.SetActive(true);
        // The cast throws InvalidCastException for a request that is not a FriendRequest. Name and
        // level are read from PlayerManager's cached profile, so that profile must already be
        // there.
        m_friendRequest = (GameEventTypes.FriendRequest)requestBase;
        Services.Get<ProfileImageService>().UpdateProfileImage(m_profileImageView, m_friendRequest.userID);
        ProfileDataRoot friend = Services.Get<PlayerManager>().GetProfile(m_friendRequest.userID);
        m_textName.text = friend.appDisplayName;
        m_textLevel.text = string.Format(LocalizationManager.Localize(1097), friend.data.level);

        // Queries the leaderboard for this one user. The rank image stays hidden, and the loading
        // overlay stays on, until OnGotEventsByPlayers handles the reply.
        ELNONEX.HTTPRequests.GetEventLeaderBoardByPlayers.Send(Services.Get<TournamentService>().GetQueryEventRankId(), new long[]{ m_friendRequest.userID });
        if (null != m_imageRank)
        {
            m_imageRank.gameObject.SetActive(false);
        }
    }

    public void SetVisible(bool show)
    {
        if (show)
        {
            m_buttonAccept.interactable = true;
            m_buttonReject.interactable = true;
            m_buttonClose.interactable = true;
            // The click handlers clear their own onClick after a press, so they are bound again
            // each time the panel is shown.
            UIEventListener.Get(m_buttonAccept.gameObject).onClick = OnButtonAcceptClicked;
            UIEventListener.Get(m_buttonReject.gameObject).onClick = OnButtonRejectClicked;
            UIEventListener.Get(m_buttonClose.gameObject).onClick = OnButtonRejectClicked;
        }
        else
        {
            m_friendRequest = null;
        }
    }

    public void Show()
    {
        SetVisible(true);
    }

    public void Hide()
    {
        SetVisible(false);
    }
    #endregion

    #region event handlers/delegates;
    private ELNONEX.Event.EventResult OnGotEventsByPlayers(object eventData)
    {
        if (eventData != null)
        {
            // Uses only the first player entry, matching the single-id query sent by Setup. The
            // loading overlay is hidden even when the payload is null.
            LeaderboardByPlayersData data = (LeaderboardByPlayersData)eventData;
            if (data != null)
            {
                if (null != m_imageRank)
                {
                    m_imageRank.gameObject.SetActive(true);
                    Services.Get<TournamentService>().SetTierImg(Services.Get<TournamentService>().GetTierNumByServerFormat(data.players[0].tier),
                        m_imageRank, 0.5f, true);
                }
            }
        }

        m_loadingUI.SetActive(false);
        return null;
    }

    private void OnButtonAcceptClicked()
    {
        // For non-FRIEND requests, a player who has not finished practice gets a dialogue instead,
        // no accept is sent, and the button stays usable.
        if (m_friendRequest.type != NewsCenterServices.RequestType.FRIEND && !Services.Get<CareerModeService>().HasCompletedPracticeProgress())
        {
            PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup)
            {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize(1021));
                p_popup.SetBodyText(LocalizationManager.Localize(1011));
            }, false);
            return;
        }

        // Only request types other than friend, room invitation and room challenge dismiss an open
        // message popup before accepting.
        if ((m_friendRequest.type != NewsCenterServices.RequestType.FRIEND)
            && (m_friendRequest.type != NewsCenterServices.RequestType.INVITE_JOIN_ROOM)
            && (m_friendRequest.type != NewsCenterServices.RequestType.MATCH_ROOM_CHALLENGE)
            && PopupManager.Instance.m_currentWindow != null)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_Home_DismissMessagePopup, null);
        }

        // Input is blocked before the accept is sent, and the button becomes one-shot.
        Services.Get<EventManager>().SendEvent(EGameEvents.UI_Home_Request_InputBlocker, null);
        m_buttonAccept.interactable = false;
        UIEventListener.Get(m_buttonAccept.gameObject).onClick = null;
        Services.Get<EventManager>().SendEvent(EGameEvents.UI_NewsCenter_AcceptChallengeClicked, m_friendRequest);
    }

    /// <summary>
    /// Shared by Reject, Close and NewsCenter_ForceDismiss, so a forced dismiss sends the same
    /// reject event with the current request.
    /// </summary>
    public void OnButtonRejectClicked()
    {
        m_buttonReject.interactable = false;
        UIEventListener.Get(m_buttonReject.gameObject).onClick = null;
        Services.Get<EventManager>().SendEvent(EGameEvents.UI_NewsCenter_RejectChallengeClicked, m_friendRequest);
    }
    private EventResult OnForceDismiss(object eventData)
    {
        OnButtonRejectClicked();

        return null;
    }
    #endregion
}
