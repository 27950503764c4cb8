/*
 * Shows one invitable user in a list: avatar, name, ranked tier with star count, and an online,
 * offline or in-room label. Setup stores the user id and initial status, and every event handler
 * ignores events for other users. Two status fields work together: m_userStatus keeps the last
 * online/offline report, and m_playerStatus is what the label shows. m_isForceNotInteractive holds
 * the in-room label against status updates. The invite button checks ownership and capacity
 * through CreateMatchService before sending an invite.
 */
using ELNONEX.Event;
using static ELNONEX.HTTPRequests.GetRankedDataRequest;
using ELNONEX.Service;
using ELNONEX.Utils;
using ri.Data;
using UnityEngine;
using UnityEngine.UI;


namespace ELNONEX.UI
{
public class CreateMatchInvitePlayer : MonoBehaviour
{
    [SerializeField] private ProfileImageView m_profileImageView;

    public Text TextName;
    public Image ImageTier;
    public Text TextStarNumber;

    public Text       TextNetworkStatus;
    public GameObject GoImageNetworkStatus;

    private enum PlayerStatus
    {
        Online = 0,
        Offline,
        InRoom
    }
    /// <summary>
    /// Created once on the first OnEnable and destroyed only in OnDestroy. The row therefore keeps
    /// its subscriptions while inactive, for example after SetupMatchmakingRegion hides it.
    /// </summary>
    private GameEventListener m_eventListener;

    private long m_userID;
    /// <summary>
    /// True while the user is shown as in a room; it stops online/offline reports from overwriting
    /// that label.
    /// </summary>
    private bool m_isForceNotInteractive = false;
    private PlayerStatus m_playerStatus = PlayerStatus.Offline;
    
    /// <summary>
    /// Last online/offline report, kept even while the label shows in-room, so that SetupTeamLeft
    /// can restore the right label.
    /// </summary>
    private OnlineStatusChecker.UserStatus m_userStatus;

    private void OnEnable()
    {
        if (m_eventListener == null)
        {
            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.User_StatusChanged, OnUserStatusChanged);
            m_eventListener.ListenForEvent(EGameEvents.RTA_MatchMaker_TeamJoined, OnMatchMakerTeamJoined);
            m_eventListener.ListenForEvent(EGameEvents.RTA_MatchMaker_TeamLeft, OnMatchMakerTeamLeft);
            m_eventListener.ListenForEvent(EGameEvents.CreateMatch_PlayerJoined, OnPrivateMatchTeamJoined);
            m_eventListener.ListenForEvent(EGameEvents.CreateMatch_PlayerLeft, OnPrivateMatchTeamLeft);
        }
    }

