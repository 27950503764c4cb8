/*
 * Drives the rules page of the group match screen: the stadium and match-time toggles, the cost
 * label and the create-match button. The toggle handlers store the chosen stadium resource id and
 * the time in seconds, and UpdateMatchCostText stores the bill cost for the chosen member count.
 * When the create button's effect finishes, the bill check runs; StartGroupMatchImpl then builds
 * the custom match through MakeCustomData, stores it on NetworkDataManager and sends a
 * push-notification event carrying the invited players. SetGroupMatchUiRef must be called first,
 * because nearly every handler reaches the member list and the pager through that reference.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.UI.Extension;
using TMPro;
using ELNONEX.Challenge;
using ri;
using ri.MainGame;
using ELNONEX;
using ELNONEX.Common;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.Service;


public class GroupMatchRulesUi : MonoBehaviour
{
    [SerializeField]
    private Transform m_toggleIndicator;

    /// <summary>
    /// Local x positions for the toggle indicator, indexed by stadium toggle index (0 to 2), in the
    /// same order as m_stadiumNames.
    /// </summary>
    [SerializeField]
    private float[] m_pivotXPoses;

    [SerializeField]
    private TextMeshProUGUI m_selectedStadiumText;

    [SerializeField]
    private TextMeshProUGUI m_selectedMatchTimeText;

    [SerializeField]
    private TextMeshProUGUI m_costText;

    [SerializeField]
    private GridLayoutGroup m_gridRoot;

    private GroupMatchUi m_groupMatchUi;

    /// <summary>
    /// Toggle index of the chosen stadium (0 to 2). It only goes to analytics; the match data uses
    /// m_stadiumResourceId instead.
    /// </summary>
    private int m_stadiumUIId;

    private string[] m_stadiumNames = { "City Beach", "Neon Tokyo", "The Foundry" };
    private int m_selectedTime = 180; // default value, in second.
    /// <summary>
    /// Overwritten by OnStadiumToggleClick with the id from the stadium table, or with -1 when that
    /// lookup fails.
    /// </summary>
    private int m_stadiumResourceId = 1; // default value

    [SerializeField]
    private ScBtnEffect m_btnEffect;

    [SerializeField]
    private ScBtnEffect m_btnCreateMatchEffect;

    // bill cost for group match UI open.
    private int m_matchCost = -1;


    void Awake()
    {
    }
    
    /// <summary>
    /// Stores the parent screen and fits the grid cells to the current aspect ratio.
    /// GroupMatchUi.Show calls this each time the screen opens.
    /// </summary>
    public void SetGroupMatchUiRef( GroupMatchUi p_ref )
    {
        m_groupMatchUi = p_ref;

        ResizeTheBg();
    }

    public void OnPreviousPageClicked()
    {
        // Without a button effect the page turns at once. With one, the turn runs as the effect's
        // callback, and clicks made while the effect is showing are ignored.
        if( null == m_btnEffect )
        {
            m_groupMatchUi.GetComponent<ScrollRectSnapHorizontal>().OnLeftButtonClicked();
            return;
        }
        if( !m_btnEffect.m_IsShowing ) // debounce
        {
            m_btnEffect.RegisterCb( () =>
            {
                m_groupMatchUi.GetComponent<ScrollRectSnapHorizontal>().OnLeftButtonClicked();
            });
            m_btnEffect.ShowEffect();
        }
    }

    public void OnStadiumToggleClick(int p_index)
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx( SoundManager.SFX_DEFINE.SFX_UI_3 );

        // Slides the indicator to the toggle's x position over 0.2 seconds, using iTween's
        // hashtable options.
        Hashtable hash = new Hashtable();
        hash.Add("x", m_pivotXPoses[p_index]);
        hash.Add("islocal", true);
        hash.Add("time", 0.2f);
        iTween.MoveTo(m_toggleIndicator.gameObject, hash);

        m_stadiumUIId = p_index;
        // Any index above 2 throws here, because m_stadiumNames holds three entries.
        m_selectedStadiumText.text = ELNONEX.LocalizationManager.Localize( 398 ) + " " + m_stadiumNames[p_index];

        // stadium ID calculate
        if( p_index == 0 )
        {
            // Each toggle maps to an arena short name. The id itself comes from the loaded stadium
            // table, so it changes only if that table changes.
            m_stadiumResourceId = GetStadiumDataByArenaName( "arena2" );
        }
        else if( p_index == 1 )
        {
            m_stadiumResourceId = GetStadiumDataByArenaName( "arena2_medium" );
        }
        else if( p_index == 2 )
        {
            m_stadiumResourceId = GetStadiumDataByArenaName( "arena2_hard" );
        }
    }

    /// <summary>
    /// Searches the stadium table in order and returns the id of the first entry whose
    /// arenaShortName matches. It logs and returns -1 when the table or its list is missing, or
    /// when no entry matches.
    /// </summary>
    private int GetStadiumDataByArenaName( string arenaName )
    {
        if( null == Services.Get<StadiumDataService>().stadiumData )
        {
            RiDebug.LogError( "stadiumData is null" );
            return -1;
        }
        if( null == Services.Get<StadiumDataService>().stadiumData.stadiums )
        {
            RiDebug.LogError( "stadiums data is null" );
            return -1;
        }
        
        var stadiums = Services.Get<StadiumDataService>().stadiumData.stadiums;
        for( int i =0; i<stadiums.Length; ++i )
        {
            if( stadiums[i].arenaShortName == arenaName )
            {
                return stadiums[i].id;
            }
        }
        
        RiDebug.LogError( "can't find any stadium" );
        return -1; // ERROR
    }

    public void OnTimeToggleClick(int p_time)
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx( SoundManager.SFX_DEFINE.SFX_UI_3 );

        m_selectedTime = p_time;

        // For example, 180 gives 3:00 and 90 gives 1:30; the seconds are padded to two digits.
        int minutes = m_selectedTime / 60;
        int seconds = m_selectedTime % 60;
        m_selectedMatchTimeText.text = ELNONEX.LocalizationManager.Localize( 399 ) + " " + minutes.ToString() + ":" + seconds.ToString("00");
    }

    public void OnStartGroupMatchClick()
    {
        // Ignores the click while either button effect plays, so a create cannot start during a
        // page turn or run twice in a row.
        if( m_btnCreateMatchEffect.m_IsShowing || m_btnEffect.m_IsShowing ) // debounce
        {
            return;
        }
        ManagerComponent<SoundManager>.Instance.PlaySfx( SoundManager.SFX_DEFINE.SFX_UI_3 );

        m_btnCreateMatchEffect.RegisterCb( ()=>
        {
            // 1. check player's bill.
            LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer( false );
            // Cleared before the player check, so a new match is not flagged as a rematch even if
            // the callback returns early.
            Services.Get<NetworkDataManager>().IsReMatch = false;
            if( localPlayer == null)
            {
                RiDebug.LogError("Fatal error, unable to get player data!");
                return;
            }

            // Returns true when the bill balance does not cover m_matchCost; in that case no match
            // is created. The two lambdas hide and re-show this screen around the dialog.
            if( ManagerComponent<PopupManager>.Instance.ShowNotEnoughBillsDialogBox( m_matchCost,
                                                                                     ()=>{ m_groupMatchUi.gameObject.SetActive( false ); }, 
                                                                                     (o1)=>{ m_groupMatchUi.gameObject.SetActive( true );} ) )
            {
                return; // bill is not enough.
            }

            // bill is enough, then start group match.
            StartGroupMatchImpl();
        });
        m_btnCreateMatchEffect.ShowEffect();
    }

    private void StartGroupMatchImpl()
    {
        // Maps user id to name for each member other than the local player who has a team. The map
        // later supplies the names in the notification.
        List<SingleGroupMatchFriend> members = m_groupMatchUi.m_MemberSelectionUi.m_GroupFriendUis;
        Dictionary<long, string> friendNameMap = new Dictionary<long, string>();
        int redTeamCount = 0;
        for(int i = 0; i < members.Count; ++i)
        {
            if( members[i].m_UserId != Services.Get<PlayerManager>().GetLocalPlayerUserID() )
            {
                if( members[i].GetSelectedTeam() != ri.MainGame.TeamType.NONE )
                {
                    redTeamCount++;
                    friendNameMap[members[i].m_UserId] = members[i].GetUserName();
                }
            }
        }
        // 2. setup custom game
        MakeCustomData();
        // 3. send notification to specific friends.
        GameEventTypes.GroupMatchPlayerData eventData = new GameEventTypes.GroupMatchPlayerData();

        // MakeCustomData must run before this point, because the else branch and teamSize below
        // read the CustomMatch it stores. A quick match invites every online member except the
        // local player, and adds the channel name and a size label such as 2v2 built from the red
        // and blue member counts.
        if (m_groupMatchUi.QuickFriendsMatch)
        {
            eventData.quickFriendsMatchChannelName = m_groupMatchUi.QuickFriendsMatchChannelName;
            eventData.quickFriendsMatchTeamSizeText = string.Format("{0}v{1}", m_groupMatchUi.m_MemberSelectionUi.m_matchMemberRedNum,
                m_groupMatchUi.m_MemberSelectionUi.m_matchMemberBlueNum);

            for (int i = 0; i < members.Count; ++i)
            {
                if (members[i].m_UserId != Services.Get<PlayerManager>().GetLocalPlayer(false).UserId && members[i].GetStatus() == OnlineStatusChecker.UserStatus.Online)
                {
                    Player player = new Player();
                    player.userId = members[i].m_UserId;
                    player.playerName = members[i].GetUserName();

                    eventData.quickFriendMatchPlayers.Add(player);
                }
            }
        }
        else
        {

            // Copies each player slot of the stored custom match together with its team. Slots
            // missing from friendNameMap, such as the local player and the filler slots, get no
            // name.
            for (int i = 0; i < Services.Get<NetworkDataManager>().CustomMatch.players.Length; ++i)
            {
                Player player = new Player();
                player.userId = Services.Get<NetworkDataManager>().CustomMatch.players[i].userID;

                if (friendNameMap.ContainsKey(player.userId))
                {
                    player.playerName = friendNameMap[player.userId];
                }
                player.team = (TeamType)Services.Get<NetworkDataManager>().CustomMatch.players[i].team;
                // add to player data
                eventData.players.Add(player);
            }
        }
        eventData.teamSize = Services.Get<NetworkDataManager>().CustomMatch.teamSize;
        Services.Get<EventManager>().SendEvent( (int)EGameEvents.NetworkCmd_SendPushNotificationToFriends, eventData );

        LaunchUrl.CopyChallengeUrlToClipboard();
    }

    /// <summary>
    /// Marks the next match as a custom group match and fills the setup message from this page's
    /// selections. It then records analytics and stores the message on NetworkDataManager, where
    /// StartGroupMatchImpl reads it right afterwards.
    /// </summary>
    private void MakeCustomData()
    {
        Services.Get<NetworkDataManager>().IsCustomMatch = true;
        Services.Get<NetworkDataManager>().IsGroupMatch = true;

        ELNONEX.Networking.Messages.SetUpCustomMatch.Data customData;
        customData = new ELNONEX.Networking.Messages.SetUpCustomMatch.Data();

        customData.hostUserId = Services.Get<PlayerManager>().GetLocalPlayer(false).UserId;
        customData.stadiumId = 6; // normal, cannot use id in ui: m_stadiumUIId(0/1/2 for City Beach, Neon Tokyo, The Foundry)
        customData.stadiumResId = (ushort)m_stadiumResourceId;
        // Half the selected member count, per GroupMatchUi.GetTeamSize. FillUpPlayerList also uses
        // it to set the slot count.
        customData.teamSize = (byte)m_groupMatchUi.GetTeamSize();
        customData.matchTimeInSec = (ushort)m_selectedTime;

        // A quick match sends only the host slot; other matches send every slot for both teams.
        if (m_groupMatchUi.QuickFriendsMatch)
        {
            FillUpQucikFriendMatchPlayerList(ref customData);
        }
        else
        {
            // NOTE: server will make sure the first red player is local userId player.
            FillUpPlayerList(ref customData );
        }

        Services.Get<AnalyticsManager>().RecordFriendMatch(true);
        Services.Get<AnalyticsManager>().RecordFriendMatchStadium(m_stadiumUIId);
        Services.Get<AnalyticsManager>().RecordFriendMatchTime(m_selectedTime);
        Services.Get<AnalyticsManager>().RecordFriendMatchMember(m_groupMatchUi.m_MemberSelectionUi.GetMatchMemberNum());
        Services.Get<AnalyticsManager>().RecordTimeJoinStart();

        Services.Get<NetworkDataManager>().CustomMatch = customData;
    }

    /// <summary>
    /// Writes a single slot: the local player, on team 0, as host. If the local player is missing,
    /// data.players is left as it was.
    /// </summary>
    private void FillUpQucikFriendMatchPlayerList(ref ELNONEX.Networking.Messages.SetUpCustomMatch.Data data)
    {
        LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(false);
        if (localPlayer == null)
        {
            RiDebug.LogError("Fatal error, unable to get player data!");
            return;
        }

        // player data
        List<SingleGroupMatchFriend> members = m_groupMatchUi.m_MemberSelectionUi.m_GroupFriendUis;
        data.players = new ELNONEX.Networking.Messages.SetUpCustomMatch.PlayerData[1];  // Add playe only
        data.players[0].userID = localPlayer.UserId; // set host user id
        data.players[0].team = 0;
        data.players[0].playerName = localPlayer.Name;
    }

    private void FillUpPlayerList(ref ELNONEX.Networking.Messages.SetUpCustomMatch.Data data)
    {
        // player data
        List<SingleGroupMatchFriend> members = m_groupMatchUi.m_MemberSelectionUi.m_GroupFriendUis;
        // One slot per player for both teams, e.g. teamSize 2 gives 4 slots. Chosen members come
        // first, then AI and empty slots, so the counts must sum to this length.
        data.players = new ELNONEX.Networking.Messages.SetUpCustomMatch.PlayerData[data.teamSize * 2];
        // Tracks the last written slot. It starts at -1 so that the first member lands in slot 0.
        int index = -1;

        int redTeamCount = 0;
        int blueTeamCount = 0;
        // Members with a team are written first, in list order. The red and blue counts record how
        // many human slots each team already has.
        for(int i = 0; i < members.Count; ++i)
        {
            if(members[i].GetSelectedTeam() != ri.MainGame.TeamType.NONE)
            {
                index++;
                data.players[index].userID = members[i].m_UserId;
                data.players[index].team = (byte)members[i].GetSelectedTeam();
                data.players[index].playerName = members[i].GetUserName();

                switch (members[i].GetSelectedTeam())
                {
                    case TeamType.Red:
                        redTeamCount++;
                        break;

                    case TeamType.Blue:
                        blueTeamCount++;
                        break;
                }
            }
        }

        // fill in AI players
        int requiredCount = data.teamSize - m_groupMatchUi.m_MemberSelectionUi.m_matchMemberRedNum;
        // These two calls pass isAI false, so their slots get userID 0. Worked example: teamSize
        // 2, red and blue member counts of 2, and one member chosen per team. Slots 0 and 1 hold
        // those members and index is 1, so both calls here get count 0.
        AddMember(data.players, false, index, requiredCount, ri.MainGame.TeamType.Red);
        index += requiredCount;
        requiredCount = data.teamSize - m_groupMatchUi.m_MemberSelectionUi.m_matchMemberBlueNum;
        AddMember(data.players, false, index, requiredCount, ri.MainGame.TeamType.Blue);
        index += requiredCount;

        // fill in human player
        requiredCount = m_groupMatchUi.m_MemberSelectionUi.m_matchMemberRedNum - redTeamCount;
        // These calls pass isAI true, so each slot gets userID -1. Continuing the example, slot 2
        // is written as Red and slot 3 as Blue.
        AddMember(data.players, true, index, requiredCount, TeamType.Red);
        index += requiredCount;
        requiredCount = m_groupMatchUi.m_MemberSelectionUi.m_matchMemberBlueNum - blueTeamCount;
        AddMember(data.players, true, index, requiredCount, TeamType.Blue);

    }

    /// <summary>
    /// index is the last filled slot; entries are written from index+1 to index+count. userID -1
    /// marks AI and 0 a slot left empty. Count of zero or less writes nothing.
    /// </summary>
    private void AddMember( ELNONEX.Networking.Messages.SetUpCustomMatch.PlayerData[] data, bool isAI, int index, int count, ri.MainGame.TeamType type )
    {
        // Array elements are written in place. Writing past the end throws, so index + count must
        // stay below data.Length.
        for(int i = 0; i < count; ++i)
        {
            index++;
            data[index].userID = isAI ? -1 : 0;
            data[index].team = (byte)type;
        }
    }

    /// <summary>
    /// Looks up the bill cost for p_num members. When the cost table or the entry is missing, the
    /// label shows -- and m_matchCost becomes -1.
    /// </summary>
    public void UpdateMatchCostText( int p_num )
    {
        if( null == Services.Get<MainGameDataManager>().m_GroupMatchCostData )
        {
            m_costText.text = "--";
            m_matchCost = -1; // indicates it's invalid.
            return;
        }

        ELNONEX.RB.Data.GroupMatchCostData data =Services.Get<MainGameDataManager>().m_GroupMatchCostData.GetDataByTeamNum( p_num );
        if( null != data )
        {
            m_costText.text = data.cost.ToString();
            m_matchCost = data.cost;
        }
        else
        {
            m_costText.text = "--";
            m_matchCost = -1; // indicates it's invalid.
        }
    }

    void ResizeTheBg()
    {
        float curRatio = (float)Screen.width / (float)Screen.height;

        if( null == m_gridRoot )
        {
            return;
        }
        
        // For example, 1024x768 gives 1.3333, which falls inside the 1.3233 to 1.3433 band, so the
        // 1720 cell width is used. 1920x1080 gives 1.7778, so the 1968 width is used.
        if( curRatio <= 1.3433334f && curRatio >= 1.3233334f ) // 4:3
        {
            m_gridRoot.cellSize = new Vector2( 1720f, 460f );
        }
        else
        {
            m_gridRoot.cellSize = new Vector2( 1968f, 460f );
        }
    }
}
