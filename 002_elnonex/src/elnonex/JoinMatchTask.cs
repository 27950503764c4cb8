/*
 * Runs the join-match screen. It owns a JoinMatchView, fetches challenge rooms for the local
 * player's matchmaking region, lists the ones with free seats, and raises a join event for a room
 * code. Show(true) and Show(false) bracket the active period: they hook the input listener, gate
 * the timed refresh and drop pending profile work on exit. Room lists arrive through
 * Network_GotChallengeRooms. Player ids with unloaded profiles go to PlayerManager, and the
 * Network_GotOthersProfilesDone subscription exists only while such a request is pending.
 */
using System;
using System.Collections.Generic;
using ELNONEX.Event;
using UnityEngine;
using ELNONEX.Utils;
using ELNONEX.UI.Views;
using ELNONEX.HTTPRequests;

namespace ELNONEX
{
    namespace Tasks
    {
        public class JoinMatchTask : StateManagement.Task
        {
            /// <summary>
            /// The Loaded and Destroyed events can replace or null this. Show and Destroy check it
            /// for null; the other handlers use it directly.
            /// </summary>
            private JoinMatchView       m_view;
            /// <summary>
            /// Set only while the screen is shown; it gates the timer-driven request in
            /// UpdateJoinMatchRooms.
            /// </summary>
            private bool                m_autoUpdateList;
            /// <summary>
            /// Ids from the latest room list whose profiles were not loaded yet; they are read back
            /// when the profile batch completes.
            /// </summary>
            private List<long>          m_userList = new List<long>();
            private UnityEngine.Events.UnityAction<string> m_onInputChanged;

            public JoinMatchTask()
                : base()
            {
                m_view = new JoinMatchView();
                m_view.Preload();

                // Stored once so RemoveListener in Show(false) receives the same delegate instance
                // that AddListener got; a fresh lambda there would not match.
                m_onInputChanged = (string a) => { OnInputValueChanged(); };

                ListenForEvent(EGameEvents.UI_JOINMATCH_Loaded, OnJoinMatchChanged, true);
                ListenForEvent(EGameEvents.UI_JOINMATCH_Destroyed, OnJoinMatchChanged, true);
                ListenForEvent(EGameEvents.UI_JOINMATCH_BackPressed, OnBackPressed);
                ListenForEvent(EGameEvents.UI_JOINMATCH_OnButtonGoClick, OnButtonGoClick);
                ListenForEvent(EGameEvents.UI_JOINMATCH_OnItemButtonGoClick, OnItemButtonGoClick);

                ListenForEvent(EGameEvents.Network_GotChallengeRooms, OnGotChallengeRooms);
                ListenForEvent(EGameEvents.Network_ChallengeGotError, OnChallengeGotError);

                // The callback only sends a request while m_autoUpdateList is true, so a hidden
                // screen issues no refresh from it.
                Services.Get<TimerManager>().Schedule(10f, delegate (Timer timer) {
                    UpdateJoinMatchRooms();
                }, null, true);
            }

            public override void Destroy()
            {
                base.Destroy();

                if (null != m_view)
                {
                    m_view.Destroy();
                }
            }

            public override void Pause()
            {
                Show(false);
            }

            public override void Resume()
            {
                Show(true);
            }

            public override void Show(bool show)
            {
                if (null == m_view)
                {
                    return;
                }

                if (show)
                {
                    m_view.TransitionIn();
                    // Paired with the RemoveListener in the hide branch.
                    m_view.GetOnChangeEvent().AddListener(m_onInputChanged);

                    Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_Shop_DisabledButtons, true);
                    Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_ChooseMatchType_Title, (int)LocalizationStrings.ID_UI_FREE_FOR_ALL_MATCH);
                    Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_BottomMenuUI_SetTabActive, false);