    private void OnDestroy()
    {
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }
    }

    /// <summary>
    /// Must run before events arrive, since every handler filters by m_userID. The tier image stays
    /// hidden until ranked data with a tier comes back.
    /// </summary>
    public void Setup(long userID, string name, bool isOnline)
    {
        m_userID = userID;

        SetProfileImage(userID);
        SetTextName(name);

        m_userStatus = (isOnline) ? OnlineStatusChecker.UserStatus.Online : OnlineStatusChecker.UserStatus.Offline;
        m_playerStatus = (isOnline)
                           ? PlayerStatus.Online
                           : PlayerStatus.Offline;
        SetNetworkStatus(m_playerStatus);

        ImageTier.gameObject.SetActive(false);
        Services.Get<PlayerManager>().GetPlayerRankedData(userID, SetImageTier);
    }

    /// <summary>
    /// Also shows or hides the row by matchmaking region. Going offline clears the in-room flag, so
    /// an offline user's label replaces in-room; any other status while in a room only updates
    /// m_userStatus.
    /// </summary>
    private EventResult OnUserStatusChanged(object evtData)
    {
        GameEventTypes.UserStatusChanged data = (GameEventTypes.UserStatusChanged)evtData;
        if (data.userId != m_userID)
        {
            return null;
        }

        m_userStatus = data.status;
        m_playerStatus = (data.status == OnlineStatusChecker.UserStatus.Online)
                           ? PlayerStatus.Online
                           : PlayerStatus.Offline;

        SetupMatchmakingRegion(data.matchmakingRegion);

        if (data.status == OnlineStatusChecker.UserStatus.Offline)
        {
            m_isForceNotInteractive = false;
        }

        if (m_isForceNotInteractive == false)
        {
            SetNetworkStatus(m_playerStatus);
        }

        return null;
    }

    private EventResult OnMatchMakerTeamJoined(object eventData)
    {
        if (eventData != null)
        {
            MatchMakerTeamJoined matchMakerTeamJoined = (MatchMakerTeamJoined)eventData;
            if (m_userID == matchMakerTeamJoined.userId)
            {
                SetupTeamJoined();
            }
        }

        return null;
    }

    private EventResult OnMatchMakerTeamLeft(object eventData)
    {
        if (eventData != null)
        {
            MatchMakerTeamLeft matchMakerTeamLeft = (MatchMakerTeamLeft)eventData;
            if (m_userID == matchMakerTeamLeft.userId)
            {
                SetupTeamLeft();
            }
        }

        return null;
    }

    /// <summary>
    /// Private-match events carry the user id as a boxed long, whereas the matchmaker events carry
    /// typed payloads.
    /// </summary>
    private EventResult OnPrivateMatchTeamJoined(object eventData)
    {
        if (eventData == null)
        {
            return null;
        }

        long userId = (long)eventData;
        if (m_userID == userId)
        {
            SetupTeamJoined();
        }

        return null;
    }

    private EventResult OnPrivateMatchTeamLeft(object eventData)
    {
        if(eventData == null)
        {
            return null;
        }

        long userId = (long)eventData;
        if (m_userID == userId)
        {
            SetupTeamLeft();
        }

        return null;
    }

    /// <summary>
    /// Sets the flag together with the label, so later status events leave the in-room label alone.
    /// </summary>
    private void SetupTeamJoined()
    {
        m_isForceNotInteractive = true;
        m_playerStatus = PlayerStatus.InRoom;

        SetNetworkStatus(m_playerStatus);
    }

    private void SetupTeamLeft()
    {
        m_isForceNotInteractive = false;
        m_playerStatus = (m_userStatus == OnlineStatusChecker.UserStatus.Online)
                           ? PlayerStatus.Online
                           : PlayerStatus.Offline;

        SetNetworkStatus(m_playerStatus);
    }

    private void SetProfileImage(long userID)
    {
        Services.Get<ProfileImageService>().UpdateProfileImage(m_profileImageView, userID);
    }

    private void SetTextName(string name)
    {
        this.TextName.text = name;
    }

    /// <summary>
    /// Does nothing for missing data or an empty tier, which leaves the image hidden. Otherwise it
    /// converts the server tier text to a number, sets the image and shows the won count as stars.
    /// </summary>
    private void SetImageTier(RankedPlayerItem tempRankedData)
    {
        if (tempRankedData == null || string.IsNullOrEmpty(tempRankedData.tier))
        {
            return;
        }

        int tierNum = Services.Get<TournamentService>().GetTierNumByServerFormat(tempRankedData.tier);
        Services.Get<TournamentService>().SetTierImg(tierNum, ImageTier, 0.3f, true);

        SetTextStarNumber(tempRankedData.won);

        ImageTier.gameObject.SetActive(true);
    }

    private void SetTextStarNumber(int number)
    {
        TextStarNumber.text = number.ToString();
    }

    private void SetupMatchmakingRegion(string matchmakingRegion)
    {
        // Hides the whole row when the user's region string is not exactly equal to the local
        // PvpServer setting.
        gameObject.SetActive(ServiceLocator<GameSettingsService>.Instance.Data.PvpServer == matchmakingRegion);
    }

    /// <summary>
    /// The status icon shows for offline and in-room and is hidden for online. The label text is
    /// localized and is coloured lime only for online.
    /// </summary>
    private void SetNetworkStatus(PlayerStatus playerStatus)
    {
        GoImageNetworkStatus.SetActive(playerStatus == PlayerStatus.Offline || playerStatus == PlayerStatus.InRoom);

        switch (playerStatus)
        {
            case PlayerStatus.Online:
                TextNetworkStatus.text = "<color=lime>" + LocalizationManager.Localize(370) + "</color>";
                break;

            case PlayerStatus.Offline:
                TextNetworkStatus.text = "<color=white>" + LocalizationManager.Localize(371) + "</color>";
                break;

            case PlayerStatus.InRoom:
                TextNetworkStatus.text = "<color=white>" + LocalizationManager.Localize(1419) + "</color>";
                break;
        }
    }

    /// <summary>
    /// Two checks run in order. Outside private matches, only the match owner may invite. Then
    /// capacity is checked: the whole room for a private match, only the blue team otherwise. Each
    /// failure shows a status popup and returns without inviting.
    /// </summary>
    public void OnButtonInviteClicked()
    {
        CreateMatchService service = Services.Get<CreateMatchService>();
        
        bool isImpossibleToSendInvite = (Services.Get<NetworkDataManager>().CurrentMatchMakingType !=
                                         NetworkDataManager.MatchMakingType.PRIVATE &&
                                         service.IsMatchOwner() == false);
        if (isImpossibleToSendInvite)
        {
            PopupManager.Instance.ShowStatusMessagePopup(LocalizationManager.Localize(1417));
            return;
        }


        bool isImpossibleToInvitePlayers = (Services.Get<NetworkDataManager>().CurrentMatchMakingType ==
                                            NetworkDataManager.MatchMakingType.PRIVATE)
                                               ? service.IsRoomFull()
                                               : service.IsBlueTeamFull();
        if (isImpossibleToInvitePlayers)
        {
            PopupManager.Instance.ShowStatusMessagePopup(LocalizationManager.Localize(821));
            return;
        }
        
        Services.Get<CreateMatchService>().InvitePlayerInMyRoom(m_userID);
    }
}
}
