/*
 * Shows a pending match-room invitation or challenge as two team rosters, and turns accept, reject
 * and share-room actions into game events. Setup stores the request and blanks every seat. The
 * challenge data arrives later through Challenge_ChallengeFound and is cached, and later roster
 * events (team change, player left, team size, bots) edit that cache in place. Each change goes
 * through CheckPlayerProfileBeforeRefreshUI, which requests every member's profile and waits for
 * Network_GotOthersProfile replies until all names are filled. Only then does RefreshUI redraw the
 * seats, and its SetDone coroutine re-lays out the grids and re-enables Play and Reject. Update
 * polls CreateMatchService every frame to switch the share-room button between its icon and a
 * countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ELNONEX;
using ri.MainGame;
using ELNONEX.Event;
using static ELNONEX.HTTPRequests.CreateChallenge;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Common;

public class NewsCenterChallengeUI : MonoBehaviour
{
    [SerializeField] private Button _buttonPlay = null;
    [SerializeField] private Button _buttonReject = null;
    [SerializeField] private Button _buttonShareRoom = null;
    [SerializeField] private Button _buttonClose = null;
    [SerializeField] private Text _textTitle = null;
    [SerializeField] private GridLayoutGroup _gridOTeam = null;
    [SerializeField] private GridLayoutGroup _gridBTeam = null;
    /// <summary>
    /// Seat labels per team: the O arrays are written for TeamType.Red and the B arrays for
    /// TeamType.Blue. Setup and RefreshUI index them up to MAX_TEAM_SIZE, so each array needs at
    /// least that many entries.
    /// </summary>
    [SerializeField] private Text[] _textOTeamMembers = null;
    [SerializeField] private Text[] _textBTeamMembers = null;
    /// <summary>
    /// Seat images per team; only Setup touches them, hiding all of them, and setTeamMember shows
    /// labels only.
    /// </summary>
    [SerializeField] private Image[] _imageOTeamMembers = null;
    [SerializeField] private Image[] _imageBTeamMembers = null;
    [SerializeField] private GameObject _loadingUI = null;
    [SerializeField] private Text _loadingText = null;
    [SerializeField]
    private Image VSFX;
    [SerializeField]
    private GameObject ShareRoomList;
    [SerializeField]
    private Text MatchIDText;
    [SerializeField]
    private Text ShareRoomCountdownText = null;
    [SerializeField]
    private GameObject ShareRoomCountdown = null;
    [SerializeField]
    private GameObject ShareRoomImage = null;

    /// <summary>
    /// Seats per team in the layout. The reset loop in Setup and the filler loop in RefreshUI run
    /// over this many slots, while the challenge's teamSize decides how many of them stay visible.
    /// </summary>
    private const int MAX_TEAM_SIZE = 3;

    /// <summary>
    /// Request passed to Setup; it is forwarded unchanged with the accept and reject events and
    /// read by GetMatchKey.
    /// </summary>
    private GameEventTypes.NewsCenterRequestBase m_requestBase = null;
    protected GameEventListener m_eventListener = null;
    /// <summary>
    /// Latest challenge snapshot from Challenge_ChallengeFound. Roster events mutate it in place
    /// and do nothing while it is still null.
    /// </summary>
    private ELNONEX.HTTPRequests.CreateChallenge.ResponseData m_cachedChallengeData = null;

    #region MonoBehaviour

    /// <summary>
    /// Handlers stay registered from Awake until OnDestroy. OnPlayClicked and OnDismissClicked
    /// therefore check activeSelf themselves and return early when the panel is inactive.
    /// </summary>
    protected virtual void Awake()
    {
        m_eventListener = new GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.UI_NewsCenter_PlayClick, OnPlayClicked);
        m_eventListener.ListenForEvent(EGameEvents.UI_NewsCenter_DismissClick, OnDismissClicked);
        m_eventListener.ListenForEvent(EGameEvents.Challenge_ChallengeFound, OnChallengeFound);
        m_eventListener.ListenForEvent(EGameEvents.CreateMatch_PlayerTeamChanged, OnPlayerTeamChanged);
        m_eventListener.ListenForEvent(EGameEvents.CreateMatch_PlayerLeft, OnPlayerLeft);
        m_eventListener.ListenForEvent(EGameEvents.CreateMatch_TeamSizeUpdated, OnTeamSizeUpdated);
        m_eventListener.ListenForEvent(EGameEvents.CreateMatch_TeamBotsUpdated, OnTeamBotsUpdated);
        m_eventListener.ListenForEvent(EGameEvents.UI_NewsCenter_GoToCreateMatchClicked, OnGoToCreateMatchClicked);
        m_eventListener.ListenForEvent(EGameEvents.UI_NewsCenter_ShareRoomClicked, OnShareRoomClicked);
        m_eventListener.ListenForEvent(EGameEvents.UI_NewsCenter_ShareRoomClosed, OnShareRoomClosed);
        m_eventListener.ListenForEvent(EGameEvents.UI_NewsCenter_ShareRoom_CopyToClipboardClicked, OnCopyToClipboardClicked);
        m_eventListener.ListenForEvent(EGameEvents.UI_NewsCenter_ShareRoom_CopyToChatClicked, OnCopyToChatClicked);
    }


    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Runs every frame, so the share-room countdown follows CreateMatchService's timer without
        // needing its own event.
        UpdateButtonShareRoomStatus();
    }

    void OnDestroy()
    {
        // The null check plus clearing the field keep teardown to a single Destroy call on the
        // listener.
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }
    }
    #endregion

    public void InitVSFX()
    {
        if (null != VSFX)
        {
            // 3000 is Unity's Transparent render queue; assigning it to the Image's material makes
            // the VS effect draw in that queue.
            VSFX.material.renderQueue = 3000;
        }
    }


    #region public API
    /// <summary>
    /// Stores the request, copies its text into the title, and hides every text and image seat of
    /// both teams. Seat labels are shown again only when setTeamMember writes a name after
    /// challenge data arrives.
    /// </summary>
    public void Setup(GameEventTypes.NewsCenterRequestBase requestBase)
    {
        m_requestBase = requestBase;
        if (_textTitle != null && m_requestBase != null)
        {
            _textTitle.text = requestBase.text;
        }

        // Indexes all four seat arrays up to MAX_TEAM_SIZE, so each must hold at least three
        // entries.
        for (int i = 0; i < MAX_TEAM_SIZE; i++)
        {
            _textOTeamMembers[i].gameObject.SetActive(false);
            _textBTeamMembers[i].gameObject.SetActive(false);
            _imageOTeamMembers[i].gameObject.SetActive(false);
            _imageBTeamMembers[i].gameObject.SetActive(false);
        }
        InitVSFX();
    }


    public void ShowLoadingUI(bool show)
    {
        if (_loadingUI != null)
        {
            _loadingUI.SetActive(show);
        }
    }

    IEnumerator SetDone()
    {
        //hack to update the layout
        _gridOTeam.enabled = true;
        _gridBTeam.enabled = true;
        // The grids are enabled for one frame so they position the seats that RefreshUI just
        // activated. They are disabled again at the end of the frame, and the seats keep the
        // positions they were given.
        yield return new WaitForEndOfFrame();
        _gridOTeam.enabled = false;
        _gridBTeam.enabled = false;

        // The accept and reject buttons become usable only after a full refresh, and the loading
        // overlay is hidden at the same moment.
        _buttonPlay.interactable = true;
        _buttonReject.interactable = true;
        ShowLoadingUI(false);
    }
    /// <summary>
    /// Writes a name into one seat and activates its label: Red goes to the O arrays and every
    /// other team to the B arrays. An index past the end of the array logs an error and returns; a
    /// null Text entry is skipped.
    /// </summary>
    private void setTeamMember(TeamType team, int teamIdx, string playerName, int tier = 0)
    {
        if (team == TeamType.Red)
        {
            //prevent indexOutOfRange
            if (teamIdx >= _textOTeamMembers.Length)
            {
                RiDebug.LogError("[IndexOutOfRangeException] Number of member index is larger than array.");
                return;
            }
            if (_textOTeamMembers[teamIdx] != null)
            {
                _textOTeamMembers[teamIdx].text = playerName;
                if (!_textOTeamMembers[teamIdx].gameObject.activeSelf)
                    _textOTeamMembers[teamIdx].gameObject.SetActive(true);
            }
        }
        else
        {
            //prevent indexOutOfRange
            if (teamIdx >= _textBTeamMembers.Length)
            {
                RiDebug.LogError("[IndexOutOfRangeException] Number of member index is larger than array.");
                return;
            }
            if (_textBTeamMembers[teamIdx] != null)
            {
                _textBTeamMembers[teamIdx].text = playerName;
                if (!_textBTeamMembers[teamIdx].gameObject.activeSelf)
                    _textBTeamMembers[teamIdx].gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Subscribes to Network_GotOthersProfile, then asks PlayerManager for the creator's profile
    /// and each invitee's profile; OnCheckMemberProfile collects the replies. The cache, its
    /// creator and its invitees must be non-null before this runs.
    /// </summary>
    private void CheckPlayerProfileBeforeRefreshUI()
    {
        m_eventListener.ListenForEvent(EGameEvents.Network_GotOthersProfile, OnCheckMemberProfile);

        //Check the profile of team leader
        Services.Get<PlayerManager>().GetOrUpdateProfile(m_cachedChallengeData.creator.userId);
        //if invitees have, check every member's profile
        foreach (var challengePlayerData in m_cachedChallengeData.invitees)
        {
            Services.Get<PlayerManager>().GetOrUpdateProfile(challengePlayerData.userId);
        }
    }
    private ELNONEX.Event.EventResult OnCheckMemberProfile(object data)
    {
        // The cast throws InvalidCastException if the event carries another payload type.
        ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot profile = (ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot)data;
        // The name goes to the creator if the userId matches; otherwise it goes to the first
        // invitee with that userId, and a reply for nobody in the roster changes nothing.
        if (m_cachedChallengeData.creator.userId == profile.userId)
        {
            m_cachedChallengeData.creator.displayname = profile.appDisplayName;
        }
        else
        {
            foreach (var challengePlayerData in m_cachedChallengeData.invitees)
            {
                if (challengePlayerData.userId == profile.userId)
                {
                    challengePlayerData.displayname = profile.appDisplayName;
                    break;
                }
            }
        }

        // Once every name is filled, the seats are redrawn and the subscription ends, so later
        // profile replies are ignored until the next CheckPlayerProfileBeforeRefreshUI.
        if (IsAllProfilesready())
        {
            RefreshUI();
            m_eventListener.StopListeningForEvent(EGameEvents.Network_GotOthersProfile);
        }

        return null;
    }

    /// <summary>
    /// True only when the creator and each invitee have a non-empty displayname; with no invitees,
    /// only the creator's name is needed.
    /// </summary>
    private bool IsAllProfilesready()
    {
        if (string.IsNullOrEmpty(m_cachedChallengeData.creator.displayname))
            return false;

        foreach (var challengePlayerData in m_cachedChallengeData.invitees)
        {
            if (string.IsNullOrEmpty(challengePlayerData.displayname))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Fills seats in this order: creator, invitees, Blue bots, Red bots, then "???" placeholders
    /// for open seats below teamSize. Seats at or above teamSize are hidden. Shown names come from
    /// PlayerManager.GetProfile, not from the cached displayname.
    /// </summary>
    private void RefreshUI()
    {
        if (m_cachedChallengeData == null || m_cachedChallengeData.creator == null || m_cachedChallengeData.invitees == null)
        {
            RiDebug.LogError("There's null data in m_cachedChallengeData.");
            return;
        }

        // -1 means no seat is used yet. showMember pre-increments, so each team's first member
        // lands in seat 0.
        int oTeamIdx = -1;
        int bTeamIdx = -1;

        //Setup TeamLeader
        Action<TeamType, string> showMember = (playerTeam, displayName) =>
        {
            int teamIdx = 0;
            switch (playerTeam)
            {
                case TeamType.Red:
                    ++oTeamIdx;
                    teamIdx = oTeamIdx;
                    break;
                case TeamType.Blue:
                    ++bTeamIdx;
                    teamIdx = bTeamIdx;
                    break;
            }
            setTeamMember(playerTeam, teamIdx, displayName);
        };

        //show team leader
        TeamType team = m_cachedChallengeData.creator.team.Equals("1") ? TeamType.Red : TeamType.Blue;

        string playerName = string.Empty;
        if (Services.Get<PlayerManager>().GetProfile(m_cachedChallengeData.creator.userId) != null)
        {
            playerName = Services.Get<PlayerManager>().GetProfile(m_cachedChallengeData.creator.userId).appDisplayName;
        }
        showMember(team, playerName);
        //Show Team Members
        foreach (var player in m_cachedChallengeData.invitees)
        {
            // A null invitee, or one without a team, stops the loop, so later invitees get no
            // seat; the bot and placeholder steps below still run.
            if (player == null || string.IsNullOrEmpty(player.team))
            {
                RiDebug.LogError("There's null data in m_cachedChallengeData.invitees");
                break;
            }
            team = player.team.Equals("1") ? TeamType.Red : TeamType.Blue;

            if (Services.Get<PlayerManager>().GetProfile(player.userId) != null)
            {
                playerName = Services.Get<PlayerManager>().GetProfile(player.userId).appDisplayName;
            }

            showMember(team, playerName);
        }

        //Setup Bots
        for (int i = 0; i < m_cachedChallengeData.team2Bots; ++i)
        {
            // Bots fill only the seats left after real players. With teamSize 2, one Blue player
            // (bTeamIdx 0) and team2Bots 2, the first AI takes seat 1 and the second is skipped
            // because 1 + 1 >= 2.
            if (bTeamIdx + 1 >= m_cachedChallengeData.teamSize)
                break;//not show bot when the team is full
            showMember(TeamType.Blue, "AI");
        }

        for (int i = 0; i < m_cachedChallengeData.team1Bots; ++i)
        {
            if (oTeamIdx + 1 >= m_cachedChallengeData.teamSize)
                break;//not show bot when the team is full
            showMember(TeamType.Red, "AI");
        }

        // Example: teamSize 2 with a Red creator, one Blue invitee and one Blue bot leaves
        // oTeamIdx 0 and bTeamIdx 1. At i=1 only Red is behind, so Red seat 1 gets "???"; at i=2
        // the seat-2 labels of both teams are hidden.
        for (int i = 0; i < MAX_TEAM_SIZE; ++i)
        {
            //inactive unecessary seats
            if (i >= m_cachedChallengeData.teamSize)
            {
                _textOTeamMembers[i].gameObject.SetActive(false);
                _textBTeamMembers[i].gameObject.SetActive(false);
            }
            else
            {
                if (i > oTeamIdx)
                {
                    showMember(TeamType.Red, "???");
                }
                if (i > bTeamIdx)
                {
                    showMember(TeamType.Blue, "???");
                }
            }
        }

        // Layout and the button re-enable are deferred to SetDone, so they happen at the end of
        // the frame.
        StartCoroutine(SetDone());
    }

    /// <summary>
    /// Reads matchKey from the request's concrete class, chosen by its type field; any other type
    /// returns an empty string. A request whose class does not match its type would throw
    /// InvalidCastException.
    /// </summary>
    private string GetMatchKey()
    {
        switch (m_requestBase.type)
        {
            case NewsCenterServices.RequestType.INVITE_JOIN_ROOM:
                return ((GameEventTypes.MatchRoomInvitationUI)m_requestBase).matchKey;
            case NewsCenterServices.RequestType.MATCH_ROOM_CHALLENGE:
                return ((GameEventTypes.MatchRoomChallengeUI)m_requestBase).matchKey;
            default:
                return string.Empty;
        }
    }
    #endregion

    #region callbacks
    private EventResult OnPlayClicked(object data)
    {
        if (!gameObject.activeSelf)
            return null;

        // Any open popup window is closed, and the message-popup dismissal is broadcast, before
        // the accept goes out.
        if (PopupManager.Instance.m_currentWindow != null)
        {
            PopupManager.Instance.CloseWindow(PopupManager.Instance.m_currentWindow);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_Home_DismissMessagePopup, null);
        }
        
        // Disabling the button and clearing its click handler stop a second accept being sent;
        // SetDone sets interactable back to true on the next refresh.
        _buttonPlay.interactable = false;
        UIEventListener.Get(_buttonPlay.gameObject).onClick = null;
        Services.Get<EventManager>().SendEvent(EGameEvents.UI_NewsCenter_AcceptChallengeClicked, m_requestBase);
        return null;
    }
    private EventResult OnDismissClicked(object data)
    {
        if (!gameObject.activeSelf)
            return null;

        // Same one-shot guard as Play, so only one reject event is sent per press.
        _buttonReject.interactable = false;
        UIEventListener.Get(_buttonReject.gameObject).onClick = null;
        Services.Get<EventManager>().SendEvent(EGameEvents.UI_NewsCenter_RejectChallengeClicked, m_requestBase);
        return null;
    }
    private EventResult OnChallengeFound(object data)
    {
        // The fresh data replaces any earlier cache, including edits made by roster events, and a
        // new profile round starts.
        m_cachedChallengeData = (ELNONEX.HTTPRequests.CreateChallenge.ResponseData)data;

        CheckPlayerProfileBeforeRefreshUI();
        return null;
    }

    private EventResult OnPlayerTeamChanged(object eventData)
    {
        GameEventTypes.ChallengePlayerTeamChangedData data = (GameEventTypes.ChallengePlayerTeamChangedData)eventData;
        if (m_cachedChallengeData != null)
        {
            //if the data is about the leader
            if (m_cachedChallengeData.creator.userId == data.userId)
            {
                m_cachedChallengeData.creator.team = data.team;
            }
            else
            {
                // Set true when at least one invitee matches; if it stays false, the user is not
                // yet in the invitees array.
                bool isNewPlayer = false;
                //try to find the player in the invitees
                for (int i = 0; i < m_cachedChallengeData.invitees.Length; ++i)
                {
                    if (m_cachedChallengeData.invitees[i].userId == data.userId)
                    {
                        isNewPlayer = true;
                        m_cachedChallengeData.invitees[i].team = data.team;
                    }
                }

                //if the player is not found
                if (!isNewPlayer)
                {
                    //expand the array length by 1
                    ELNONEX.HTTPRequests.CreateChallenge.ResponsePlayerData[] originalInvitees = m_cachedChallengeData.invitees;
                    // Arrays have fixed length, so a copy one element longer is made. The new
                    // entry gets only userId and team; its displayname is not assigned here and
                    // must come from the profile reply.
                    m_cachedChallengeData.invitees = new ELNONEX.HTTPRequests.CreateChallenge.ResponsePlayerData[originalInvitees.Length + 1];
                    for (int i = 0; i < originalInvitees.Length; ++i)
                    {
                        m_cachedChallengeData.invitees[i] = originalInvitees[i];
                    }

                    //add the new player as the last element
                    m_cachedChallengeData.invitees[m_cachedChallengeData.invitees.Length - 1] = new ELNONEX.HTTPRequests.CreateChallenge.ResponsePlayerData();
                    m_cachedChallengeData.invitees[m_cachedChallengeData.invitees.Length - 1].userId = data.userId;
                    m_cachedChallengeData.invitees[m_cachedChallengeData.invitees.Length - 1].team = data.team;
                }
            }

            CheckPlayerProfileBeforeRefreshUI();
        }

        return null;
    }

    private EventResult OnPlayerLeft(object eventData)
    {
        if (m_cachedChallengeData != null && m_cachedChallengeData.invitees != null)
        {
            //convert to List
            List<ELNONEX.HTTPRequests.CreateChallenge.ResponsePlayerData> tmpList 
                = new List<ELNONEX.HTTPRequests.CreateChallenge.ResponsePlayerData>(m_cachedChallengeData.invitees);
            //try to find the leaving player in the list
            long playerId = (long)eventData;
            // The payload is unboxed as long, so the event must carry a boxed long. Only the first
            // invitee with that id is removed before the refresh; an id not in the list changes
            // nothing.
            for (int i = 0; i < tmpList.Count; ++i)
            {
                if (tmpList[i].userId == playerId)
                {
                    tmpList.RemoveAt(i);
                    m_cachedChallengeData.invitees = tmpList.ToArray();
                    CheckPlayerProfileBeforeRefreshUI();
                    break;
                }
            }
        }
        return null;
    }

    private EventResult OnTeamSizeUpdated(object eventData)
    {
        // The payload must be a boxed int. The new size changes how many seats RefreshUI keeps
        // visible and how many bots fit.
        int val = (int)eventData;
        if (m_cachedChallengeData != null)
        {
            m_cachedChallengeData.teamSize = val;
            CheckPlayerProfileBeforeRefreshUI();
        }

        return null;
    }

    private EventResult OnTeamBotsUpdated(object eventData)
    {
        var data = (GameEventTypes.ChallengeTeamBotsUpdatedData)eventData;
        if (m_cachedChallengeData != null)
        {
            // Red bots are stored in team1Bots and Blue bots in team2Bots, which is the same
            // pairing RefreshUI reads.
            m_cachedChallengeData.team1Bots = data.teamRedBots;
            m_cachedChallengeData.team2Bots = data.teamBlueBots;
            CheckPlayerProfileBeforeRefreshUI();
        }

        return null;
    }

    public void ShowShareRoomList(bool show)
    {
        if (null == ShareRoomList)
        {
            return;
        }

        ShareRoomList.gameObject.SetActive(show);
    }

    /// <summary>
    /// Switches to host mode: it hides the title, Play and Reject, and shows the match id, Share
    /// and Close. These fields are used without null checks.
    /// </summary>
    public void ShowHostRoom(string matchid)
    {
        _textTitle.gameObject.SetActive(false);
        _buttonPlay.gameObject.SetActive(false);
        _buttonReject.gameObject.SetActive(false);

        MatchIDText.gameObject.SetActive(true);
        _buttonShareRoom.gameObject.SetActive(true);
        _buttonClose.gameObject.SetActive(true);

        SetMatchId(matchid);
    }

    public void SetMatchId(string matctid)
    {
        if (null != MatchIDText)
        {
            // The text reads as the localized label, then " : ", then the id; only the label is
            // localized.
            MatchIDText.text = LocalizationManager.Localize(1064) + " : " + matctid;
        }
    }

    protected EventResult OnGoToCreateMatchClicked(object eventData)
    {
        // Forwards the current matchmaking type from NetworkDataManager as the event payload.
        Services.Get<EventManager>().SendEvent(EGameEvents.UI_NewsCenter_GoToCreateMatch, Services.Get<NetworkDataManager>().CurrentMatchMakingType);
        return null;
    }
    private EventResult OnShareRoomClicked(object eventData)
    {
        // The list opens only while CreateMatchService reports share-room available, which is also
        // when Update shows the icon instead of the countdown.
        if (Services.Get<CreateMatchService>().IsShareRoomAvailable())
        {
            ShowShareRoomList(true);
        }

        return null;
    }

    private EventResult OnShareRoomClosed(object eventData)
    {
        ShowShareRoomList(false);

        return null;
    }

    private EventResult OnCopyToChatClicked(object eventData)
    {
        // The list closes in every case; copying and starting the countdown happen only while
        // sharing is available.
        ShowShareRoomList(false);
        if (Services.Get<CreateMatchService>().IsShareRoomAvailable())
        {
            Services.Get<CreateMatchService>().CopyToChat();
            Services.Get<CreateMatchService>().StartShareRoomCountdownTimer();
        }

        return null;
    }

    private EventResult OnCopyToClipboardClicked(object eventData)
    {
        ShowShareRoomList(false);
        if (Services.Get<CreateMatchService>().IsShareRoomAvailable())
        {
            // The room URL is built from CreateMatchService's match key, not from this panel's
            // request.
            LaunchUrl.CopyRoomUrlToClipboard(Services.Get<CreateMatchService>().GetMatchKey());
            Services.Get<CreateMatchService>().StartShareRoomCountdownTimer();
        }

        return null;
    }
    #endregion
    private void UpdateButtonShareRoomStatus()
    {
        bool avaliable = Services.Get<CreateMatchService>().IsShareRoomAvailable();
        ShareRoomImage.SetActive(avaliable);
        ShareRoomCountdownText.gameObject.SetActive(!avaliable);
        ShareRoomCountdown.SetActive(!avaliable);

        if (!avaliable)
        {
            // Remaining seconds are floored, so 4.7 shows as 4, and passed as the argument to the
            // localized format template.
            int remainTime = Mathf.FloorToInt(Services.Get<CreateMatchService>().GetShareRoomCountdownRemainTime());
            ShareRoomCountdownText.text = string.Format(LocalizationManager.Localize(907), remainTime);
        }
    }
}
