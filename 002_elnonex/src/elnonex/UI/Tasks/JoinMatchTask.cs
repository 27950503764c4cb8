/*
 * Drives the join-match screen: it loads a view, asks the server for challenge rooms in the local
 * player's matchmaking region, and fills the view with rooms that still have open seats, fewest
 * open seats first. Players whose profiles are not loaded yet are gathered into m_userList and
 * fetched as one batch. Their levels are pushed to the view when the profiles-done event arrives.
 * Typed or tapped room codes go out as a join-check event, and an empty code shows a popup
 * instead. A countdown timer gates manual refresh, and each Update redraws either the refresh
 * button or the countdown text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using RI.Protos;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI.Tasks
{
    public class JoinMatchTask : Task
    {
        public const string UI_PREFAB_PATH = "converted/JoinMatchUI.prefab";

        /// <summary>
        /// Replaced or set to null by the Loaded and Destroyed events, so later uses may see a
        /// different view or none.
        /// </summary>
        private JoinMatchView m_view;
        /// <summary>
        /// Set while the screen is shown and cleared on hide; only UpdateJoinMatchRooms reads it.
        /// </summary>
        private bool m_autoUpdateList;
        /// <summary>
        /// User ids with no loaded profile, collected from the latest room reply. Emptied when
        /// levels are applied or the screen hides.
        /// </summary>
        private List<long> m_userList = new List<long>();

        /// <summary>
        /// Lockout length passed to TimerManager.Schedule; the countdown text shows the timer's
        /// TimeLeft floored.
        /// </summary>
        private const float REFRESH_ROOM_INTERVAL = 25;
        /// <summary>
        /// Non-null exactly while a refresh lockout runs. The schedule callback and
        /// CancelRefreshRoomCountdownTimer reset it to null, and IsRefreshRoomAvailable tests only
        /// this.
        /// </summary>
        private Timer m_refreshRoomCountdownTimer;

        public JoinMatchTask()
		{
            m_view = MainUiManager.Instance.GetView<JoinMatchView>(UI_PREFAB_PATH);
            m_view.Preload(null);

            // Loaded and Destroyed share one handler that takes the view from the event data,
            // where null means it is gone.
            ListenForEvent(EGameEvents.UI_JOINMATCH_Loaded, OnJoinMatchChanged, isImmediate: true);
            ListenForEvent(EGameEvents.UI_JOINMATCH_Destroyed, OnJoinMatchChanged, isImmediate: true);
            ListenForEvent(EGameEvents.UI_JOINMATCH_BackPressed, OnBackPressed);
            ListenForEvent(EGameEvents.UI_JOINMATCH_OnButtonGoClick, OnButtonGoClick);
            ListenForEvent(EGameEvents.UI_JOINMATCH_OnItemButtonGoClick, OnItemButtonGoClick);

            // Server replies: a room list fills the view, and an error triggers a fresh request.
            ListenForEvent(EGameEvents.Network_GotChallengeRooms, OnGotChallengeRooms);
            ListenForEvent(EGameEvents.Network_ChallengeGotError, OnChallengeGotError);
            ListenForEvent(EGameEvents.UI_JOINMATCH_OnRefreshButtonClick, OnRefreshButtonClick);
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

                // Paired with RemoveListener in the hide branch, so the input listener only runs
                // while the screen is visible.
                m_view.GetOnChangeEvent().AddListener(OnInputChangedListener);

                Services.Get<EventManager>().SendEvent(EGameEvents.UI_MAINHEADER_AdjustDividerBar, true);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_MAINHEADER_SetHeaderTitle, (int)ELocalizationKeys.JOIN_MATCH_TITLE);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_MAINHEADER_ShowBackButtonArea, false);

                // Refreshes the remaining-characters count and requests the room list at once,
                // rather than waiting for a refresh click.
                OnInputValueChanged();
                ShowJoinMatchList();
                m_autoUpdateList = true;
            }
            else
            {
                m_view.TransitionOut();
                m_view.ClearRoomCode();
                m_view.GetOnChangeEvent().RemoveListener(OnInputChangedListener);
                m_autoUpdateList = false;

                // Dropping pending ids and the profiles-done listener keeps a late profile reply
                // from touching the hidden view.
                m_userList.Clear();
                StopListeningForEvent(EGameEvents.Network_GotOthersProfilesDone);
            }
        }

        public override void Update(float deltaTime)
        {
            UpdateRefreshButtonStatus();
        }

        private void ShowJoinMatchList()
        {
            // Loading stays on until OnGotChallengeRooms turns it off; an error reply resends the
            // request instead.
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_MainWindow_LoadingState, true);
            GetChallengeRooms.Send(Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.matchmaking_region);
        }

        private EventResult OnGotChallengeRooms(object evtData)
        {
            // Old items are cleared and loading turned off before the null checks, so an empty or
            // bad reply leaves an empty list rather than a stuck loading state.
            m_view.ClearJoinMatchItems();
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_MainWindow_LoadingState, false);

            GetChallengeRooms.ChallengeRoomsResponse dataResult = evtData as GetChallengeRooms.ChallengeRoomsResponse;
            if (null == dataResult)
            {
                RiDebug.LogError("Null Challenge Rooms!!!");
                return null;
            }

            if (null == dataResult.data || dataResult.data.Length <= 0)
            {
                return null;
            }

            // Sort
            IComparer comp = new JoinMatchRoomsComparer();
            // Fewest open seats first: teamSize 2 with 2 invitees has 4 - 3 = 1 open and sorts
            // before teamSize 3 with 1 invitee at 6 - 2 = 4.
            Array.Sort(dataResult.data, comp);

            m_userList.Clear();
            for (int i = 0; i < dataResult.data.Length; ++i)
            {
                // Null entries, rooms with no creator, and full rooms are skipped. For example,
                // teamSize 1 with one invitee gives 2 - 2 = 0 open.
                if (dataResult.data[i] == null || dataResult.data[i].creator == null || GetOpenPositions(dataResult.data[i].teamSize, dataResult.data[i].invitees) <= 0)
                {
                    continue;
                }

                m_view.AddJoinMatchItem(dataResult.data[i].key,
                                dataResult.data[i].teamSize,
                                CreateMatchService.GetVSTextByTeamSize(dataResult.data[i].teamSize),
                                CreateMatchService.GetArenaNameByMapId(dataResult.data[i].mapId),
                                CreateMatchService.ConvertMatchDurationToMins(dataResult.data[i].matchDuration),
                                dataResult.data[i].creator,
                                dataResult.data[i].invitees,
                                dataResult.data[i].team1Bots,
                                dataResult.data[i].team2Bots);

                CheckAskForUserProfile(dataResult.data[i].creator, ref m_userList);
                // Invitees are passed as they arrive; a null invitees array asks for no profile.
                CheckAskForUserProfile(dataResult.data[i].invitees, ref m_userList);
            }

            // Profiles are requested only when some are missing; otherwise this reply does no
            // level update.
            if (m_userList.Count > 0)
            {
                Services.Get<PlayerManager>().UpdateProfile(m_userList);
                ListenForEvent(EGameEvents.Network_GotOthersProfilesDone, OnGotOthersProfilesDone);
            }

            return null;
        }

        private EventResult OnGotOthersProfilesDone(object evtData)
        {
            HTTPRequests.GetProfile.ProfileDataRoot profile = null;
            // Users whose profile is still missing are left out, so the view gets levels only for
            // the profiles found.
            Dictionary<long, int> levelData = new Dictionary<long, int>();
            for (int i = 0; i < m_userList.Count; ++i)
            {
                long userId = m_userList[i];
                profile = Services.Get<PlayerManager>().GetProfile(userId);
                if (profile != null && profile.data != null)
                {
                    // m_userList can hold the same user twice if they appear in more than one room.
                    levelData[userId] = profile.data.level;
                }
            }

            m_view.UpdatePlayersLevelData(levelData);
            m_userList.Clear();
            // Unsubscribing here makes the listener fire once per room reply that asked for
            // profiles.
            StopListeningForEvent(EGameEvents.Network_GotOthersProfilesDone);

            return null;
        }

        private EventResult OnJoinMatchChanged(object evtData)
        {
            // The cast is direct, so a non-null object that is not a JoinMatchView throws
            // InvalidCastException.
            m_view = (evtData == null ? null : (JoinMatchView) evtData);
            return null;
        }

        private EventResult OnBackPressed(object evtData)
        {
            // Loading is turned off before leaving so an in-flight room request does not leave it
            // on.
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_MainWindow_LoadingState, false);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_MAINHEADER_CommandBackPressed);

            return null;
        }

        private EventResult OnButtonGoClick(object evtData)
        {
            string roomCode = m_view.GetRoomCode();
            // An empty typed code shows the invalid-code popup instead of sending a join check.
            if (roomCode.Length > 0)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.Network_CheckJoinRoom, roomCode);
            }
            else
            {
                // Show dialogue popup
                PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize(ELocalizationKeys.INVALID_ROOMCODE_TITLE));
                    p_popup.SetBodyText(LocalizationManager.Localize(ELocalizationKeys.INVALID_ROOMCODE_BODY));
                },
                false);
            }

            return null;
        }

        private EventResult OnItemButtonGoClick(object evtData)
        {
            // The tapped item's room code arrives as event data; a null or empty one gets the same
            // popup as an empty typed code.
            string roomCode = (string) evtData;
            if (roomCode != null && roomCode.Length > 0)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.Network_CheckJoinRoom, roomCode);
            }
            else
            {
                // Show dialogue popup
                PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize(ELocalizationKeys.INVALID_ROOMCODE_TITLE));
                    p_popup.SetBodyText(LocalizationManager.Localize(ELocalizationKeys.INVALID_ROOMCODE_BODY));
                },
                false);
            }

            return null;
        }

        private EventResult OnChallengeGotError(object evtData)
        {
            // A challenge error retries the room request, and loading stays on until a room list
            // arrives.
            ShowJoinMatchList();
            return null;
        }

        private EventResult OnRefreshButtonClick(object eventData)
        {
            // Clicks during the lockout do nothing; a successful refresh starts a new
            // REFRESH_ROOM_INTERVAL lockout.
            if (IsRefreshRoomAvailable())
            {
                ShowJoinMatchList();
                StartRefreshRoomCountdownTimer();
            }

            return null;
        }

        private void OnInputChangedListener(string arg0)
        {
            OnInputValueChanged();
        }

        private void OnInputValueChanged()
        {
            // Limit 6 with code "ABC" gives 3; the result is clamped at 0 when the code is longer
            // than the limit.
            int remain = Mathf.Max(0, m_view.GetInputLimit() - m_view.GetRoomCode().Length);
            m_view.SetTextLeft(remain);
        }

        /// <summary>
        /// Seats total teamSize * 2 across two teams, minus the invitees plus the creator. For
        /// example, teamSize 3 with 2 invitees gives 6 - 3 = 3. The result never goes below 0.
        /// </summary>
        public static int GetOpenPositions(int teamSize, CreateChallenge.ResponsePlayerData[] invitees)
        {
            int remain = teamSize * 2;
            if(null != invitees)
            {
                remain -= (invitees.Length + 1);
            }

            return Math.Max(0, remain);
        }

        private void UpdateJoinMatchRooms()
        {
            if (m_autoUpdateList)
            {
                GetChallengeRooms.Send(Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.matchmaking_region);
            }
        }

        /// <summary>
        /// Adds the id without a duplicate check. The caller must pass a non-null creator, which
        /// OnGotChallengeRooms checks first.
        /// </summary>
        private void CheckAskForUserProfile(CreateChallenge.ResponsePlayerData creator, ref List<long> result)
        {
            if (!Services.Get<PlayerManager>().HasLoadedUserProfile(creator.userId))
            {
                result.Add(creator.userId);
            }
        }

        private void CheckAskForUserProfile(CreateChallenge.ResponsePlayerData[] invitees, ref List<long> result)
        {
            if (null == invitees)
            {
                return;
            }
            for (int i = 0; i < invitees.Length; ++i)
            {
                if (!Services.Get<PlayerManager>().HasLoadedUserProfile(invitees[i].userId))
                {
                    result.Add(invitees[i].userId);
                }
            }
        }

        public bool IsRefreshRoomAvailable()
        {
            return (null == m_refreshRoomCountdownTimer);
        }

        public void StartRefreshRoomCountdownTimer()
        {
            // Any running lockout is removed first so only one timer can reset the field.
            CancelRefreshRoomCountdownTimer();

            m_refreshRoomCountdownTimer = Services.Get<TimerManager>().Schedule(JoinMatchTask.REFRESH_ROOM_INTERVAL, (timer) =>
            {
                // End of countdown
                m_refreshRoomCountdownTimer = null;
            });
        }

        private void CancelRefreshRoomCountdownTimer()
        {
            if (null != m_refreshRoomCountdownTimer)
            {
                Services.Get<TimerManager>().Remove(m_refreshRoomCountdownTimer);
                m_refreshRoomCountdownTimer = null;
            }
        }

        public float GetRefreshRoomCountdownRemainTime()
        {
            // TimeLeft is read only while a timer exists, so the field is never dereferenced when
            // null.
            return (IsRefreshRoomAvailable()) ? (0.0f) : (m_refreshRoomCountdownTimer.TimeLeft);
        }

        private void UpdateRefreshButtonStatus()
        {
            if (null == m_view)
            {
                return;
            }

            bool refreshAvailable = IsRefreshRoomAvailable();
            m_view.ShowRefresh(refreshAvailable);
            m_view.ShowTextCountdown(!refreshAvailable);
            if(!refreshAvailable)
            {
                // Flooring shows 12 when 12.7 is left; the number is the localized text's first
                // format argument.
                int remainTime = Mathf.FloorToInt(GetRefreshRoomCountdownRemainTime());
                m_view.SetTextCountdown(string.Format(LocalizationManager.Localize(ELocalizationKeys.JOIN_MATCH_INSTRUCTION_TEXT), remainTime));
            }
        }
    }

    /// <summary>
    /// Passed to Array.Sort on the room array; orders rooms ascending by GetOpenPositions.
    /// </summary>
    public class JoinMatchRoomsComparer : IComparer
    {
        public JoinMatchRoomsComparer()
        {
        }

        public int Compare(object a, object b)
        {
            // Casts throw InvalidCastException if an element is not a ResponseData.
            CreateChallenge.ResponseData a1 = (CreateChallenge.ResponseData)a;
            CreateChallenge.ResponseData b1 = (CreateChallenge.ResponseData)b;

            int openPos1 = JoinMatchTask.GetOpenPositions(a1.teamSize, a1.invitees);
            int openPos2 = JoinMatchTask.GetOpenPositions(b1.teamSize, b1.invitees);

            return openPos1.CompareTo(openPos2);
        }
    }
}
