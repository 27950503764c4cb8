/*
 * Rematch panel shown after a match. Setup fills the orange slots from the red stats and the blue
 * slots from the blue stats, hides unused slots, and shows the group match cost for the total
 * player count. Awake subscribes to the ready and reject events. Each ready event ticks that
 * player's check mark and recounts who is still waiting, and once nobody is, the real start button
 * is shown in a group match. Start sends the leave-rematch event carrying the current custom
 * match's players and sets the custom, group and rematch flags. A reject shows a dialog and leaves
 * after one second.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ELNONEX.Event;
using ELNONEX.Networking.Messages;
using ELNONEX.RB.Data;
using static GameEventTypes;

public class ReMatchUi : MonoBehaviour
{
	[SerializeField]
	ReMatchSinglePlayerUi[] m_orangePlayers;

	[SerializeField]
	ReMatchSinglePlayerUi[] m_bluePlayers;

	[SerializeField]
	Button m_startReMatchBtn;

	[SerializeField]
	Button m_iAmReadyBtn;

	[SerializeField]
	Button m_leaveReMatchBtn;

	[SerializeField]
	TextMeshProUGUI m_waitingForPlayersText;

	//Challenge
	[SerializeField]
	GameObject m_costInfoRoot;

	[SerializeField]
	TextMeshProUGUI m_costText;

	[SerializeField]
	GameObject m_startReMatchBtnDisabled;

	/// <summary>
	/// Kept so that OnDestroy can unsubscribe the two handlers registered in Awake.
	/// </summary>
	GameEventListener m_eventListener;

	GamePlayerStats.Data m_data;


	void Awake()
	{
		m_eventListener = new GameEventListener();
		m_eventListener.ListenForEvent( EGameEvents.Challenge_ReadyToReMatch, OnGetOtherReadyToRematch );
        m_eventListener.ListenForEvent( EGameEvents.Challenge_RejectReMatch, OnRecvRejctRematch );
    }

    public void Setup(GamePlayerStats.Data p_data)
    {
        m_data = p_data;

        for(int i=0; i< m_orangePlayers.Length; i++)
        {
            // Slots beyond the number of stats are hidden. Later readiness checks skip hidden
            // slots.
            if(i < m_data.redStats.Length)
            {
                m_orangePlayers[i].Setup( m_data.redStats[i] );
            }
            else
            {
                m_orangePlayers[i].Hide();
            }
        }

        for(int i=0; i< m_bluePlayers.Length; i++)
        {
            if(i < m_data.blueStats.Length)
            {
                m_bluePlayers[i].Setup( m_data.blueStats[i] );
            }
            else
            {
                m_bluePlayers[i].Hide();
            }
        }

        //Challenge
        GroupMatchCostDataArray tempGroupMatchCostData = ELNONEX.Utils.Services.Get<MainGameDataManager>().m_GroupMatchCostData;
        if( null != tempGroupMatchCostData )
        {
            // Looked up by the total player count, so 2 red and 2 blue players ask for entry 4. If
            // the manager data or the entry is null, the cost text keeps its previous value.
            GroupMatchCostData tempData = tempGroupMatchCostData.GetDataByTeamNum( m_data.redStats.Length + m_data.blueStats.Length );
            if( null != tempData )
            {
                m_costText.text = tempData.cost.ToString();
            }
        }
    }

    public void OnIamReadyBtnClick()
    {
        // Only hides the ready and leave buttons; this method sends no event.
        m_iAmReadyBtn.gameObject.SetActive( false );
        m_leaveReMatchBtn.gameObject.SetActive( false );
    }

    public void OnLeaveReMatchBtnClick()
    {
        ELNONEX.Utils.Services.Get<EventManager>().SendEvent( EGameEvents.MainMenu_LeaveRematch );
    }

    public void OnStartReMatchBtnClick()
    {
        GroupMatchPlayerData tempGroupData = new GroupMatchPlayerData();
        // Player list and team size come from the network manager's custom match, not from the
        // slot data. Only display names are taken from the slots.
        for(int i=0; i< ELNONEX.Utils.Services.Get<NetworkDataManager>().CustomMatch.players.Length; i++)
        {
            ELNONEX.Challenge.Player tempPlayer = new ELNONEX.Challenge.Player();
            tempPlayer.userId = ELNONEX.Utils.Services.Get<NetworkDataManager>().CustomMatch.players[i].userID;
            tempPlayer.playerName = GetPlayerNameById( ELNONEX.Utils.Services.Get<NetworkDataManager>().CustomMatch.players[i].userID );
            // Casts the network team value directly to the TeamType enum.
            tempPlayer.team = (ri.MainGame.TeamType)ELNONEX.Utils.Services.Get<NetworkDataManager>().CustomMatch.players[i].team;
            tempGroupData.players.Add( tempPlayer );
        }
        tempGroupData.teamSize = ELNONEX.Utils.Services.Get<NetworkDataManager>().CustomMatch.teamSize;

        RiDebug.Log( "Try to re-match, must go back to lobby firstly" );

        ELNONEX.Utils.Services.Get<EventManager>().SendEvent( EGameEvents.MainMenu_LeaveRematch, tempGroupData );
        ELNONEX.Utils.Services.Get<NetworkDataManager>().IsCustomMatch = true;
        ELNONEX.Utils.Services.Get<NetworkDataManager>().IsGroupMatch  = true;
        ELNONEX.Utils.Services.Get<NetworkDataManager>().IsReMatch     = true;
    }

    public void EnableIamReadyBtn(bool p_enable)
    {
        m_iAmReadyBtn.gameObject.SetActive( p_enable );
    }

    public void EnableLeaveReMatchBtn(bool p_enable)
    {
        m_leaveReMatchBtn.gameObject.SetActive( p_enable );
    }

    int CheckHowManyNotReady()
    {
        // Starts from the total player count and subtracts each visible, checked slot. For
        // example, 3 red and 3 blue players with 4 ticks gives 2.
        int tempNotReady = m_data.redStats.Length + m_data.blueStats.Length;
        for(int i=0; i< m_orangePlayers.Length; i++)
        {
            if( m_orangePlayers[i].gameObject.activeSelf && m_orangePlayers[i].GetCheckMarkStatus() )
            {
                tempNotReady -= 1;
            }
        }

        for(int i=0; i< m_bluePlayers.Length; i++)
        {
            if( m_bluePlayers[i].gameObject.activeSelf && m_bluePlayers[i].GetCheckMarkStatus() )
            {
                tempNotReady -= 1;
            }
        }

        return tempNotReady;
    }

    bool CheckIfAllReady()
    {
        // Hidden slots are ignored, so this returns true when no slot is visible.
        for(int i=0; i< m_orangePlayers.Length; i++)
        {
            if( m_orangePlayers[i].gameObject.activeSelf && !m_orangePlayers[i].GetCheckMarkStatus() )
            {
                return false;
            }
        }

        for(int i=0; i< m_bluePlayers.Length; i++)
        {
            if( m_bluePlayers[i].gameObject.activeSelf && !m_bluePlayers[i].GetCheckMarkStatus() )
            {
                return false;
            }
        }

        return true;
    }

    string GetPlayerNameById( long p_userId)
    {
        // Searches orange before blue, hidden slots included, and returns the first match. An
        // empty string means no slot matched.
        for(int i=0; i< m_orangePlayers.Length; i++)
        {
           if( m_orangePlayers[i].m_Data.userID == p_userId )
           {
                return m_orangePlayers[i].m_Data.name;
           }
        }

        for(int i=0; i< m_bluePlayers.Length; i++)
        {
            if( m_bluePlayers[i].m_Data.userID == p_userId )
            {
                return m_bluePlayers[i].m_Data.name;
            }
        }

        return string.Empty;
    }

    EventResult OnGetOtherReadyToRematch(System.Object p_data)
    {
        // The payload is unboxed as a long user id, so any other boxed type throws
        // InvalidCastException.
        long tempUserId = (long)p_data;

        for(int i=0; i< m_orangePlayers.Length; i++)
        {
           if( m_orangePlayers[i].m_Data.userID == tempUserId )
           {
                m_orangePlayers[i].EnableCheckMark( true );
           }
        }

        for(int i=0; i< m_bluePlayers.Length; i++)
        {
            if( m_bluePlayers[i].m_Data.userID == tempUserId )
            {
                m_bluePlayers[i].EnableCheckMark( true );
            }
        }

        int tempHowManyNotReady = CheckHowManyNotReady();
        // The waiting text is written first and then cleared below when the count reaches zero or
        // less.
        m_waitingForPlayersText.text = string.Format( "Waiting for {0} players", tempHowManyNotReady );
        if(tempHowManyNotReady <= 0)
        {
            m_waitingForPlayersText.text = string.Empty;

            // When everyone is ready in a group match, the disabled placeholder is swapped for the
            // real start button. Otherwise the start button stays hidden.
            if( ELNONEX.Utils.Services.Get<NetworkDataManager>().IsGroupMatch )
            {
                m_startReMatchBtnDisabled.gameObject.SetActive( false );
                m_startReMatchBtn.gameObject.SetActive( true );
            }
            else
            {
                m_startReMatchBtn.gameObject.SetActive( false );
            }
            m_iAmReadyBtn.gameObject.SetActive( false );
        }
        else
        {
            if( ELNONEX.Utils.Services.Get<NetworkDataManager>().IsGroupMatch )
            {
                // While players are still missing in a group match, the disabled placeholder and
                // the cost info are shown.
                m_startReMatchBtnDisabled.gameObject.SetActive( true );
                m_costInfoRoot.gameObject.SetActive( true );
            }
        }

        return null;
    }

    EventResult OnRecvRejctRematch(System.Object p_data)
    {
        string tempPlayerName = p_data as string;
        GameObject tempMsgPopup = null;
        // No dialog appears when the payload is not a non-empty string, but the timer below still
        // leaves the rematch.
        if( !string.IsNullOrEmpty( tempPlayerName ) )
        {
            tempMsgPopup = PopupManager.Instance.LoadDialogBox( delegate( DialogueBoxUI p_popup ){
                p_popup.SetTitle( ELNONEX.LocalizationManager.Localize( 101 ) );
                p_popup.SetBodyText( string.Format( ELNONEX.LocalizationManager.Localize( 132 ), tempPlayerName ) );
            }, true);
        }

        // After one second the panel leaves the rematch and closes the victory results UI.
        // SetAsLastSibling moves the dialog to the end of its sibling order, so it draws above its
        // siblings.
        ELNONEX.Utils.Services.Get<ELNONEX.TimerManager>().Schedule( 1.0f, delegate(ELNONEX.Timer timer){
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent( EGameEvents.MainMenu_LeaveRematch );
            if( null != tempMsgPopup )
            {
                tempMsgPopup.transform.SetAsLastSibling();
            }

            MainUiManager.Instance.CloseVictoryResultUI();
        });

        return null;
    }

    void OnDestroy()
    {
        // Unsubscribes both events before destroying the listener. Setting the field to null means
        // a repeated call does nothing.
        if(m_eventListener!=null)
        {
            m_eventListener.StopListeningForEvent( EGameEvents.Challenge_ReadyToReMatch );
            m_eventListener.StopListeningForEvent( EGameEvents.Challenge_RejectReMatch );
            m_eventListener.Destroy();
            m_eventListener = null;
        }
    }
}