										// Refreshes the characters-left label for whatever the
										// code field already holds.
										OnInputValueChanged();
                    ShowJoinMatchList();
                    m_autoUpdateList = true;
                }
                else
                {
                    m_view.TransitionOut();
                    m_view.ClearRoomCode();
                    m_view.GetOnChangeEvent().RemoveListener(m_onInputChanged);

                    // Clearing the pending ids and dropping the profile subscription keeps a
                    // profile reply that arrives after hiding from reaching the view.
                    m_autoUpdateList = false;
                    m_userList.Clear();
                    StopListeningForEvent(EGameEvents.Network_GotOthersProfilesDone);
                }
            }

            public override void Update(float deltaTime)
            {
                
            }

            private void ShowJoinMatchList()
            {
                // The spinner is hidden again in OnGotChallengeRooms and OnBackPressed.
                Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_WaitingUIVisible, true);
                GetChallengeRooms.Send(Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.matchmaking_region);
            }

            private EventResult OnGotChallengeRooms(object evtData)
            {
                // The old list and the spinner are cleared before the response is checked, so a
                // null or empty result leaves an empty list and no spinner.
                m_view.ClearJoinMatchItems();
                Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_WaitingUIVisible, false);

                GetChallengeRooms.ChallengeRoomsResponse response = evtData as GetChallengeRooms.ChallengeRoomsResponse;
                if (null == response)
                {
                    RiDebug.LogError("Null Challenge Rooms!!!");
                    return null;
                }

                if (response.data.Length <= 0)
                {
                    return null;
                }
                System.Collections.IComparer myComparer = new JoinMatchRoomsComparer();
                // JoinMatchRoomsComparer puts rooms with fewer open positions first.
                Array.Sort(response.data, myComparer);
                // The list is rebuilt for each room list. Ids are not de-duplicated, so a player
                // in two rooms is added twice.
                m_userList.Clear();
                for (int i = 0; i < response.data.Length; i++)
                {
                    // Rooms without a creator, or with no open seat, are left out of the view.
                    if (                           (null != response.data[i])
                        &&                         (null != response.data[i].creator)
                        && (GetOpenPositions(response.data[i].teamSize, response.data[i].invitees) > 0) )
                    {
                        m_view.AddJoinMatchItem(response.data[i].key, response.data[i].teamSize, CreateMatchService.GetVSTextByTeamSize(response.data[i].teamSize), CreateMatchService.GetArenaNameByMapId(response.data[i].mapId), CreateMatchService.ConvertMatchDurationToMins(response.data[i].matchDuration), response.data[i].creator, response.data[i].invitees, response.data[i].team1Bots, response.data[i].team2Bots);
                        CheckAskForUserProfile(response.data[i].creator, ref m_userList);
                        CheckAskForUserProfile(response.data[i].invitees, ref m_userList);
                    }
                }

                // The subscription is added only when ids were requested; OnGotOthersProfilesDone
                // removes it again.
                if (m_userList.Count > 0)
                {
                    Services.Get<PlayerManager>().UpdateProfile(m_userList);
                    ListenForEvent(EGameEvents.Network_GotOthersProfilesDone, OnGotOthersProfilesDone);
                }

                return null;
            }

            private EventResult OnGotOthersProfilesDone(object evtData)
            {
                GetProfile.ProfileDataRoot profileRoot = null;
                Dictionary<long, int>      userLevelMapping = new Dictionary<long,int>();

                // Users whose profile or its data is still null are left out of the mapping; a
                // repeated id only overwrites the same key.
                for (int i = 0; i < m_userList.Count; i++)
                {
                    long userId = m_userList[i];
                    profileRoot = Services.Get<PlayerManager>().GetProfile(userId);
                    if ((null != profileRoot) && (null != profileRoot.data))
                    {
                        userLevelMapping[userId] = profileRoot.data.level;
                    }
                }

                m_view.UpdatePlayersLevelData(userLevelMapping);

                m_userList.Clear();
                // Emptying the list and unsubscribing means one completion is handled per request,
                // until the next room list asks again.
                StopListeningForEvent(EGameEvents.Network_GotOthersProfilesDone);

                return null;
            }

            private EventResult OnJoinMatchChanged(object evtData)
            {
                // A null payload clears m_view; any other payload must be a JoinMatchView or the
                // cast throws.
                m_view = (evtData == null) ? null : (JoinMatchView)evtData;
                return null;
            }

            private EventResult OnBackPressed(object evtData)
            {
                // Hides the spinner in case a room request is still pending, then asks for the
                // task switch.
                Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_WaitingUIVisible, false);
                Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_ChangeUITask_FreedomBattle, null);

                return null;
            }

            private EventResult OnButtonGoClick(object evtData)
            {
                string code = m_view.GetRoomCode();
                // An empty code shows a warning popup instead of the join event. SetAsLastSibling
                // draws the popup above its siblings.
                if (code.Length > 0)
                {
                    //join challenge
                    Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_JoinMatch_JoinChallenge, code);
                }
                else
                {
                    PopupManager.Instance.LoadDialoguePopup(delegate(DialoguePopup p_popup)
                    {
                        p_popup.transform.SetAsLastSibling();
                        p_popup.SetTitleText(LocalizationManager.Localize((int) LocalizationStrings.ID_UI_WARNING));
                        p_popup.SetBodyText(LocalizationManager.Localize((int) LocalizationStrings.ID_UI_OOPS_NO_CODE));
                    });
                }

                return null;
            }

            private EventResult OnItemButtonGoClick(object evtData)
            {
                string code = (string)evtData;
                // Same flow as OnButtonGoClick, but the code comes from the clicked item's payload
                // and may be null.
                if (null != code && code.Length > 0)
                {
                    //join challenge
                    Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_JoinMatch_JoinChallenge, code);
                }
                else
                {
                    PopupManager.Instance.LoadDialoguePopup(delegate(DialoguePopup p_popup)
                    {
                        p_popup.transform.SetAsLastSibling();
                        p_popup.SetTitleText(LocalizationManager.Localize((int) LocalizationStrings.ID_UI_WARNING));
                        p_popup.SetBodyText(LocalizationManager.Localize((int) LocalizationStrings.ID_UI_OOPS_NO_CODE));
                    });
                }
                return null;
            }

            private EventResult OnChallengeGotError(object evtData)
            {
                // An error re-requests the room list, which also shows the spinner again.
                ShowJoinMatchList();
                return null;
            }

            private void OnInputValueChanged()
            {
                // Clamped at zero: with a limit of 6, "AB1" leaves 3 and a 7-character code leaves
                // 0.
                int left = Mathf.Max(0, m_view.GetInputLimit() - m_view.GetRoomCode().Length);
                m_view.SetTextLeft(left);
            }

            public static int GetOpenPositions(int teamSize, CreateChallenge.ResponsePlayerData[] invitees)
            {
                // Two teams give teamSize * 2 seats, and the invitees plus one for the creator are
                // taken. For example, teamSize 2 with one invitee gives 4 - 2 = 2. With null
                // invitees nothing is subtracted, so teamSize 1 gives 2.
                int openPositions = teamSize * 2;
                if (null != invitees)
                {
                    openPositions -= (invitees.Length + 1);
                }
                return Math.Max(0, openPositions);
            }

            private void UpdateJoinMatchRooms()
            {
                // Unlike ShowJoinMatchList, this refresh does not show the spinner.
                if (m_autoUpdateList)
                {
                    GetChallengeRooms.Send(Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.matchmaking_region);
                }
            }

            private void CheckAskForUserProfile(CreateChallenge.ResponsePlayerData creator, ref List<long> result)
            {
                // Has no null check on creator; OnGotChallengeRooms only passes rooms whose
                // creator is non-null.
                if (!Services.Get<PlayerManager>().HasLoadedUserProfile(creator.userId)) 
                {
                    result.Add(creator.userId);
                }
            }

            private void CheckAskForUserProfile(CreateChallenge.ResponsePlayerData[] invitees, ref List<long> result)
            {
                // A null invitee array adds nothing; its elements are read without a null check.
                if (null == invitees)
                {
                    return;
                }
                for (int i = 0; i < invitees.Length; i++)
                {
                    if (!Services.Get<PlayerManager>().HasLoadedUserProfile(invitees[i].userId)) 
                    {
                        result.Add(invitees[i].userId);
                    }
                }
            }
        }

        public class JoinMatchRoomsComparer : System.Collections.IComparer
        {  
            public int Compare( object a, object b )
            {
                CreateChallenge.ResponseData aRoom = (CreateChallenge.ResponseData)a;
                CreateChallenge.ResponseData bRoom = (CreateChallenge.ResponseData)b;
                int aOpenPositions = JoinMatchTask.GetOpenPositions(aRoom.teamSize, aRoom.invitees);
                int bOpenPositions = JoinMatchTask.GetOpenPositions(bRoom.teamSize, bRoom.invitees);
                // Returns -1 when b has more open positions than a, so a sorts first: a with 1
                // open and b with 3 gives -1. Ties also return 1, so equal rooms have no fixed
                // relative order.
                return (bOpenPositions > aOpenPositions) ? -1 : 1;
            }
        }
    }
}
