/*
 * A list entry for one match stadium, filled from a StadiumResData by Setup and redrawn by
 * RefreshUi. RefreshUi picks a locked layout showing the unlock cost or an unlocked layout showing
 * entry cost and reward, and masks paid matches when offline. OnEnterClicked stops paid matches
 * without network, offers unlocking for locked stadiums, starts free practice directly, and
 * otherwise hands the match to the confirmation UI given by SetConfirmUi. Unlocking opens a
 * loading window and waits for event 772, whose boolean payload decides whether to unlock and
 * redraw. Starting a match resets the AI car id arrays and sends event 651.
 */
using ELNONEX;
using ELNONEX.Event;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SingleMatchItem : MonoBehaviour
{
    private StadiumResData m_matchSetting;
    NetworkReachability reachabilty;

    [SerializeField]
    private Image m_bg;
    [SerializeField]
    private Image m_stadiumImg;
    [SerializeField]
    private Image m_titleLogo;
    [SerializeField]
    private TextMeshProUGUI m_title;
    [SerializeField]
    private TextMeshProUGUI m_desc;
    [SerializeField]
    private TextMeshProUGUI m_entryCost;
    [SerializeField]
    private TextMeshProUGUI m_reward;
    [SerializeField]
    private TextMeshProUGUI m_unlockCost;
    [SerializeField]
    private GameObject m_lockedPart;
    [SerializeField]
    private GameObject m_unlockedPart;
    [SerializeField]
    private GameObject m_offlineMask;

    private MatchConfirmatioinUi m_confirmUi;
    private EventListener m_eventListener;
    private GameObject m_loadingWindow;

    public void Setup( StadiumResData p_setting )
    {
        // Setup must run before RefreshUi or OnEnterClicked, because both read m_matchSetting
        // without a null check.
        m_matchSetting = p_setting;
        RefreshUi();
    }

    public void ShowStadium( bool p_show )
    {
        m_stadiumImg.gameObject.SetActive( p_show );
    }

    public void ShowBg( bool p_show )
    {
        m_bg.gameObject.SetActive( p_show );
    }

    public void RefreshUi()
    {
        m_title.text = m_matchSetting.displayName;
        m_desc.text = m_matchSetting.desc;
        // Resources.Load returns null for a missing path, which leaves the image with no sprite.
        m_titleLogo.sprite = Resources.Load<Sprite>( m_matchSetting.titleLogo );
        m_stadiumImg.sprite = Resources.Load<Sprite>( m_matchSetting.backgroundImage );

        m_stadiumImg.gameObject.SetActive( true );
        m_bg.gameObject.SetActive( true );

        // The offline mask covers only paid matches. For example, a fee of 50 while offline shows
        // the mask, while a fee of 0 stays unmasked.
        if (Tools.Network.CheckNetwork())
        {
            m_offlineMask.SetActive(false);
        }
        else
        {
            if (m_matchSetting.m_serverData.data.entry_fee > 0)
            {
                m_offlineMask.SetActive(true);
            }else
            {
                m_offlineMask.SetActive(false);
            }
        }

        if ( !m_matchSetting.IsLocked() )
        {
            m_lockedPart.SetActive( false );
            m_unlockedPart.SetActive( true );

            if ( m_matchSetting.m_serverData.data.entry_fee > 0 )
            {
                // The sprite tag inlines icon 3 from the TextMeshPro sprite asset before the fee.
                m_entryCost.text = string.Format( "ENTRY COST\n <sprite=3>{0}", m_matchSetting.m_serverData.data.entry_fee );
                m_entryCost.gameObject.SetActive( true );
            }
            else
            {
                m_entryCost.gameObject.SetActive( false );
            }

            // A reward of 0 or less does not hide the label; it shows "PRACTICE" instead.
            if ( m_matchSetting.GetReward() > 0 )
            {
                m_reward.text = string.Format( ELNONEX.LocalizationManager.Localize( 234 ), m_matchSetting.GetReward() );
                m_reward.gameObject.SetActive( true );
            }
            else
            {
                m_reward.text = "PRACTICE";
                m_reward.gameObject.SetActive( true );
            }

            // Clearing the material draws the stadium image with the default UI material; the
            // locked branch leaves the material untouched.
            m_stadiumImg.material = null;
        }
        else
        {
            m_lockedPart.SetActive( true );
            m_unlockedPart.SetActive( false );

            m_unlockCost.text = string.Format("{0}   <sprite=3>", m_matchSetting.m_serverData.data.unlock_cost );
        }

        // Activates the item even if Setup was called on an inactive object.
        gameObject.SetActive( true );
    }

    public void SetConfirmUi( MatchConfirmatioinUi p_confirmUi )
    {
        m_confirmUi = p_confirmUi;
    }

    public void OnEnterClicked()
    {
        // The network check applies only to paid matches, and an unreachable network returns here
        // with no message shown.
        if(m_matchSetting.m_serverData.data.entry_fee > 0)
            if(!CheckNetwork())
            {
                return;
            }

        if ( m_matchSetting.IsLocked() )
        {
            PopupManager.Instance.LoadDialoguePopup(( DialoguePopup p_popup ) =>
            {
                p_popup.transform.SetAsLastSibling();

                p_popup.SetTitleText( ELNONEX.LocalizationManager.Localize( 37 ) );
                p_popup.SetBodyText( string.Format( ELNONEX.LocalizationManager.Localize( 38 ), m_matchSetting.m_serverData.data.unlock_cost ) );
                p_popup.SetButtonCount( 2 );
                p_popup.SetRightButtonCallback( OnUnlockStadiumCb );
            });
        }
        else
        {
            // Free practice is identified only by its title logo path. It skips the confirmation
            // UI and starts the match at once, so a changed path in the data would send it through
            // confirmation instead.
            if(m_matchSetting.titleLogo == "UI/Logo_FreePractice")
            {
                EnterMatchClickedImp();
            }
            else
            {
                // m_confirmUi must already be set through SetConfirmUi; it receives this item's
                // reference, then the setting, and is then shown.
                m_confirmUi.SetSingleMatchItemRef( this );
                m_confirmUi.Setup( m_matchSetting );
                m_confirmUi.Show( gameObject );
            }
        }
    }

    private void OnUnlockStadiumCb()
    {
        // The loading window loads asynchronously, and its GameObject is stored only when the load
        // callback runs.
        PopupManager.Instance.LoadFromResThenShowWindowAsync<SimpleLoadingUI>("Assets/Bundles/UIPrefabs/SimpleLoadingUI.prefab",
            p_popup =>
            {
                m_loadingWindow = p_popup.gameObject;
            },
            "ui_prefabs", true, false, false, false );

        // Created on the first unlock attempt and reused after that.
        if(m_eventListener == null)
            m_eventListener = new GameEventListener();

        // The handler stops listening on the first event 772, so each unlock attempt handles a
        // single result.
        m_eventListener.ListenForEvent( 772, OnUnlockedArena, 0 );
    }

    private EventResult OnUnlockedArena(object evtData)
    {
        // Unsubscribing first keeps a repeated event from running this handler again.
        m_eventListener.StopListeningForEvent( 772 );
        PopupManager.Instance.CloseWindow( m_loadingWindow );

        // Only a true boolean payload unlocks and redraws. A null or false payload just closes the
        // loading window.
        if ( evtData != null && ( bool )evtData )
        {
            m_matchSetting.SetUnlock();
            RefreshUi();
        }

        return null;
    }

    public void EnterMatchClickedImp()
    {
        // The camera on CameraCanvas is looked up by name on each call and switched to clear depth
        // only.
        GameObject camera = GameObject.Find("CameraCanvas");
        camera.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;

        ELNONEX.Utils.Services.Get<MainGameDataManager>().m_RedTeamAiCarIds = null;
        ELNONEX.Utils.Services.Get<MainGameDataManager>().m_BlueTeamAiCarIds = null;
        // Both arrays are replaced with new zero-filled arrays sized by the network manager's red
        // and blue AI car counts.
        ELNONEX.Utils.Services.Get<MainGameDataManager>().m_RedTeamAiCarIds = new int[ ELNONEX.Utils.Services.Get<NetworkDataManager>().AI_RED_CAR_NUM ];
        ELNONEX.Utils.Services.Get<MainGameDataManager>().m_BlueTeamAiCarIds = new int[ ELNONEX.Utils.Services.Get<NetworkDataManager>().AI_BLUE_CAR_NUM ];

        // The match-making event carries the NORMAL type and this stadium's data as event 651.
        GameEventTypes.EventStartMactchMakingData eventData = new GameEventTypes.EventStartMactchMakingData();
        eventData.Type = NetworkDataManager.MatchMakingType.NORMAL;
        eventData.StadiumResData = m_matchSetting;

        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent( 651, eventData, false );
    }

    /// <summary>
    /// Any reachability other than NotReachable counts as online; it reports that a network route
    /// exists, not that the server can be reached.
    /// </summary>
    private bool CheckNetwork()
    {
        bool networkStatus = false;
        reachabilty = Application.internetReachability;
        if (reachabilty == NetworkReachability.NotReachable)
        {
            networkStatus = false;
        }
        else
        {
            networkStatus = true;
        }
        return networkStatus;
    }

    /// <summary>
    /// The right button switches the local player's joystick to DPad and then starts the match.
    /// HandleFirstMatchNotPlayed differs only in its body text.
    /// </summary>
    private void HandleFirstMatchPlayed()
    {
        PopupManager.Instance.LoadDialoguePopup( ( DialoguePopup p_popup ) =>
        {
            p_popup.transform.SetAsLastSibling();

            p_popup.SetTitleText( ELNONEX.LocalizationManager.Localize( 121 ) );
            p_popup.SetBodyText( ELNONEX.LocalizationManager.Localize( 122 ) );
            p_popup.SetRightButtonCallback( () =>
            {
                ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(false).SetJoystickType( ri.Joystick.JoyStickType.DPad );
                EnterMatchClickedImp();
            });
        });
    }

    private void HandleFirstMatchNotPlayed()
    {
        PopupManager.Instance.LoadDialoguePopup(( DialoguePopup p_popup ) =>
        {
            p_popup.transform.SetAsLastSibling();

            p_popup.SetTitleText( ELNONEX.LocalizationManager.Localize( 121 ) );
            p_popup.SetBodyText( ELNONEX.LocalizationManager.Localize( 123 ) );
            p_popup.SetRightButtonCallback( () =>
            {
                ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(false).SetJoystickType( ri.Joystick.JoyStickType.DPad );
                EnterMatchClickedImp();
            });
        });
    }

    /// <summary>
    /// Both are hidden on disable. RefreshUi turns them back on, so an earlier ShowStadium(false)
    /// or ShowBg(false) does not survive a refresh.
    /// </summary>
    private void OnDisable()
    {
        m_stadiumImg.gameObject.SetActive( false );
        m_bg.gameObject.SetActive( false );
    }
}
