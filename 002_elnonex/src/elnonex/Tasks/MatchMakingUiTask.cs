/*
 * Drives the 3D matchmaking screen from first server room state to the start of battle. The
 * constructor preloads one MatchMakingView and subscribes to network, challenge and button events.
 * Room-state updates are held back until the task is visible and the opening animation has
 * finished. After that, each new player gets a showcase car that loads asynchronously, and the
 * title, countdown and buttons are refreshed. A full room starts a timed sequence of coin and
 * jackpot animations. Start battle waits for m_carLoadingCount to reach zero and then plays the
 * close animation, so both paths share that counter and the m_isStartBattle flag.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;

namespace ELNONEX.Tasks
{
    using System.Collections.Generic;
    using ELNONEX.Challenge;
    using ELNONEX.Event;
    using ELNONEX.HTTPRequests;
    using ELNONEX.Networking.Client;
    using ELNONEX.Networking.Messages;
    using static ELNONEX.Networking.Messages.RoomState;
    using ELNONEX.Service;
    using ELNONEX.StateManagement;
    using ELNONEX.UI.Views;
    using ELNONEX.Utils;
    using ri.MainGame;

    using LiteNetLib;

    using Data = ELNONEX.Networking.Messages.RoomState.Data;

    /// <summary>
    /// Handles matchmaking visual for game startup
    /// </summary>
    public class MatchMakingUiTask : Task
    {
#pragma warning disable 414

        /// <summary>
        /// Delay in seconds that PlayFinishAnimation waits before playing the close animator, so
        /// loaded cars stay on screen at least this long.
        /// </summary>
        private float     WatchCarMinSec                = 1.5f;            // Minimun time to watch the 3D car
        private MatchMakingView              m_matchView;                 // A MatchMakingView of this UI task
        /// <summary>
        /// A null value means the car load was requested but has not finished yet. Because the key
        /// already exists, HandleRoomUpdateState will not request a second car for the same player.
        /// </summary>
        private Dictionary< int, GameObject> m_playerCars = new Dictionary<int, GameObject>(); // Player ID and Car for watching while matchmaking
        private float m_shadowHeight                  = -9f;
        private float m_shadowFarPlane                = 300f;
        private float m_shadowFOV                     = 35f;
        /// <summary>
        /// Set to true by OnCancel and read by OnChallengeTimeout, which uses it to decide whether
        /// to swap the cancel button for the quit and add-AI buttons.
        /// </summary>
        bool          m_isPrivateClickCancel          = false;
        /// <summary>
        /// Recomputed by SetGroupMatchPlayerName on every show. UpdateNetworkTitleText subtracts
        /// the human cars from it to get the waiting count.
        /// </summary>
        private int   m_customMatchPlayerCount        = 0;
        /// <summary>
        /// Holds every dust effect created by AddDust, so DestroyInstantiateObjects can remove them
        /// together with the cars.
        /// </summary>
        private List<GameObject> m_carDustParticle    = new List<GameObject>();
        /// <summary>
        /// Guard that lets PlayAllReadyAnim run its sequence once per showing. SetupVisualization
        /// clears it.
        /// </summary>
        private bool  m_isAllSearchingStop             = false;
        /// <summary>
        /// Slot index for the next loaded orange car. It grows in load-completion order, and it
        /// also grows when the view has no root for that slot.
        /// </summary>
        private int   m_tempOrangeTeamCounter         = 0;
        /// <summary>
        /// Slot index for the next loaded blue car, with the same rules as the orange counter.
        /// </summary>
        private int   m_tempBlueTeamCounter           = 0;
        /// <summary>
        /// True when a room state arrived while the task was hidden or still animating in. Only the
        /// latest such state is kept, in m_stateDatas. Resume or OnOpenAnimFinish replays it.
        /// </summary>
        private bool  m_hasServerDataWhenEnvisible    = false;
        private Data  m_stateDatas;
        private bool  m_openAnimFinish                = false;
        /// <summary>
        /// Number of CreateVehicle requests that OnCarLoaded has not answered yet. The close
        /// animation waits for this to reach zero once battle has started.
        /// </summary>
        private int   m_carLoadingCount               = 0;
        /// <summary>
        /// Set by OnNetworkStartBattle. If cars are still loading, the last OnCarLoaded callback
        /// plays the finish animation instead.
        /// </summary>
        private bool  m_isStartBattle                 = false;
#pragma warning restore 414



        /// <summary>
        /// Constructor for matchmaking ui task
        /// </summary>
        public MatchMakingUiTask()
        {
            // One view instance serves the whole life of the task. Show only transitions it in and
            // out, and Destroy tears it down.
            m_matchView = new MatchMakingView();

            m_matchView.Preload(null);

            //! Listen for event
            ListenForEvent(EGameEvents.Bullet_NetworkRoomState_UpdateState, HandleRoomUpdateState);
            ListenForEvent(EGameEvents.Network_EnterBattle, OnNetworkEnterBattle, 99);
            ListenForEvent(EGameEvents.Challenge_ReceivedReject, OnReject);
            ListenForEvent(EGameEvents.Challenge_TimeOut, OnChallengeTimeout);

            ListenForEvent(EGameEvents.UI_MatchMaking_CancelPressed, HandleCancelClicked);
            ListenForEvent(EGameEvents.UI_MatchMaking_CancelQuickMatchPressed, HandleCancelQuickMatchClicked);
            ListenForEvent(EGameEvents.UI_MatchMaking_QuitMatchPressed, HandleQuitClicked);
            ListenForEvent(EGameEvents.UI_MatchMaking_TryAgainPressed, HandleTryAgainClicked);
            ListenForEvent(EGameEvents.UI_MatchMaking_AddAIPressed, HandleAddAIClicked);
            ListenForEvent(EGameEvents.Network_StartBattle, OnNetworkStartBattle);
            ListenForEvent(EGameEvents.UI_MatchMaking_OpenAnimationFinish, OnOpenAnimFinish);
        }

        /// <summary>
        /// Destroy this UI Task
        /// </summary>
        public override void Destroy()
        {
            // Order of teardown: base task first, then the spawned cars and dust, then the view,
            // and finally the matchmaking HUD is hidden by event.
            base.Destroy();
            DestroyInstantiateObjects();

            if (m_matchView != null)
            {
                m_matchView.Destroy();
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.Screen_Matchmaking, false); //! Hide matchmaking hud.
        }

        /// <summary>
        /// Pause this UI Task
        /// </summary>
        public override void Pause()
        {
          // Pausing only hides the screen. Cars and counters stay, and room updates that arrive
          // meanwhile are buffered by HandleRoomUpdateState.
          Visible = false;
        }

        /// <summary>
        /// Resume this UI Task
        /// </summary>
        public override void Resume()
        {
          // Visible is restored inside the wipe callback, and only then is a buffered room state
          // replayed. Replaying earlier would buffer the data again, because HandleRoomUpdateState
          // checks Visible.
          MainUiManager.Instance.PlayWipeTransition(
                    ()=>
                    {
                            Visible = true;   
                            if ( m_hasServerDataWhenEnvisible )
                            {
                                m_hasServerDataWhenEnvisible = false;
                                HandleRoomUpdateState(m_stateDatas);
                            }
                    }
           );
        }

        /// <summary>
        /// Show this task
        /// </summary>
        /// <param name="show">if set to <c>true</c> [show].</param>
        public override void Show ( bool show )
        {
            // Showing resets all matchmaking state before the entrance transition. Hiding removes
            // the spawned 3D objects before the exit transition.
            if (show)
            {
                SetupVisualization();

                // Entrance animation
                m_matchView.TransitionIn();

                Services.Get<EventManager>().SendEvent(EGameEvents.Screen_Matchmaking, true); //! Show matchmaking hud.
                Services.Get<EventManager>().SendEvent(EGameEvents.Sound_Stop_Lobby, false);

                // Hides the initial loading screen and the main background while matchmaking is on
                // screen.
                MainUiManager.Instance.ShowInitLoadingScreen(false);
                MainUiManager.Instance.ShowMainBg(false);
                
            }
            else
            {
                DestroyInstantiateObjects();
                Services.Get<EventManager>().SendEvent(EGameEvents.Screen_Matchmaking,false); //! Hide matchmaking hud.

                // Exit animation
                m_matchView.TransitionOut();
            }
        }

        /// <summary>
        /// Update this UI task according to framerate.
        /// </summary>
        /// <param name="deltaTime">Time since previous update.</param>
        public override void Update(float deltaTime) {}

        /// <summary>
        /// Remove all instantiated 3D object.
        /// </summary>
        private void DestroyInstantiateObjects()
        {
            // Cars that carry a BulletVehicle use its own DestroyObj, and other objects are
            // destroyed directly. Null placeholders for cars that are still loading are skipped.
            foreach ( var car in m_playerCars )
            {
                if ( car.Value == null) continue;
   
                BulletVehicle tempVehicle = car.Value.GetComponent<BulletVehicle>();
                if (null != tempVehicle )
                {
                    tempVehicle.DestroyObj();
                }
                else 
                    GameObject.Destroy(car.Value);
            }

            // Clearing the map also removes the null placeholders, so a later room state will
            // request cars for those players again.
            m_playerCars.Clear();

            if (m_carDustParticle.Count != 0)
            {
                for (int i = 0; i < m_carDustParticle.Count; i++)
                {
                    GameObject.Destroy( m_carDustParticle[i]);
                }
            }
            
            m_carDustParticle.Clear();
        }

        /// <summary>
        /// Setup visual for the matchmaking
        /// </summary>
        private void SetupVisualization()
        {
            //! Clear hud and visibility.
 
            m_playerCars.Clear();

            // Until the open-animation event sets this again, HandleRoomUpdateState only buffers
            // incoming data.
            m_openAnimFinish = false;

            m_tempBlueTeamCounter    = 0;
            m_tempOrangeTeamCounter  = 0;

            m_isAllSearchingStop     = false;
            m_carLoadingCount        = 0;
            m_isStartBattle          = false;

            // Cancel, add-AI and quit buttons start hidden. Later countdown updates or a timeout
            // reveal them.
            m_matchView.SetCancelBtnVisible(false);
            m_matchView.SetAddAiBtnVisible(false);
            m_matchView.SetQuitMatchBtnVisible(false);
            // Refreshes m_customMatchPlayerCount from the current custom-match data before any
            // room state is handled.
            SetGroupMatchPlayerName();
        }

        /// <summary>
        /// Create car for showing in matchmaking
        /// </summary>
        /// <param name="data">Data for creating car</param>
        private void CreateCar(PlayerData data)
        {
            // The pending count and the null placeholder are recorded before the request, so the
            // callback's decrement and replacement always have something to match.
            m_carLoadingCount++;
            m_playerCars[(int)data.playerId] = null;
            // The PlayerData comes back unchanged as the callback's object argument.
            Services.Get<GameVehicleManager>().CreateVehicle(data.selectedCarId, OnCarLoaded, data);
        }

        private void OnCarLoaded( GameObject tempObj, object data ) 
        {
            // Decremented before the failure check, so a failed load still counts as finished.
            m_carLoadingCount--;

           PlayerData playerData = (PlayerData)data; 
            // When the load fails, the player's map entry stays null and no slot counter moves. If
            // battle has started and this was the last pending load, the close animation still
            // plays.
            if ( null == tempObj)
            {
                RiDebug.LogError( "Unable to create car id : " + playerData.selectedCarId);
                if ( m_carLoadingCount <=0 && m_isStartBattle)
                {
                    PlayFinishAnimation();
                }
                return;
            }

            // Stays at zero when the view has no root for the slot or the team is unknown. The car
            // then slides to the origin.
            Vector3 endPos = Vector3.zero;
            // Orange cars are placed under the view's red-team roots. Slot n uses start and end
            // transforms from index n.
            if ( playerData.teamType == TeamType.Orange)// Team A 
            {
                var tempTrans = m_matchView.GetRedTeamRoot( m_tempOrangeTeamCounter );
                if ( tempTrans != null) 
                {
                    tempObj.transform.SetParent( tempTrans );
		            tempObj.transform.position     = m_matchView.GetTeamStartPosition( playerData.teamType, m_tempOrangeTeamCounter );
		            tempObj.transform.rotation     = m_matchView.GetTeamStartRotation( playerData.teamType, m_tempOrangeTeamCounter );
		            // Showcase cars are scaled up 3.5 times compared with their prefab scale.
		            tempObj.transform.localScale   = Vector3.one * 3.5f;
                    endPos = m_matchView.GetTeamEndPosition(playerData.teamType, m_tempOrangeTeamCounter);
                }
                m_tempOrangeTeamCounter++;
            }
            else if (playerData.teamType == TeamType.Blue)// Team B
            {
                var tempTrans = m_matchView.GetBlueTeamRoot( m_tempBlueTeamCounter );
                if ( tempTrans != null) 
                {
                    tempObj.transform.SetParent( tempTrans );
		            tempObj.transform.position     = m_matchView.GetTeamStartPosition( playerData.teamType, m_tempBlueTeamCounter );
		            tempObj.transform.rotation     = m_matchView.GetTeamStartRotation( playerData.teamType, m_tempBlueTeamCounter );
		            tempObj.transform.localScale   = Vector3.one * 3.5f;
                    endPos = m_matchView.GetTeamEndPosition(playerData.teamType, m_tempBlueTeamCounter);
                }
                // Blue cars fill the blue-team roots in the same way, with their own counter.
                m_tempBlueTeamCounter++;
            }
            else 
            {
                RiDebug.LogError("Unknown team type : " + playerData.teamType.ToString());
            }

            // Names the object after the player id, for example "CarForPlayer3".
            tempObj.name = "CarForPlayer" + playerData.playerId.ToString();
            BulletVehicle tempVehicle = tempObj.GetComponent<BulletVehicle>();
            if ( null != tempVehicle)
            {
                tempVehicle.ShowCarName3D( playerData.playerName , playerData.teamType, m_matchView.Get3DCameraTrans());
                // Updates stop and the BRigidBody is disabled, so the car is not simulated while
                // NonePhysicalMoveTo slides it to endPos over 0.8 seconds.
                tempVehicle.StopUpdate = true;
                tempVehicle.NonePhysicalMoveTo(endPos, 0.8f);
                var tempBRigibody = tempObj.GetComponent<BulletUnity.BRigidBody>();
                if( tempBRigibody != null)
                {
                    tempBRigibody.enabled = false;
                }
            }
            else 
                RiDebug.LogError("Unable to get BulletVehicle from the car game object");

           // Moves the car to the podium_base layer. AddDust puts the dust on the same layer.
           GameObjectUtils.ChangeLayer( tempObj, "podium_base" );
        

            // Replaces the null placeholder that CreateCar stored under the same player id.
            m_playerCars[(int)playerData.playerId] = tempObj;

            // Add dust
            AddDust(m_playerCars[(int)playerData.playerId]);


            // The count includes placeholders for cars still loading. For example, three map
            // entries with PLAYER_NUM 4 shows "get ready 3/4".
            m_matchView.SetGetReadyText(LocalizationManager.Localize("gui_matchmakingui_get_ready")+" "+m_playerCars.Count.ToString()+ "/"+Services.Get<NetworkDataManager>().PLAYER_NUM.ToString());

            // Covers the case where start battle arrived while cars were still loading. The last
            // load to finish triggers the close.
            if ( m_carLoadingCount <=0 && m_isStartBattle)
            {
                PlayFinishAnimation();
            }
        }

        private void AddDust(GameObject vehicleObj)
        {
            // The dust prefab is loaded by resource path each time a car arrives.
            var objTemp  =  Services.Get<ResourceManager>().Load("Model/CarDustParticles");
            if (null != objTemp)
            {
                var effectObject = GameObject.Instantiate(objTemp) as GameObject;
                m_carDustParticle.Add(effectObject);

                // The prefab is expected to carry CarDustEffectInstaller, and its transform
                // becomes a child of the car.
                var tempDust = effectObject.GetComponent<CarDustEffectInstaller>();
                tempDust.transform.SetParent(vehicleObj.transform);
                tempDust.transform.localPosition = Vector3.zero;
                // Dust sits at the car's origin, turned 180 degrees around Y.
                tempDust.transform.localRotation = Quaternion.Euler(0, 180, 0);
                tempDust.transform.localScale    = Vector3.one;
                tempDust.Show(true);
                GameObjectUtils.ChangeLayer(effectObject, "podium_base");

                // The effect shows for 0.8 seconds, the same time as the car's slide. The object
                // stays until DestroyInstantiateObjects removes it.
                Services.Get<TimerManager>().Schedule(0.8f, (timer) =>
                {
                    tempDust.Show(false);
                });
            }
            else
            {
                RiDebug.LogError("Unable to instantiate dust effect");
            }
        }
        /// <summary>
        /// Update network information text
        /// </summary>
        /// <param name="remainTime">Timeout in secends</param>
        private void UpdateNetworkInfoTxt( int remainTime )
        {
           // Add button timeout auto cancel
           if ( remainTime == 0) 
           {
               // In a private match, reaching exactly zero seconds swaps cancel for quit and add
               // AI (for the inviter only) and raises Network_StartBattle itself.
               if ( IsPrivateMatch() )
               {
                    // Change cacel button to back button , if not accept or decline challege in timeout 
                   VisibleCancelButton(false);

                   //! Fire network start battle event (when time is out)
                   Services.Get<EventManager>().SendEvent(EGameEvents.Network_StartBattle);
               }
               else 
               {
                    // In a quick match, zero seconds does something only when HUMANS_ONLY is above
                    // zero. All buttons are then hidden and a popup offers to cancel.
                    NetworkDataManager networkManager = Services.Get<NetworkDataManager>();
                    
                    if (networkManager != null)
                    {
                        if ( networkManager.HUMANS_ONLY > 0)
                        {
                    
                         m_matchView.SetCancelBtnVisible(false);
                         m_matchView.SetAddAiBtnVisible(false);
                         m_matchView.SetQuitMatchBtnVisible(false);
                         // SetAsLastSibling puts the popup above other popups.
                         PopupManager.Instance.LoadDialoguePopup(p_popup=>{

                                    p_popup.transform.SetAsLastSibling();

                                    p_popup.SetTitleText(LocalizationManager.Localize("gui_matchmakingui_title_not_enough_player"));
                                    p_popup.SetBodyText(LocalizationManager.Localize("gui_matchmakingui_body_not_enough_player"));
                               
                                    // The right button uses the parameterless overload, which
                                    // plays the click sound and cancels the quick match.
                                    p_popup.SetRightButtonCallback(HandleCancelQuickMatchClicked);

                            });
                        }
                    }
                    else 
                    {
                        RiDebug.LogError("Unable to find network data manager!");
                    }
               }
           }
           else if (remainTime <= 0 )
           {
                // Negative remaining time hides the countdown text with no other effect.
                m_matchView.SetNetworkInfoTxtVisible(false);
           }
           else 
           {
               // Show and update time
               m_matchView.SetNetworkInfoTxtVisible(true);
               // While time remains in a private match, every tick keeps cancel visible and quit
               // and add AI hidden for the inviter.
               if ( IsPrivateMatch() )
               {
                  VisibleCancelButton(true);
                  m_matchView.SetNetworkInfoTxt(string.Format(LocalizationManager.Localize("gui_matchmakingui_find_room_match_time"), remainTime.ToString()));
               }
               else 
               {
                  // Quick match uses a different localized countdown string. Both strings take the
                  // seconds as their only argument.
                  m_matchView.SetNetworkInfoTxt(string.Format(LocalizationManager.Localize("gui_matchmakingui_match_find_room_time"), remainTime.ToString()));
               }
           }
        }

        /// <summary>
        /// Sets the title only for private matches. Other matches get an empty title.
        /// </summary>
        private void UpdateNetworkTitleText()
        {
            if ( IsPrivateMatch() )
            {
                SetUpCustomMatch.Data tempData = Services.Get<NetworkDataManager>().CustomMatch;
                if ( tempData.players != null)
                {
                    // With more than two custom-match entries, the title shows how many players
                    // are still awaited. For example, 4 entries and cars for 2 humans plus 1 AI
                    // gives 4 - 2 = 2.
                    if (tempData.players.Length > 2)
                    {
                        int joinPlayerCount = 0;
                        // Iterates the car map, so players whose cars are still loading already
                        // count as joined if they are not AI.
                        foreach ( var p in m_playerCars)
                        {
                            if ( !Services.Get<NetworkDataManager>().IsAI((byte)p.Key))
                            {
                                joinPlayerCount++;
                            }
                        }
                        int waitPlayerCount = m_customMatchPlayerCount - joinPlayerCount;
                        m_matchView.SetNetworkTitleTxt(string.Format(LocalizationManager.Localize("gui_matchmakingui_wait_person"), waitPlayerCount));
                    }
                    else if ( tempData.players.Length > 1)
                    {
                        // With exactly two entries, the title names the opponent from index 1 of
                        // the custom-match players. With fewer entries the title is left as it
                        // was.
                        m_matchView.SetNetworkTitleTxt(string.Format(LocalizationManager.Localize("gui_matchmakingui_fight_against_someone_tournament"), tempData.players[1].playerName));
                    }
                }
            }
            else 
            {
                 m_matchView.SetNetworkTitleTxt(string.Empty);
            }
        }

        /// <summary>
        /// Update state about room data --  from server 
        /// </summary>
        /// <param name="eventData">RoomState event data</param>
        private EventResult HandleRoomUpdateState(object eventData)
        {

            // Data that arrives too early is stored, and the return happens before any processing.
            // Only the most recent state survives until it is replayed.
            if( !Visible || !m_openAnimFinish )
{
    m_hasServerDataWhenEnvisible=true;
    m_stateDatas= (Data)eventData;
    return null ;
}
   

            Data data = (Data)eventData;

            // Copies the room's user ids, in room order, into BattleUserId on every processed
            // update, before any cars are requested.
            long[] temUserId = new long[data.players.Length];
            for( int i = 0; i < temUserId.Length; i++ )
            {
                temUserId[i] = data.players[i].userId;
            }

            Services.Get<NetworkDataManager>().BattleUserId = temUserId;

            for (int i = 0; i < data.players.Length; i++)
            {
                // Skips players without a selected car (id zero or less) and players already in
                // the map, whether loaded or still pending.
                if (data.players[i].selectedCarId <= 0 || m_playerCars.ContainsKey((int)data.players[i].playerId) )
                    continue;
                
                CreateCar(data.players[i]);
            }

            ChallengeManager cm = Services.Get<ChallengeManager>();
            Challenge.Data ch = cm.GetCurrentChallenge();

            // Always clears the paid-by text. Nothing shown here sets it again.
            m_matchView.SetPaidByWhoText(string.Empty);

            // Handle host cancelled
            bool isMaster = false;
            // With an active challenge, the local client counts as master only if the custom-match
            // host's user id is among the room players. Without a challenge, it counts as master.
            long hostID = 0;
            if (ch != null)
            {
                NetworkDataManager networkManager = Services.Get<NetworkDataManager>();
                hostID = networkManager.CustomMatch.hostUserId;

                for (int i = 0; i < data.players.Length; ++i)
                {
                    // Am I the host?
                    if (hostID == data.players[i].userId)
                    {
                        isMaster = true;
                    }
                }
            }
            else 
            {
                isMaster = true;
            }

            if ( !isMaster)// Host is cancelled.
            {
                // The host being absent from the room is treated as the host cancelling. The local
                // side cancels too, and the rest of the update is skipped.
                OnCancel();

                // Delay show in case the hojs cancel the match,players fist come back to home page and then show this popup
                Services.Get<TimerManager>().Schedule(0.2f,ShowHostCancelled);

                return null;
            }

            // The countdown and button handling run only when the host is still present.
            UpdateNetworkInfoTxt( data.remainingTime);

            // If players are 4 player should disable cancel
            if ( IsPrivateMatch() && IsPlayeyfullOfRoom() )
            {
                m_matchView.SetCancelBtnVisible(false);
            }

            UpdateNetworkTitleText();
            
            // Full means the map holds at least PLAYER_NUM entries, placeholders included.
            // PlayAllReadyAnim's guard stops repeats on later updates.
            if (IsPlayeyfullOfRoom())
            {
                PlayAllReadyAnim();     
            }


            return null;
        }

        /// <summary>
        /// Received event to enter battle
        /// Event structure:
        /// - EnterBattleData
        /// </summary>
        /// <param name="eventData">EnterBattle event data</param>
        private EventResult OnNetworkEnterBattle(object eventData)
        {
            // Clears the player-disconnect flag before battle begins.
            Services.Get<MainGameDataManager>().IsPlayerDisconnect = false;

            // Sends at most one analytics event, checked in this order: custom or group match,
            // then match streak, then event matchmaking. Other match types send nothing.
            if ( Services.Get<NetworkDataManager>().IsCustomMatch || Services.Get<NetworkDataManager>().IsGroupMatch)
            {
                // SEND COUNTLY DATA
                Services.Get<CountlyService>().SendCreateMatchMatchmakingCompleted();
                
            } 
            else if ( Services.Get<NetworkDataManager>().IsMatchStreak)
            {
                // SEND COUNTLY DATA
                Services.Get<CountlyService>().SendQuickPlayMatchMatchmakingCompleted();
            }
            else if ( Services.Get<NetworkDataManager>().CurrentMatchMakingType == NetworkDataManager.MatchMakingType.EVENT)
            {
                // SEND COUNTLY DATA
                Services.Get<CountlyService>().SendTournamentMatchMatchmakingCompleted();
            }
            
               
            // Entering battle hides the screen, which also destroys the showcase cars and dust.
            Show(false);
   
            return null;
        }

        private EventResult OnReject(object eventData)
        {
            // Rejects are ignored while hidden.
            if (!Visible)
            {
                return null;
            }

            // The event payload is the rejected challenge's id as a long.
            long id = (long)eventData;

            Challenge.Data ch = Services.Get<ChallengeManager>().GetCurrentChallenge();
            if (ch == null)
            {
                RiDebug.LogError("no current challenge data can get!!");
                return null;
            }

            // Ignores rejects that belong to a challenge other than the current one.
            if (ch.id != id)
            {
                RiDebug.Log("not my challenge need to handle");
                return null;
            }

            // Schedules the declined popup, then cancels the private match on this side.
            DelayPopupChallengeDeclined(id);

            OnCancel();

            return null;
        }

        private void DelayPopupChallengeDeclined(long challengeId)
        {

            // The body text is formatted with this fixed word as the player name.
            string playerName = "Player";

            // The popup opens 1.2 seconds after the reject.
            Services.Get<TimerManager>().Schedule(1.2f, (timer)=>
            {
                PopupManager.Instance.LoadDialoguePopup(p_popup=>{

                        // Make popup top of others
                       p_popup.transform.SetAsLastSibling();

                        p_popup.SetTitleText(LocalizationManager.Localize("gui_matchmakingui_title_player_decline"));
                        p_popup.SetBodyText(string.Format( LocalizationManager.Localize("gui_matchmakingui_challenge_reject_body"), playerName));
                });
            });
        }

        private EventResult OnChallengeTimeout(object eventData)
        {
            // The inviter's buttons swap only when the player has not already cancelled.
            if (!m_isPrivateClickCancel)
            {
                // Change cacel button to back button , if not accept or decline challege in timeout 
                VisibleCancelButton(false);
                m_isPrivateClickCancel = false;
            }

            // A timeout replaces both the title and the countdown text with localized timeout
            // messages.
            m_matchView.SetNetworkTitleTxt(LocalizationManager.Localize("gui_matchmakingui_time_out_title"));

            m_matchView.SetNetworkInfoTxt(LocalizationManager.Localize("gui_matchmakingui_time_out_body"));

            return null;
        }

        /// <summary>
        /// Handles cancel match making
        /// </summary>
        private EventResult HandleCancelClicked(object eventData)
        {
            OnCancel();
            return null ;
        }

        /// <summary>
        /// Handle event from ui when cancel clicked for quick match
        /// </summary>
        private EventResult HandleCancelQuickMatchClicked(object eventData)
        {
            // The quick-match cancel path plays the UI click sound, while plain cancel does not.
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4, false, false, 0, 0.5f, 1);
            OnQuickMatchCancel();

            return null;
        }

        private EventResult HandleQuitClicked(object eventData)
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4, false, false, 0, 0.5f, 1);
            OnCancel();
            return null;
        }

        private EventResult HandleTryAgainClicked(object eventData)
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4, false, false, 0, 0.5f, 1);
            // Try again hides the action buttons before sending the request to the dedicated
            // client. They return only when later countdown ticks or timeouts show them.
            m_matchView.SetTryAgainBtnVisible(false);
            m_matchView.SetQuitMatchBtnVisible(false);
            m_matchView.SetAddAiBtnVisible(false);
            Services.Get<DedicatedClient>().SendTryAgainCustomMatch();
            return null;
        }

        private EventResult HandleAddAIClicked(object eventData)
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4, false, false, 0, 0.5f, 1);
            // Add AI follows the same hide-then-send pattern as try again, using a different
            // dedicated-client request.
            m_matchView.SetTryAgainBtnVisible(false);
            m_matchView.SetQuitMatchBtnVisible(false);
            m_matchView.SetAddAiBtnVisible(false);
            Services.Get<DedicatedClient>().SendAddAIForCustomMatch();
            return null;
        }

        /// <summary>
        /// Handle it when start battle
        /// </summary>
        /// <param name="eventData"></param>
        private EventResult OnNetworkStartBattle(object eventData)
        {
            // The flag is set before the pending check, so a load that finishes later can still
            // trigger the finish animation.
            m_isStartBattle = true;
            if ( m_carLoadingCount > 0)
            {
                return null;
            }
            else 
            {
                PlayFinishAnimation();
                return null;
            }
        }

        /// <summary>
        /// Plays the "MatchMakingClose" animator state once WatchCarMinSec has passed, whichever
        /// path called it.
        /// </summary>
        private void PlayFinishAnimation()
        {
            // Make sure the player can watch car one by one
            Services.Get<TimerManager>().Schedule( WatchCarMinSec, (timer)=>
                {
                     m_matchView.PlayAnimator("MatchMakingClose");
                    
                }
            );
        }

        /// <summary>
        /// Handle when open animation finish
        /// </summary>
        /// <param name="eventData"></param>
        private EventResult OnOpenAnimFinish(object eventData)
        {
            // Marks the view ready and replays any room state that arrived during the entrance
            // animation.
            m_openAnimFinish = true;

            if ( m_hasServerDataWhenEnvisible )
            {
                m_hasServerDataWhenEnvisible = false;
                HandleRoomUpdateState(m_stateDatas);
            }
            return null;
        }
        #region Gameplay Function
        /// <summary>
        /// Runs once per showing. The title, countdown, sound, vibration and showcase-exit event
        /// fire right away. When there is an entry fee, timers follow: pot text at 2.6 seconds,
        /// flying coins at 3.0 seconds, jackpot text at 5.2 seconds if OrigJackPot is nonzero, and
        /// the jackpot count-up at 5.5 seconds.
        /// </summary>
        private void PlayAllReadyAnim()
        {
            if (m_isAllSearchingStop)
                return;

            m_isAllSearchingStop = true;

            m_matchView.SetNetworkTitleTxtVisible(false);
            m_matchView.SetNetworkInfoTxtVisible(false);

           

            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_OPPONENTS_JOINGING, false, false, 0, 0.5f, 1);
            Services.Get<VibrationService>().PlayVibration(Service.VibrationService.VibrationType.MATCH_DONE);

            //! Send event to all car to stand up :D
            Services.Get<EventManager>().SendEvent(EGameEvents.BulletVehicle_ExitCarShowcase);

            // With no entry fee, the coin and jackpot sequence is skipped completely.
            if (Services.Get<MainGameDataManager>().EntryFee > 0)
            {
                Services.Get<TimerManager>().Schedule(2.6f, (p_anotherTimer) =>
                    {
                        m_matchView.SetPotCoinText("0 " + LocalizationManager.Localize("gui_lucky_wheel_reward_title_coins_token"));
                        // The tweener runs from 0 to 1 and sets the alpha of both pot labels
                        // together.
                        new ELNONEX.Utils.RiLinearTweener(0f, 1f, 0.35f, 0f, p_value => { m_matchView.SetPotTextAlpha(p_value); m_matchView.SetPotCoinTextAlpha(p_value); });
                        m_matchView.SetPotTextMoveX(0f, 0.4f);
                        m_matchView.SetPotCoinTextMoveX(0f, 0.4f);
                    }
                );


                Services.Get<TimerManager>().Schedule( 3.0f, (p_anotherTimer) =>
                    {
                        ProcessFlyingCoin();
                    }
                );

                // Jackpot labels are visible right away only when the original jackpot is nonzero.
                m_matchView.SetJackPotCoinTxtVisible(Services.Get<MainGameDataManager>().OrigJackPot != 0);
                m_matchView.SetJackPotTxtVisible(Services.Get<MainGameDataManager>().OrigJackPot != 0);

                if (Services.Get<MainGameDataManager>().OrigJackPot != 0)
                {
                    Services.Get<TimerManager>().Schedule(
                    5.2f,
                    (p_timer) =>
                        {
                            m_matchView.SetJackPotCoinText(string.Format(LocalizationManager.Localize("gui_matchmakingui_creating_jackpotcoins"), (Services.Get<MainGameDataManager>()).OrigJackPot.ToString()));
                            m_matchView.SetJackPotCoinTxtAlphaAnim(0f, 1f, 0.35f);
                            m_matchView.SetJackPotTxtAlphaAnim(0f, 1f, 0.35f);
                            m_matchView.MoveJackPotTextX(0f, 0.4f);
                            m_matchView.MoveJackPotCoinTextX(0f, 0.4f);
                        }
                    );
                }

                // Scheduled whenever there is an entry fee. UpdateJackPotCoins makes the jackpot
                // labels visible even if OrigJackPot is zero.
                Services.Get<TimerManager>().Schedule( 5.5f, (p_jackPotTimer) =>
                    {
                           UpdateJackPotCoins();
                    }
                );
            }
        }

	    /// <summary>
	    /// Counts the jackpot label up from OrigJackPot to OrigJackPot plus the player and house
	    /// jackpot values from the match's server data. For example, 1000 with 150 and 50 counts
	    /// from 1000 to 1200. The label shows floored values, and ChangeToGetReady runs when the
	    /// count finishes.
	    /// </summary>
	    private void UpdateJackPotCoins()
	    {
	        m_matchView.SetJackPotTxtVisible(true);
	        m_matchView.SetJackPotCoinTxtVisible(true);
	        m_matchView.SetJackPotCoinText(string.Format(LocalizationManager.Localize("gui_matchmakingui_creating_jackpotcoins"), (Services.Get<MainGameDataManager>()).OrigJackPot.ToString()));

	        int jackpotDiff = Services.Get<MainGameDataManager>().m_MatchSetting.m_serverData.data.player_jackpot + 
	            Services.Get<MainGameDataManager>().m_MatchSetting.m_serverData.data.house_jackpot;
	        new ELNONEX.Utils.RiLinearTweener(
	            (Services.Get<MainGameDataManager>()).OrigJackPot,
	            (Services.Get<MainGameDataManager>()).OrigJackPot + jackpotDiff, 
	            0.8f,
	            0.2f,
	            (p_value) => 
	                {
	                    m_matchView.SetJackPotCoinText(
	                        Mathf.FloorToInt(p_value).ToString() + " " + LocalizationManager.Localize("gui_lucky_wheel_reward_title_coins_token")
	                    );
	                },
	            onFinish: () =>
	                {
	                    ChangeToGetReady();
	                }
	            );
	    }

	    /// <summary>
	    /// The first tweener fades the get-ready text out, then resets it to the plain localized
	    /// string without the count. The second tweener fades it back in while shrinking the scale
	    /// from 1.5 to 1.0. For example, p_val 0.5 gives a scale of 1.25.
	    /// </summary>
	    private void ChangeToGetReady()
	    {
	        if (this == null) return;

		    new ELNONEX.Utils.RiLinearTweener(1f, 0f, 0.3f, 0f, (val) => 
	            {
	                m_matchView.SetGetReadyTxtAlpha(new Color(1f, 1f, 1f, val));
	            }, onFinish: () =>
	            {
	                m_matchView.SetGetReadyText(LocalizationManager.Localize("gui_matchmakingui_get_ready"));
	            });
		    new ELNONEX.Utils.RiLinearTweener(0f, 1f, 0.3f, 0.45f, (p_val) =>
	            {
	                m_matchView.SetGetReadyScale(new Vector3(1.5f - p_val / 2f, 1.5f - p_val / 2f, 1f));
	                m_matchView.SetGetReadyTxtAlpha(new Color(1f, 1f, 1f, p_val));
	            });
	    }

		private void ProcessFlyingCoin()
		{
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_COINS, false, false, 0, 0.5f, 1);
			// Uses the animation length minus six 60 fps frames per pair of coins, with integer
			// division on the count. For example, 10 coins on a 2 second clip gives 2 - 5*6/60 =
			// 1.5. Nine coins gives 2 - 4*6/60 = 1.6.
			float invisibleTime = m_matchView.GetAnimationLength("FlyToCoinPile") - (m_matchView.GetCoinImagesCount() / 2) * 6 / 60f;
			for (int i = 0; i < m_matchView.GetCoinImagesCount(); i++)
			{
				// Every coin gets an alpha animation built from 75% of that time, plus a second
				// value that grows by 0.1 for each coin index.
				m_matchView.SetCoinAlphaAnim(i, invisibleTime * 0.75f, 0.1f * i);
			}
			m_matchView.PlayAnimation("FlyToCoinPile");

            m_matchView.SetGamePotPrizeTextVisible(true);
            m_matchView.SetPotCoinText("0 " + LocalizationManager.Localize("gui_lucky_wheel_reward_title_coins_token"));
            m_matchView.SetPotCoinTextVisible(true);

            int maxMemberInMatch = Services.Get<MainGameDataManager>().NumTeamRedMember + Services.Get<MainGameDataManager>().NumTeamBlueMember;

            // The pot label counts from 0 to the match reward, floored and formatted with N0 group
            // separators.
            new ELNONEX.Utils.RiLinearTweener(
                0f,
                Services.Get<MainGameDataManager>().m_MatchSetting.GetReward(),
                2.4f,
                0.2f,
                (p_value) => 
                    {
                        m_matchView.SetPotCoinText(
			                Mathf.FloorToInt(p_value).ToString("N0") + " " + LocalizationManager.Localize("gui_lucky_wheel_reward_title_coins_token")
			                );
                    }
                );
		}


        /// <summary>
        /// Uses &gt;=, so a map with more entries than PLAYER_NUM also counts as full.
        /// </summary>
        private bool  IsPlayeyfullOfRoom()
        {
            return m_playerCars.Count >= Services.Get<NetworkDataManager>().PLAYER_NUM;
        }

        /// <summary>
        /// The cancel request goes out only if a DedicatedClient service is registered.
        /// Network_Disconnected with RemoteConnectionClose is raised in every case, and then the
        /// task is hidden.
        /// </summary>
        private void OnQuickMatchCancel()
        {
            m_matchView.SetTryAgainBtnVisible(false);
            m_matchView.SetQuitMatchBtnVisible(false);

            if ( Services.Has<DedicatedClient>())
            {               
                Services.Get<DedicatedClient>().SendCancelQuickMatch();
            }

            DisconnectReason reason = DisconnectReason.RemoteConnectionClose;
            Services.Get<EventManager>().SendEvent(EGameEvents.Network_Disconnected, reason);

            Visible = false;
        }

        /// <summary>
        /// This parameterless overload matches the popup's right-button callback. The event-handler
        /// version with the same name takes the event data instead.
        /// </summary>
        private void HandleCancelQuickMatchClicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4, false, false, 0, 0.5f, 1);
            OnQuickMatchCancel();
        }

        /// <summary>
        /// The inviter is the local player whose user id matches the first custom-match entry. A
        /// null or empty player list gives false.
        /// </summary>
        private bool IsInviter()
        {
            NetworkDataManager netMgr = Services.Get<NetworkDataManager>();
            
            if ( netMgr.CustomMatch.players != null && netMgr.CustomMatch.players.Length > 0 )
            {
                return netMgr.CustomMatch.players[0].userID == Services.Get<PlayerManager>().GetLocalPlayer().UserId;
            }

            return false;
        }

        /// <summary>
        /// For the inviter, cancel is shown opposite to quit and add AI. Non-inviters see no
        /// change.
        /// </summary>
        void VisibleCancelButton(bool visible)
        {
            // Only invitee can visible cancel / quit and Add ai  button , need to spec true or false manually
            if ( IsInviter())
            {
                m_matchView.SetCancelBtnVisible(visible);
                m_matchView.SetQuitMatchBtnVisible(!visible);
                m_matchView.SetAddAiBtnVisible(!visible);
            }
        }

        /// <summary>
        /// A private match means the custom-match stadium id is one of two fixed values.
        /// </summary>
        private bool IsPrivateMatch()
        {
            NetworkDataManager netMgr = Services.Get<NetworkDataManager>();
            
            return ( netMgr.CustomMatch.stadiumId == 5 
                    || 
                    netMgr.CustomMatch.stadiumId == 6 );
        }

        /// <summary>
        /// The Timer parameter lets this method be passed straight to TimerManager.Schedule.
        /// </summary>
        void ShowHostCancelled( Timer timer)
        {
             // Not handle the error message when other player cancel.
            PopupManager.Instance.LoadDialoguePopup(p_popup =>
            {
             
                 // Make popup top of others
                p_popup.transform.SetAsLastSibling();

                p_popup.SetTitleText(LocalizationManager.Localize("gui_matchmakingui_title_player_leave"));

                p_popup.SetBodyText(LocalizationManager.Localize("gui_matchmakingui_body_player_leave"));
            });              
        }
       
        /// <summary>
        /// Hides try again and quit and sets the cancel flag before the challenge check, so both
        /// happen even on the early return.
        /// </summary>
        private void OnCancel()
        {
            m_matchView.SetTryAgainBtnVisible(false);
            m_matchView.SetQuitMatchBtnVisible(false);

            m_isPrivateClickCancel = true;
            
            Challenge.Data ch = Services.Get<ChallengeManager>().GetCurrentChallenge();

            long id = 0;
            string challengeKey = string.Empty;
            if (ch != null)
            {
                id = ch.id;
                challengeKey = ch.matchKey;
            }
            else
            {
                // Without a current challenge, nothing is sent to the server or the dedicated
                // client, and no decline event is raised.
                RiDebug.LogError("Canceling invalid challenge, other clients aren't going to be happy. Match is probably never cancelled too");
                return;
            }
            // Cancels through the match key, then through the dedicated client if one is
            // registered, then raises Challenge_DeclinePrivateMatch with the challenge id.
            CancelPrivateMatch.Send(challengeKey);

            if (Services.Has<DedicatedClient>())
            {
                Services.Get<DedicatedClient>().SendCancelPrivateMatch();
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.Challenge_DeclinePrivateMatch, id);
        }


        /// <summary>
        /// Counts custom-match entries whose userID is positive. A null player array leaves the
        /// count at zero.
        /// </summary>
        private void SetGroupMatchPlayerName()
        {
            m_customMatchPlayerCount = 0;

            //! Get network data
            NetworkDataManager netData = Services.Get<NetworkDataManager>();
            SetUpCustomMatch.Data SetCustomMatch = netData.CustomMatch;
            SetUpCustomMatch.PlayerData[] players = SetCustomMatch.players;

            if (players == null)
            {
                return;
            }

            for (int i = 0; i < players.Length; i++)
            {
                if (players[i].userID > 0)
                {
                    m_customMatchPlayerCount++;
                }
            }
        }

        #endregion

        #region Static Variables – Popup

        private static PopupManager.LoadPopupComplete< DialoguePopup > s_dialoguePopupLoaded;

        #endregion

    }
}
