/*
 * Records player activity as named analytics events through the DDNA SDK. StartSDK must run first,
 * because it caches the local player controller that nearly every event reads for player_id, and
 * SendDDNAEvent drops events until the SDK reports itself initialised. Most On... methods build an
 * EventBuilder from player_id, device and an event_<name> flag of 1, then pass it to
 * SendDDNAEvent; choices are usually sent as a group of 0/1 flags rather than one value. Record...
 * and Init... methods keep state in fields between calls, such as load stamps, match settings, FPS
 * and latency figures and stopwatch starts, so they have to run before the On... method that reads
 * them. Each stopwatch field holds a start stamp and is then overwritten with the elapsed seconds.
 */
using ri.Joystick;
using DeltaDNA;
using ELNONEX;
using ELNONEX.Networking.Messages;
using ELNONEX.Utils;
using System.Collections.Generic;
using System.Text;
using System;

/// <summary>
/// A plain class built with new, not a Unity component, so it only gets calls from the code that
/// holds it; all of its state lives in the fields below and is shared across the event methods.
/// </summary>
public class AnalyticsManager
{
    /// <summary>
    /// Passed to Settings.DebugMode in StartSDK; it only switches the SDK debug mode, because the
    /// key is chosen separately.
    /// </summary>
    private const bool DEV = false;
    private const string DEV_KEY = "YOUR_DEV_ENVIRONMENT_KEY";
    private const string LIVE_KEY = "YOUR_LIVE_ENVIRONMENT_KEY";
    /// <summary>
    /// Given to StartSDK with the key as the collect endpoint; ENGAGE_URL below goes in as the
    /// engage endpoint.
    /// </summary>
    private const string COLLECT_URL = "https://collectxxxxx.deltadna.net/collect/api";
    private const string ENGAGE_URL = "https://engagexxxxx.deltadna.net";

    /// <summary>
    /// Some parameters, such as player_id and suffix, are required to fill in event parameters.
    /// </summary>
    private LocalPlayerCtrl m_localPlayer;

    /// <summary>
    /// Loading Duration
    /// </summary>
    private DateTime m_timeLoadStart;

    /// <summary>
    /// Loading Duration
    /// </summary>
    private DateTime m_timeLoadEnd;

    /// <summary>
    /// Match Quick Play/Friend Match Shared Parameter
    /// </summary>
    private bool m_isChallenge;
    /// <summary>
    /// Set by RecordFriendMatch. When true, SetStadiumID zeroes every quickStart flag, and the
    /// 2v2/3v3 flags read it together with m_friendMatchMember. OnMatchFinished and OnMatchQuit
    /// reset it to false.
    /// </summary>
    private bool m_isFriendMatch;

    /// <summary>
    /// Player count of a friend match: 4 sets the friend_2v2 flags and 6 sets friend_3v3; any other
    /// value leaves both at 0. It is not cleared when friend mode ends, but both flags also need
    /// m_isFriendMatch.
    /// </summary>
    private int m_friendMatchMember;
    /// <summary>
    /// Friend match length in seconds: 180 sets match_time_3 and 300 sets match_time_5, anything
    /// else sets neither. RecordFriendMatch(false) puts it back to 0.
    /// </summary>
    private int m_friendMatchTime;

    /// <summary>
    /// In Match
    /// </summary>
    private int m_fpsLow;
    /// <summary>
    /// Highest FPS sample of the match. InitMatch starts it at int.MinValue so that the first
    /// sample replaces it, and the send methods turn that sentinel into 0.
    /// </summary>
    private int m_fpsHigh;
    /// <summary>
    /// Running sum of latency samples; lag_avg divides it by m_latencyCount with integer division.
    /// </summary>
    private int m_latency;
    private int m_latencyCount;

    /// <summary>
    /// Timer Calculation
    /// </summary>
    private float m_timeExtra;

    /// <summary>
    /// Match Finished
    /// </summary>
    private bool m_isPlayoff;
    /// <summary>
    /// Finish status from RecordFinishedPlay: 0 normal, 1 timeout, 2 disconnected. Any other value
    /// leaves all three finish flags at 0.
    /// </summary>
    private int m_finishedPlay;
    /// <summary>
    /// Counts of good and bad RecordTalk calls during the match; InitMatch clears both.
    /// </summary>
    private int m_talkGoog;
    private int m_talkBad;

    /// <summary>
    /// One flag per CarCtrlType, indexed by the enum value. InitMatch allocates it on first use, so
    /// InitMatch has to run before RecordCarCtrl or OnMatchFinished touches it.
    /// </summary>
    private bool[] m_carCtrl;

    /// <summary>
    /// Match Finished Check Stats
    /// </summary>
    private bool m_isSend;

    /// <summary>
    /// Friend Match Timeout Action & FriendMatch Timeout Join
    /// </summary>
    private float m_timeJoin;

    /// <summary>
    /// Chat Challenge Match Timeout Action & Chat Challenge Match Timeout Another Join
    /// </summary>
    private float m_timeAnotherJoin;

    /// <summary>
    /// Coins Purchase
    /// </summary>
    private int m_purchaseStart;

    /// <summary>
    /// Car View/Rotate
    /// </summary>
    private int m_carID;
    /// <summary>
    /// Car ids that OnGarageRotate has already reported since the last InitGarageRotate, so each
    /// car is sent at most once per garage visit.
    /// </summary>
    private List<int> m_listCardID = new List<int>();

    /// <summary>
    /// Training Time
    /// </summary>
    private float m_timeTraining;

    /// <summary>
    /// FTUE
    /// </summary>
    private float m_timeFtueDelay;

    public bool firstInGame { get; set; }  //First Game Start, used to send purchase_Open event


    /// <summary>
    /// Gacha 
    /// </summary>
    private bool m_isGachaFromGarage = true;

    /// <summary>
    /// Partial parameters will be entered before Match Start.
    /// </summary>
    private int m_selectStadiumIndex;
    /// <summary>
    /// Friend match stadium: 0, 1 and 2 select city_beach, neon_tokyo and waste_land; -1 means
    /// none, so all three flags come out 0.
    /// </summary>
    private int m_friendMatchStadiumID;

    /// <summary>
    /// Defaults before any Record call: quick-play stadium 1, so quickStart_1 is flagged; no friend
    /// stadium; firstInGame true.
    /// </summary>
    public AnalyticsManager()
    {
        m_selectStadiumIndex = 1;
        m_friendMatchStadiumID = -1;
        firstInGame = true;
    }

    /// <summary>
    /// Start SDK
    /// </summary>
    public void StartSDK()
    {
        // Any exception from the player lookup or the SDK start is logged here and not rethrown,
        // so the caller keeps running. Whether events are sent afterwards depends on the
        // initialised check in SendDDNAEvent.
        try
        {
            // The cached controller supplies the UserId, Name, Coin and Bill values that later
            // events read.
            m_localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(false);
            string key = LIVE_KEY;
            //不管debug还是正式环境，都用live环境，要不然测试环境不稳定
            DDNA.Instance.ClientVersion = CurrentBundleVersion.versionShort;
            DDNA.Instance.Settings.DebugMode = DEV;
            // The player's numeric UserId, as a string, becomes the SDK user id; it is the same
            // value sent as player_id.
            DDNA.Instance.StartSDK(key, COLLECT_URL, ENGAGE_URL, m_localPlayer.UserId.ToString());
        }
        catch (Exception ex)
        {
            RiDebug.LogErrorFormat("Failed to load ddna {0}", ex);
        }

    }

    /// <summary>
    /// Send DDNAEvent
    /// </summary>
    /// <param name="eventName">event name</param>
    /// <param name="eventParams">event parameters</param>
    public void SendDDNAEvent(string eventName, EventBuilder eventParams)
    {
        // Events raised before StartSDK, or while the SDK is not initialised, are dropped without
        // a log and without telling the caller.
        if (DDNA.Instance == null || !DDNA.Instance.IsInitialised)
        {
            return;
        }
        // A failure inside RecordEvent is logged and swallowed, so a gameplay or UI method that
        // raised the event is never interrupted by analytics.
        try
        {
            DDNA.Instance.RecordEvent(eventName, eventParams);
        }
        catch (System.Exception e)
        {
            RiDebug.LogError(@"DDNA ERROR: " + e);
        }
    }

    /// <summary>
    /// Print logs
    /// </summary>
    /// <param name="eventName">event name</param>
    /// <param name="dic">Event parameters</param>
    private void DebugMessage(string eventName, Dictionary<string, System.Object> dic)
    {
        // Builds one log entry: a header line with the event name, then one "Key = ..., Value =
        // ..." line per entry. An empty dictionary logs only the header.
        var strBuf = new StringBuilder();
        strBuf.Append(string.Format("***************** Analytics Event name: [{0}]\n", eventName));
        foreach (var item in dic)
        {
            strBuf.Append(string.Format("Key = {0},\t Value = {1}\n", item.Key, item.Value));

        }
        RiDebug.Log(strBuf.ToString());
    }

    /// <summary>
    /// Get PlayerID
    /// </summary>
    /// <returns>player id</returns>
    private long GetPlayerID()
    {
        // Needs m_localPlayer to have been cached by StartSDK. Every event builder calls this
        // first, so no event can be built before that point.
        return m_localPlayer.UserId;
    }

    /// <summary>
    /// Get Device Info
    /// </summary>
    /// <returns>device info</returns>
    private string GetDeviceInfo()
    {
        // Unity's reported device model string, sent as the device parameter of every event.
        return UnityEngine.SystemInfo.deviceModel;
    }

    /// <summary>
    /// Formatting Time
    /// </summary>
    /// <param name="time">time</param>
    /// <returns>2013-09-23 12:17:19.012</returns>
    private string GetTime(DateTime time)
    {
        // 24-hour clock with milliseconds, e.g. 2013-09-23 12:17:19.012. The load stamps it
        // formats are taken in UTC.
        return time.ToString("yyyy-MM-dd HH:mm:ss.fff");
    }

    /// <summary>
    /// Bool to int
    /// </summary>
    /// <param name="value">bool</param>
    /// <returns>true for 1, false for 0</returns>
    private int BooltoInt(bool value)
    {
        // The events send booleans as numeric 0/1 flags, so every flag goes through here.
        return value ? 1 : 0;
    }

    /// <summary>
    /// Set Car Param
    /// </summary>
    /// <param name="build">event</param>
    /// <param name="car">car name</param>
    private void SetCarParam(EventBuilder build, int car)
    {
        // One-hot flags car1..car6. For car 3 this gives car1=0, car2=0, car3=1, car4=0, car5=0,
        // car6=0; an id outside 1–6 gives six zeros.
        for (int i = 1; i <= 6; i++)
        {
            build.AddParam("car" + i, BooltoInt(i == car));
        }
    }


    #region Preparation
    //load
    public void RecordLoadStartTime()
    {
        // UTC stamps; OnGameStart sends both and their difference. If either was never recorded it
        // stays default(DateTime).
        m_timeLoadStart = System.DateTime.UtcNow;
    }
    public void RecordLoadEndTime()
    {
        m_timeLoadEnd = System.DateTime.UtcNow;
    }

    public void OnGameStart()
    {
        // load_duration is the difference rounded to whole seconds, e.g. 12:00:00.000 to
        // 12:00:02.600 is 2.6 s, sent as 3. gs_friends is the current size of the friends list.
        var eventParam = new EventBuilder()
            .AddParam("player_id", GetPlayerID())
            .AddParam("device", GetDeviceInfo())
            .AddParam("load_start", GetTime(m_timeLoadStart))
            .AddParam("load_end", GetTime(m_timeLoadEnd))
            .AddParam("load_duration", UnityEngine.Mathf.RoundToInt((float)(m_timeLoadEnd - m_timeLoadStart).TotalSeconds))
            .AddParam("coins_start", m_localPlayer.Coin)
            .AddParam("bills_start", m_localPlayer.Bill)
            .AddParam("version", CurrentBundleVersion.versionShort)
            .AddParam("gs_friends", Services.Get<FriendsService>().GetFriendsList().Count)
            .AddParam("event_game_start", 1);
        this.SendDDNAEvent("game_Start", eventParam);
    }
    #endregion


    #region Match Start
    /// <summary>
    /// Add stadium params
    /// </summary>
    /// <param name="build">event</param>
    public void SetStadiumID(EventBuilder build, bool matchStart)
    {
        // Nine flags quickStart_1..quickStart_9, one-hot on m_selectStadiumIndex, with an "ms_"
        // prefix for match_Start. With index 4 and no friend match, quickStart_4=1 and the rest
        // are 0; in a friend match all nine are 0.
        for (int i = 1; i <= 9; i++)
        {
            build.AddParam(string.Format("{0}quickStart_{1}", matchStart ? "ms_" : string.Empty, i), m_isFriendMatch ? 0 : BooltoInt(m_selectStadiumIndex == i));
        }
    }

    /// <summary>
    /// Add human_players
    /// </summary>
    /// <param name="build">event</param>
    public void SetHumanPlayersParam(EventBuilder build, bool matchStart)
    {
        // Players of the current battle from the network data. When the array is null, no
        // human_players parameters are added at all.
        StartBattle.PlayerData[] players = Services.Get<NetworkDataManager>().BattleInfo.players;
        int humanCount = 0;
        if (players != null)
        {
            for (int i = 0; i < players.Length; i++)
            {
                // Only entries that the network manager does not mark as AI are counted as human.
                if (!Services.Get<NetworkDataManager>().IsAI(players[i].id))
                {
                    humanCount++;
                }
            }
            // Six flags human_players_1..6, one-hot on the human count. 3 humans gives
            // human_players_3=1; 0 humans or more than 6 gives all zeros.
            for (int i = 0; i < 6; i++)
            {
                build.AddParam(string.Format("{0}human_players_{1}", matchStart ? "ms_" : string.Empty, i + 1), BooltoInt(humanCount == i + 1));
            }
        }

    }

    /// <summary>
    /// Record stadium index
    /// </summary>
    /// <param name="index">stadium</param>
    public void RecordSelectStadium(int index)
    {
        // 1-based index matching the quickStart_ suffix. OnMatchQuickPlayTimeJoin also uses it to
        // build its parameter and event names.
        m_selectStadiumIndex = index;
    }

    /// <summary>
    /// Record challenge on or off
    /// </summary>
    /// <param name="challenge">on or off</param>
    public void RecordChallenge(bool challenge)
    {
        m_isChallenge = challenge;
    }

    /// <summary>
    /// Record fiend match on or off
    /// </summary>
    /// <param name="friendMatch">on or off</param>
    public void RecordFriendMatch(bool friendMatch)
    {
        m_isFriendMatch = friendMatch;
        // Turning friend mode off clears the friend stadium and time, so later quick-play events
        // do not report leftover friend settings.
        if (!m_isFriendMatch)
        {
            m_friendMatchStadiumID = -1;
            m_friendMatchTime = 0;
        }
    }

    /// <summary>
    /// Check FriendMatch
    /// </summary>
    /// <returns></returns>
    public bool CheckFriendMatch()
    {
        return m_isFriendMatch;
    }

    /// <summary>
    /// Record Friend Match Member
    /// </summary>
    /// <param name="member">4 or 6</param>
    public void RecordFriendMatchMember(int member)
    {
        m_friendMatchMember = member;
    }

    /// <summary>
    /// Record Friend Match Staduim
    /// </summary>
    /// <param name="stadium">0,1,2</param>
    public void RecordFriendMatchStadium(int stadium)
    {
        // Expected values 0, 1 or 2, mapped to the three stadium flags in the match events; -1 is
        // the cleared state.
        m_friendMatchStadiumID = stadium;
    }

    /// <summary>
    /// Record Friend Match Time
    /// </summary>
    /// <param name="time">180 or 300</param>
    public void RecordFriendMatchTime(int time)
    {
        m_friendMatchTime = time;
    }

    /// <summary>
    /// Start Match And Matchmaking
    /// </summary>
    public void OnMatchStart()
    {
        // Controller type is read from a fresh PlayerManager lookup, not from the controller
        // cached by StartSDK.
        JoyStickType hardwareDPad = Services.Get<PlayerManager>().GetLocalPlayer(false).JoyStickType;
        // The three controller flags are one-hot on the joystick type; a type other than DPad,
        // DPad2 or JoyStick gives three zeros. The friend flags come from the Record calls made
        // before the match.
        var eventParam = new EventBuilder()
            .AddParam("player_id", GetPlayerID())
            .AddParam("device", GetDeviceInfo())
            //Console And Hardware
            .AddParam("controller_type_dpad", BooltoInt(hardwareDPad == JoyStickType.DPad))
            .AddParam("controller_type_dpad2", BooltoInt(hardwareDPad == JoyStickType.DPad2))
            .AddParam("controller_type_joystick", BooltoInt(hardwareDPad == JoyStickType.JoyStick))
            .AddParam("assist_drive", BooltoInt(ServIns.GameSettingsService.Data.CarAssistDrive))
            .AddParam("shoot_assist", BooltoInt(ServIns.GameSettingsService.Data.CarShootAssist))
            .AddParam("vibration", BooltoInt(ServIns.GameSettingsService.Data.Vibration))
            .AddParam("left_handed", BooltoInt(ServIns.GameSettingsService.Data.PlayLeftHanded))
            .AddParam("sensitivity", ServIns.GameSettingsService.Data.JoystickSensitity)
            .AddParam("sfx", BooltoInt(ServIns.GameSettingsService.Data.PlaySfx))
            .AddParam("music", BooltoInt(ServIns.GameSettingsService.Data.PlayMusic))
            .AddParam("version", CurrentBundleVersion.versionShort)
        //Console Match Start
            .AddParam("event_match_start", 1)
            .AddParam("ms_match_server", ServIns.GameSettingsService.Data.PvpServer)
            .AddParam("ms_challenge_1v1", BooltoInt(m_isChallenge))
            .AddParam("ms_friend_2v2", BooltoInt(m_isFriendMatch && m_friendMatchMember == 4))
            .AddParam("ms_friend_3v3", BooltoInt(m_isFriendMatch && m_friendMatchMember == 6))
            .AddParam("ms_city_beach", BooltoInt(m_friendMatchStadiumID == 0))
            .AddParam("ms_neon_tokyo", BooltoInt(m_friendMatchStadiumID == 1))
            .AddParam("ms_waste_land", BooltoInt(m_friendMatchStadiumID == 2))
            .AddParam("ms_match_time_3", BooltoInt(m_friendMatchTime == 180))
            .AddParam("ms_match_time_5", BooltoInt(m_friendMatchTime == 300));

        // Stadium and human-count flags are added with the "ms_" prefix. The match has to be set
        // up by then, because both read its current state.
        this.SetStadiumID(eventParam, true);
        this.SetHumanPlayersParam(eventParam, true);
        this.SendDDNAEvent("match_Start", eventParam);
    }
    #endregion




    #region In Match
    /// <summary>
    /// Match Start Record Parameters
    /// </summary>
    public void InitMatch()
    {
        // fps
        m_fpsLow = int.MaxValue;
        // Sentinels let the first RecordFPS sample set both extremes. With no samples, both send
        // methods report 0 instead of the sentinel.
        m_fpsHigh = int.MinValue;
        // latency
        m_latency = 0;
        // A zero count is handled when sending by dividing by 1, so a match without samples
        // reports lag_avg 0.
        m_latencyCount = 0;
        // time
        m_timeExtra = 0;
        // Match Fininshed
        m_isPlayoff = false;
        m_finishedPlay = 0;
        m_talkGoog = 0;
        m_talkBad = 0;
        // Sized to the number of CarCtrlType members (11) on first use, then cleared and reused on
        // later matches.
        if (m_carCtrl == null)
        {
            m_carCtrl = new bool[System.Enum.GetNames(typeof(CarCtrlType)).Length];
        }
        else
        {
            System.Array.Clear(m_carCtrl, 0, m_carCtrl.Length);
        }
    }

    /// <summary>
    /// Get Fps Low
    /// </summary>
    /// <param name="fps">current fps</param>
    public void RecordFPS(int fps)
    {
        // Tracks extremes only. Samples 60, 45 and 58 leave low 45 and high 60.
        if (fps < m_fpsLow)
        {
            m_fpsLow = fps;
        }
        if (fps > m_fpsHigh)
        {
            m_fpsHigh = fps;
        }

    }

    /// <summary>
    /// Record All Latency
    /// </summary>
    /// <param name="latency">current latency</param>
    public void RecordLatency(int latency)
    {
        // Example: samples 81 and 120 give a sum of 201 and a count of 2, sent as lag_avg 100
        // because the division is integer.
        m_latency += latency;
        m_latencyCount++;
    }

    /// <summary>
    /// Record Time ExtraStart
    /// </summary>
    public void RecordTimeExtraStart()
    {
        //Play Extra Time
        m_isPlayoff = true;
        // Marks extra time as played and stores a start stamp; RecordTimeExtraEnd turns it into a
        // duration.
        m_timeExtra = UnityEngine.Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Record Time ExtraEnd
    /// </summary>
    public void RecordTimeExtraEnd()
    {
        // Turns the stamp into elapsed seconds, e.g. start 100.0 and end 163.4 give 63.4, sent as
        // extra_time 63. If Start was not called, m_timeExtra is 0 from InitMatch and the result
        // is the whole time since startup; extra_time is sent only when m_isPlayoff is true.
        m_timeExtra = UnityEngine.Time.realtimeSinceStartup - m_timeExtra;
    }

    /// <summary>
    /// Record Finished Status
    /// </summary>
    /// <param name="status">finished play status</param>
    public void RecordFinishedPlay(int status)
    {
        m_finishedPlay = status;
    }

    /// <summary>
    /// CarCtrl Way
    /// </summary>
    /// <param name="type">type</param>
    public void RecordCarCtrl(CarCtrlType type)
    {
        // Repeated calls for the same type have no further effect; the flag just stays true until
        // the next InitMatch.
        m_carCtrl[(int)type] = true;
    }

    /// <summary>
    /// Record Talk Status
    /// </summary>
    /// <param name="good">talk good?</param>
    public void RecordTalk(bool good)
    {
        // Each call adds one to the good or the bad count; OnMatchFinished and OnMatchQuit send
        // both counts.
        if (good)
        {
            m_talkGoog++;
        }
        else
        {
            m_talkBad++;
        }
    }

    /// <summary>
    /// Record CarCtrl Type
    /// </summary>
    public enum CarCtrlType
    {
        /// <summary>
        /// OnMatchFinished sends each member's name as a parameter key through ToString and uses
        /// its position as the m_carCtrl index, so renaming or reordering a member changes the
        /// reported data.
        /// </summary>
        key_used_forward,
        key_used_reverse,
        key_used_left,
        key_used_right,
        key_used_boost,
        key_used_jump,
        key_used_double_jump,
        move_roll_left,
        move_roll_right,
        move_roll_forwards,
        move_roll_backwards,
    }
    #endregion



    #region Match Finished
    /// <summary>
    /// Game Finished
    /// </summary>
    /// <param name="winGoals">red或blue</param>
    /// <param name="losingGoals">red或blue</param>
    /// <param name="result">0, 1, 2</param>
    public void OnMatchFinished(int winGoals, int losingGoals, int result)
    {
        // coins_won is the match reward only when result is 1, otherwise 0. match_timer converts
        // the server round time from minutes to seconds, e.g. 5 becomes 300.
        var eventParam = new EventBuilder()
                    .AddParam("player_id", GetPlayerID())
                    .AddParam("device", GetDeviceInfo())
                    .AddParam("fps_low", m_fpsLow == int.MaxValue ? 0 : m_fpsLow)
                    .AddParam("fps_high", m_fpsHigh == int.MinValue ? 0 : m_fpsHigh)
                    .AddParam("lag_avg", m_latency / (m_latencyCount == 0 ? 1 : m_latencyCount))
                    .AddParam("winning_goals", winGoals)
                    .AddParam("losing_goals", losingGoals)
                    .AddParam("extra_time", m_isPlayoff ? UnityEngine.Mathf.RoundToInt(m_timeExtra) : 0)
                    .AddParam("result", result)
                    .AddParam("coins_won", result == 1 ? Services.Get<MainGameDataManager>().m_MatchSetting.GetReward() : 0)
                    .AddParam("match_timer", Services.Get<MainGameDataManager>().m_MatchSetting.m_serverData.data.roundTimeInMin * 60)
                    .AddParam("match_finished_normal", BooltoInt(m_finishedPlay == 0))
                    .AddParam("match_finished_timeout", BooltoInt(m_finishedPlay == 1))
                    .AddParam("match_finished_disconnected", BooltoInt(m_finishedPlay == 2))
                    .AddParam("event_match_finished", 1)
            //Console Match Finished
                    .AddParam("match_server", ServIns.GameSettingsService.Data.PvpServer)
                    .AddParam("text2talk_good", m_talkGoog)
                    .AddParam("text2talk_bad", m_talkBad)
                    .AddParam("challenge_1v1", BooltoInt(m_isChallenge))
                    .AddParam("friend_2v2", BooltoInt(m_isFriendMatch && m_friendMatchMember == 4))
                    .AddParam("friend_3v3", BooltoInt(m_isFriendMatch && m_friendMatchMember == 6))
                    .AddParam("city_beach", BooltoInt(m_friendMatchStadiumID == 0))
                    .AddParam("neon_tokyo", BooltoInt(m_friendMatchStadiumID == 1))
                    .AddParam("waste_land", BooltoInt(m_friendMatchStadiumID == 2))
                    .AddParam("match_time_3", BooltoInt(m_friendMatchTime == 180))
                    .AddParam("match_time_5", BooltoInt(m_friendMatchTime == 300));
        // Adds one 0/1 parameter per CarCtrlType, named after the enum member, e.g.
        // key_used_boost=1 if boost was recorded.
        for (int i = 0; i < m_carCtrl.Length; i++)
        {
            CarCtrlType type = (CarCtrlType)i;
            eventParam.AddParam(type.ToString(), BooltoInt(m_carCtrl[i]));
        }

        // Same stadium and human flags as match_Start, but without the "ms_" prefix.
        this.SetStadiumID(eventParam, false);
        this.SetHumanPlayersParam(eventParam, false);
        this.SendDDNAEvent("match_Finished", eventParam);

        // Friend state is cleared only after the event is sent, because the event reads it. The
        // next match then counts as non-friend unless RecordFriendMatch(true) is called again.
        RecordFriendMatch(false);
    }

    /// <summary>
    /// Quit In Match
    /// </summary>
    /// <param name="goals">red - blue</param>
    public void OnMatchQuit(int goals)
    {
        // goals selects the quit flag: 2 winning, 1 drawing, 0 losing; any other value leaves all
        // three at 0. The FPS and lag rules are the same as in OnMatchFinished.
        var eventParam = new EventBuilder()
                    .AddParam("player_id", GetPlayerID())
                    .AddParam("device", GetDeviceInfo())
                    .AddParam("fps_low", m_fpsLow == int.MaxValue ? 0 : m_fpsLow)
                    .AddParam("fps_high", m_fpsHigh == int.MinValue ? 0 : m_fpsHigh)
                    .AddParam("lag_avg", m_latency / (m_latencyCount == 0 ? 1 : m_latencyCount))
                    .AddParam("match_timer", Services.Get<MainGameDataManager>().m_MatchSetting.m_serverData.data.roundTimeInMin * 60)
                    .AddParam("event_match_quit", 1)
                    .AddParam("quit_winning", BooltoInt(goals == 2))
                    .AddParam("quit_drawing", BooltoInt(goals == 1))
                    .AddParam("quit_losing", BooltoInt(goals == 0))
                    .AddParam("text2talk_good", m_talkGoog)
                    .AddParam("text2talk_bad", m_talkBad);
        this.SendDDNAEvent("match_Quit", eventParam);

        // Clears friend state after the quit event, as OnMatchFinished does.
        RecordFriendMatch(false);
    }
    #endregion




    #region Match Finished Check Stats
    /// <summary>
    /// Match Finished Start Record Parameters
    /// </summary>
    public void InitMatchFinishedCheckStats()
    {
        // Re-arms the once-only check_stats event for the next result screen.
        m_isSend = false;
    }

    /// <summary>
    /// Check Stat
    /// </summary>
    public void OnMatchFinishedCheckStats()
    {
        // check_stats is sent at most once per InitMatchFinishedCheckStats call.
        if (m_isSend)
        {
            return;
        }
        var eventParam = new EventBuilder()
                    .AddParam("player_id", GetPlayerID())
                    .AddParam("device", GetDeviceInfo())
                    .AddParam("event_check_stats", 1);
        this.SendDDNAEvent("check_stats", eventParam);
        m_isSend = true;
    }

    /// <summary>
    /// View Other Stats
    /// </summary>
    public void OnMatchResultTapInfo()
    {
        var eventParam = new EventBuilder()
                    .AddParam("player_id", GetPlayerID())
                    .AddParam("device", GetDeviceInfo())
                    .AddParam("event_match_result_tap_info", 1);
        this.SendDDNAEvent("match_result_tap_info", eventParam);
        // Also sets the sent flag, so after this tap a later OnMatchFinishedCheckStats sends
        // nothing until it is re-armed.
        m_isSend = true;
    }
    #endregion



    #region FriendMatch
    /// <summary>
    /// Friend Match Timeout Action
    /// </summary>
    /// <param name="index">2 or 3</param>
    /// <param name="action">0 - tryagain, 1 - addAI, 2 - quit</param>
    public void OnMatchFriendTimeoutAction(int index, int action)
    {
        // index fills every name. With index 2 and action 1 this sends f2v2_tryagain=0,
        // f2v2_addAI=1, f2v2_quit=0 as event friend_2v2_action. An action outside 0–2 gives three
        // zeros.
        var eventBuilder = new EventBuilder()
                    .AddParam("player_id", GetPlayerID())
                    .AddParam("device", GetDeviceInfo())
                    .AddParam(string.Format("f{0}v{0}_tryagain", index), BooltoInt(action == 0))
                    .AddParam(string.Format("f{0}v{0}_addAI", index), BooltoInt(action == 1))
                    .AddParam(string.Format("f{0}v{0}_quit", index), BooltoInt(action == 2))
                    .AddParam(string.Format("event_friend{0}v{0}_timeout", index), 1);
        this.SendDDNAEvent(string.Format("friend_{0}v{0}_action", index), eventBuilder);
    }

    #region Timeout join
    /// <summary>
    /// Record Time JoinStart
    /// </summary>
    public void RecordTimeJoinStart()
    {
        // Join stopwatch shared by the friend and quick-play join events; the end call overwrites
        // the stamp with elapsed seconds.
        m_timeJoin = UnityEngine.Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Record Time JoinEnd
    /// </summary>
    public void RecordTimeJoinEnd()
    {
        // Has to follow RecordTimeJoinStart; calling it twice subtracts from a duration instead of
        // a stamp.
        m_timeJoin = UnityEngine.Time.realtimeSinceStartup - m_timeJoin;
    }

    /// <summary>
    /// Friend Match Timeout Join
    /// </summary>
    /// <param name="index">2 or 3</param>
    public void OnMatchFriendTimeJoin(int index)
    {
        // Sends the join time in rounded seconds under index-based names, e.g. index 3 sends
        // f3v3_mm_time in event f3v3_mm_time.
        var eventBuilder = new EventBuilder()
            .AddParam("player_id", GetPlayerID())
            .AddParam("device", GetDeviceInfo())
            .AddParam(string.Format("f{0}v{0}_mm_time", index), UnityEngine.Mathf.RoundToInt(m_timeJoin))
            .AddParam(string.Format("event_f{0}v{0}_mm_time", index), 1);
        this.SendDDNAEvent(string.Format("f{0}v{0}_mm_time", index), eventBuilder);
    }
    #endregion

    /// <summary>
    /// QuickPlay Timeout Action
    /// </summary>
    /// <param name="index">1,2,3</param>
    /// <param name="action">0 - tryagain, 1 - addAI, 2 - quit</param>
    public void OnMatchQuickPlayAction(int index, int action)
    {
        // Same 0/1/2 action flags as the friend version, with "qs<index>" names, e.g. qs1_addAI in
        // event qs1_action.
        var eventBuilder = new EventBuilder()
                    .AddParam("player_id", GetPlayerID())
                    .AddParam("device", GetDeviceInfo())
                    .AddParam(string.Format("qs{0}_tryagain", index), BooltoInt(action == 0))
                    .AddParam(string.Format("qs{0}_addAI", index), BooltoInt(action == 1))
                    .AddParam(string.Format("qs{0}_quit", index), BooltoInt(action == 2))
                    .AddParam(string.Format("event_qs{0}_timeout", index), 1);
        this.SendDDNAEvent(string.Format("qs{0}_action", index), eventBuilder);
    }

    /// <summary>
    /// QuickPlay Timeout Join
    /// </summary>
    public void OnMatchQuickPlayTimeJoin()
    {
        // Takes its index from the recorded quick-play stadium, not from a parameter, and reads
        // the shared join stopwatch, so the join Start/End pair must come before it.
        var eventBuilder = new EventBuilder()
            .AddParam("player_id", GetPlayerID())
            .AddParam("device", GetDeviceInfo())
            .AddParam(string.Format("qs{0}_mm_time", m_selectStadiumIndex), UnityEngine.Mathf.RoundToInt(m_timeJoin))
            .AddParam(string.Format("event_qs{0}_mm_time", m_selectStadiumIndex), 1);
        this.SendDDNAEvent(string.Format("qs{0}_mm_time", m_selectStadiumIndex), eventBuilder);
    }
    #endregion



    #region ChatChallenge
    /// <summary>
    /// ChatChallenge Match Cancel
    /// </summary>
    public void OnChatChallengeMatchCancel()
    {
        // A fixed event with only the common fields; no state is read or changed.
        var eventBuilder = new EventBuilder()
                    .AddParam("player_id", GetPlayerID())
                    .AddParam("device", GetDeviceInfo())
                    .AddParam("event_chat_challenge_match_cancel", 1);
        this.SendDDNAEvent("chat_challenge_match_cancel", eventBuilder);
    }

    /// <summary>
    /// ChatChallenge Match Quit
    /// </summary>
    public void OnChatChallengeMatchQuit()
    {
        // Sent under the name chat_challenge_match_timeout, not a "quit" name.
        var eventBuilder = new EventBuilder()
                    .AddParam("player_id", GetPlayerID())
                    .AddParam("device", GetDeviceInfo())
                    .AddParam("event_chat_challenge_match_timeout", 1);
        this.SendDDNAEvent("chat_challenge_match_timeout", eventBuilder);
    }

    /// <summary>
    /// ChatChallenge Match Action
    /// </summary>
    /// <param name="action">0 - tryagain, 1 - addAI, 2 - quit</param>
    public void OnChatChallengeMatchTimeoutAction(int action)
    {
        // Same 0/1/2 action flags as the other timeout actions, with fixed pvp_ names.
        var eventBuilder = new EventBuilder()
                    .AddParam("player_id", GetPlayerID())
                    .AddParam("device", GetDeviceInfo())
                    .AddParam("pvp_tryagain", BooltoInt(action == 0))
                    .AddParam("pvp_addAI", BooltoInt(action == 1))
                    .AddParam("pvp_quit", BooltoInt(action == 2))
                    .AddParam("event_pvp_timeout", 1);
        this.SendDDNAEvent("pvp_timeout_action", eventBuilder);
    }

    #region Timeout anotherjoin
    /// <summary>
    /// Record TimeAnotherJoinStart
    /// </summary>

    public void RecordTimeAnotherJoinStart()
    {
        // Separate stopwatch for the chat-challenge join, so it does not disturb m_timeJoin.
        m_timeAnotherJoin = UnityEngine.Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Record TimeAnotherJoinEnd
    /// </summary>
    public void RecordTimeAnotherJoinEnd()
    {
        // Must follow RecordTimeAnotherJoinStart; the field then holds elapsed seconds.
        m_timeAnotherJoin = UnityEngine.Time.realtimeSinceStartup - m_timeAnotherJoin;
    }

    /// <summary>
    /// Chat Challenge Match Timeout Another Join
    /// </summary>
    public void OnChatChallengeMatchAnotherJoin()
    {
        // Sends the chat-challenge join time in rounded seconds as pvp_mm_time.
        var eventBuilder = new EventBuilder()
            .AddParam("player_id", GetPlayerID())
            .AddParam("device", GetDeviceInfo())
            .AddParam("pvp_mm_time", UnityEngine.Mathf.RoundToInt(m_timeAnotherJoin))
            .AddParam("event_pvp_mm_time", 1);
        this.SendDDNAEvent("pvp_mm_time", eventBuilder);
    }
    #endregion
    #endregion

    #region Chat
    /// <summary>
    /// Expand on home screen
    /// </summary>
    public void OnChatExpand()
    {
        // Fixed events with only the common fields and their own flag; no state is read or
        // changed.
        var eventBuilder = new EventBuilder()
                    .AddParam("player_id", GetPlayerID())
                    .AddParam("device", GetDeviceInfo())
                    .AddParam("event_chat_expand", 1);
        this.SendDDNAEvent("chat_Expand", eventBuilder);
    }

    /// <summary>
    /// Expand on profile
    /// </summary>
    public void OnChatExpandOnProfile()
    {
        var eventBuilder = new EventBuilder()
                    .AddParam("player_id", GetPlayerID())
                    .AddParam("device", GetDeviceInfo())
                    .AddParam("event_chat_expand_on_profile", 1);
        this.SendDDNAEvent("chat_expand_on_profile", eventBuilder);
    }

    /// <summary>
    /// Chat Send
    /// </summary>
    public void OnChatSend()
    {
        var eventBuilder = new EventBuilder()
                    .AddParam("player_id", GetPlayerID())
                    .AddParam("device", GetDeviceInfo())
                    .AddParam("event_chat_send", 1);
        this.SendDDNAEvent("chat_Send", eventBuilder);
    }

    /// <summary>
    /// Challenge Issued
    /// </summary>
    /// <param name="name">challengee name</param>
    public void OnChatChallengeIssued(string name)
    {
        // The local player's name is the challenger and the argument is the challengee;
        // OnChatChallengeReceived swaps these roles.
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam("challenger_name", m_localPlayer.Name)
                      .AddParam("challengee_name", name)
                      .AddParam("event_chat_challenge_issued", 1);
        this.SendDDNAEvent("chat_challenge_issued", eventBuilder);
    }

    /// <summary>
    /// Challenge Received
    /// </summary>
    /// <param name="name">challenger name</param>
    public void OnChatChallengeReceived(string name)
    {
        // The argument is the challenger and the local player is the challengee.
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam("challenger_name", name)
                      .AddParam("challengee_name", m_localPlayer.Name)
                      .AddParam("event_chat_challenge_received", 1);
        this.SendDDNAEvent("chat_challenge_received", eventBuilder);
    }

    /// <summary>
    /// Challenge Rejected
    /// </summary>
    public void OnChatChallengeRejected()
    {
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam("event_chat_challenge_rejected", 1);
        this.SendDDNAEvent("chat_challenge_rejected", eventBuilder);
    }

    /// <summary>
    /// Challenge Accepted
    /// </summary>
    public void OnChatChallengeAccepted()
    {
        var eventBuilder = new EventBuilder()
                    .AddParam("player_id", GetPlayerID())
                    .AddParam("device", GetDeviceInfo())
                    .AddParam("event_chat_challenge_accepted", 1);
        this.SendDDNAEvent("chat_challenge_accepted", eventBuilder);
    }
    #endregion



    #region Profile
    /// <summary>
    /// Input Player Name
    /// </summary>
    /// <param name="name">player name</param>
    public void OnPlayerName(string name)
    {
        // Sends the entered name as given; nothing is checked here.
        var builder = new EventBuilder()
            .AddParam("player_id", GetPlayerID())
            .AddParam("device", GetDeviceInfo())
            .AddParam("player_name", name)
            .AddParam("event_player_name", 1);
        this.SendDDNAEvent("player_Name", builder);
    }

    #endregion



    #region Purchase
    /// <summary>
    /// Input Player Purchase Start 1 - HUD, 2 - GameStart
    /// </summary>
    /// <param name="status">1, 2</param>
    public void RecordPurchaseStart(int status)
    {
        m_purchaseStart = status;
    }

    /// <summary>
    /// Input Player Coin Purchase
    /// </summary>
    /// <param name="spent">bill spent</param>
    /// <param name="purchaseAmount">coins purchased amount</param>
    public void OnPurchaseCoin(int spent, int purchaseAmount)
    {
        // Source flags come from the last RecordPurchaseStart: 1 HUD, 2 game start, anything else
        // neither. The value is never cleared. coins_after_purchase reads the balance at call
        // time, so call this after the balance is updated.
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam("coin_purchased_amt", purchaseAmount)
                      .AddParam("bills_spent", spent)
                      .AddParam("coins_after_purchase", m_localPlayer.Coin)
                      .AddParam("event_coin_purchase", 1)
                      .AddParam("coin_purchase_HUD", BooltoInt(m_purchaseStart == 1))
                      .AddParam("coin_purchase_gamestart", BooltoInt(m_purchaseStart == 2));
        this.SendDDNAEvent("coin_Purchase", eventBuilder);
    }

    /// <summary>
    /// Input Player Bill Purchase
    /// </summary>
    public void OnPurchaseBill()
    {
        // Fixed event with only the common fields.
        var eventBuilder = new EventBuilder()
                    .AddParam("player_id", GetPlayerID())
                    .AddParam("device", GetDeviceInfo())
                    .AddParam("event_bill_purchase", 1);
        this.SendDDNAEvent("bill_Purchase", eventBuilder);
    }
    #endregion


    #region Car
    /// <summary>
    /// Input Player Select Car Start
    /// </summary>
    public void InitGarageRotate()
    {
        // Clearing the list lets each car be reported again on the next garage visit.
        m_listCardID.Clear();
    }

    /// <summary>
    /// Input Player View Car Rotating
    /// </summary>
    /// <param name="id">car id</param>
    public void RecordCarID(int id)
    {
        // Stored until OnGarageRotate reads it; nothing is sent here.
        m_carID = id;
    }

    /// <summary>
    /// Input Player View Car Rotate
    /// </summary>
    public void OnGarageRotate()
    {
        // Deduplicates per visit. Rotating car 2 twice and car 5 once sends two events.
        if (!m_listCardID.Contains(m_carID))
        {
            m_listCardID.Add(m_carID);
            EventBuilder eventBuilder = new EventBuilder()
                          .AddParam("player_id", GetPlayerID())
                          .AddParam("device", GetDeviceInfo())
                          .AddParam("event_garage_rotate", 1);
            // Adds the car1..car6 one-hot flags for the current car id.
            SetCarParam(eventBuilder, m_carID);
            this.SendDDNAEvent("garage_Rotate", eventBuilder);
        }
    }
    #endregion



    #region Training Time

    /// <summary>
    /// Record Training Time StartTime
    /// </summary>
    public void RecordTimeTrainingStart()
    {
        // Training stopwatch: start stamp here, replaced by elapsed seconds in
        // RecordTimeTrainingEnd.
        m_timeTraining = UnityEngine.Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Record Training Time EndTime
    /// </summary>
    public void RecordTimeTrainingEnd()
    {
        m_timeTraining = UnityEngine.Time.realtimeSinceStartup - m_timeTraining;
    }

    /// <summary>
    /// Input Player Training Time
    /// </summary>
    /// <param name="redScore">red score</param>
    /// <param name="blueScore">blue score</param>
    public void OnTrainingTime(int redScore, int blueScore)
    {

        // The four mode flags are one-hot on the current game mode; any other mode gives four
        // zeros. training_score is a "red:blue" string, e.g. "3:1".
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam("time_training", UnityEngine.Mathf.RoundToInt(m_timeTraining))
                      .AddParam("mode_freeplay", BooltoInt(Services.Get<NetworkDataManager>().GameMode == GameMode.Practice_FreePlay))
                      .AddParam("mode_goalie", BooltoInt(Services.Get<NetworkDataManager>().GameMode == GameMode.Practice_Goalie))
                      .AddParam("mode_shooting", BooltoInt(Services.Get<NetworkDataManager>().GameMode == GameMode.Practice_Shooting))
                      .AddParam("mode_hitball", BooltoInt(Services.Get<NetworkDataManager>().GameMode == GameMode.Practice_HitBall))
                      .AddParam("training_score", string.Format("{0}:{1}", redScore, blueScore))
                      .AddParam("event_time_training", 1);
        this.SendDDNAEvent("training_Time", eventBuilder);
    }
    #endregion

    #region InviteFriend
    /// <summary>
    /// Friend Request
    /// </summary>
    /// <param name="toName">to name</param>
    /// <param name="fromChat">from chat</param>
    public void OnFriendChatRequest(string toName, bool fromChat)
    {
        // from_chat and from_result are always opposite, so exactly one of them is 1.
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam("friend_from", m_localPlayer.Name)
                      .AddParam("friend_to", toName)
                      .AddParam("from_chat", BooltoInt(fromChat))
                      .AddParam("from_result", BooltoInt(!fromChat))
                      .AddParam("event_chat_friend_request", 1);
        this.SendDDNAEvent("chat_friend_request", eventBuilder);
    }

    /// <summary>
    /// cancel friend request
    /// </summary>
    /// <param name="toName">to name</param>

    public void OnFriendChatUnfriend(string toName)
    {
        // Records the local player as friend_from and the argument as friend_to.
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam("friend_from", m_localPlayer.Name)
                      .AddParam("friend_to", toName)
                      .AddParam("event_chat_friend_unfriend", 1);
        this.SendDDNAEvent("chat_friend_unfriend", eventBuilder);
    }

    /// <summary>
    /// Friend counts 
    /// </summary>
    /// <param name="count">friend counts</param>
    public void OnFriendCount(int count)
    {
        // Sends the count passed in; it does not read the friends service as OnGameStart does.
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam("friends", count)
                      .AddParam("event_number_of_friends", 1);
        this.SendDDNAEvent("number_of_friends", eventBuilder);
    }

    /// <summary>
    /// Friend rejected
    /// </summary>
    public void OnFriendRejected()
    {
        // Fixed events with only the common fields and their own flag.
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam("event_friend_rejected", 1);
        this.SendDDNAEvent("friend_request_rejected", eventBuilder);
    }
    /// <summary>
    /// Friend accepted
    /// </summary>
    public void OnFriendAccepted()
    {
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam("event_friend_accepted", 1);
        this.SendDDNAEvent("friend_request_accepted", eventBuilder);
    }
    /// <summary>
    /// connect facebook
    /// </summary>
    public void OnInviteConnectFB()
    {
        // Fixed events with only the common fields and one flag each.
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam("event_connect_fb", 1);
        this.SendDDNAEvent("connect_fb", eventBuilder);
    }

    /// <summary>
    /// invite facebook
    /// </summary>
    public void OnInviteByFB()
    {
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam("event_invite_by_fb", 1);
        this.SendDDNAEvent("invite_by_fb", eventBuilder);
    }

    /// <summary>
    /// invite email
    /// </summary>
    public void OnInviteByEmail()
    {
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam("event_invite_by_email", 1);
        this.SendDDNAEvent("invite_by_email", eventBuilder);
    }

    /// <summary>
    /// invite sms
    /// </summary>
    public void OnInviteBySMS()
    {
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam("event_invite_by_sms", 1);
        this.SendDDNAEvent("invite_by_sms", eventBuilder);
    }
    #endregion

    #region Gacha
    /// <summary>
    /// Gacha from garage or other scene
    /// </summary>
    /// <param name="garage">in garage</param>
    public void RecordGachaFromGarage(bool garage)
    {
        // Holds only until the next OnGachaOpen, which resets it to true.
        m_isGachaFromGarage = garage;
    }

    /// <summary>
    /// Open Gacha
    /// </summary>
    public void OnGachaOpen()
    {
        // gacha_garage and gacha_mm are always opposite.
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam("gacha_garage", BooltoInt(m_isGachaFromGarage))
                      .AddParam("gacha_mm", BooltoInt(!m_isGachaFromGarage))
                      .AddParam("event_gacha_open", 1);
        this.SendDDNAEvent("gacha_open", eventBuilder);
        // Reset after sending, so an open counts as from the garage unless
        // RecordGachaFromGarage(false) runs again before it.
        m_isGachaFromGarage = true;
    }

    /// <summary>
    /// Purchase Gacha using bills
    /// </summary>
    /// <param name="index">single or multi: 1 or 3 or 5 or 7</param>
    /// <param name="gachaId">gacha box number player plays today</param>
    /// <param name="carId">received car</param>
    public void OnGachaPurchase(int index, int gachaId, int carId)
    {
        // index goes into every name, e.g. 3 gives gacha_id_3 and event gacha_purchase3.
        // gacha_bills reads the bill balance at call time.
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam(string.Format("gacha_id_{0}", index), gachaId)
                      .AddParam(string.Format("gacha_cars_{0}", index), carId)
                      .AddParam(string.Format("gacha_bills_{0}", index), m_localPlayer.Bill)
                      .AddParam(string.Format("event_gacha_purchase{0}", index), 1);
        this.SendDDNAEvent(string.Format("gacha_purchase{0}", index), eventBuilder);
    }

    /// <summary>
    /// Free Gacha
    /// </summary>
    /// <param name="index">gacha box number player plays today， daily free 1, weekly free 2</param>
    /// <param name="gachaId">gacha box number player plays today</param>
    public void OnGachaFree(int index, int gachaId)
    {
        // The event name has an underscore before index (gacha_free_1) but the parameter names do
        // not (prize_free1).
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam(string.Format("prize_free{0}", index), gachaId)
                      .AddParam(string.Format("event_gacha_free{0}", index), 1);
        this.SendDDNAEvent(string.Format("gacha_free_{0}", index), eventBuilder);
    }
    #endregion


    #region FTUE
    public void RecordFtueDelayStartTime()
    {
        // FTUE stopwatch shared by every step method; it holds a stamp after this call and elapsed
        // seconds after the end call.
        m_timeFtueDelay = UnityEngine.Time.realtimeSinceStartup;
    }
    public void RecordFtueDelayEndTime()
    {
        m_timeFtueDelay = UnityEngine.Time.realtimeSinceStartup - m_timeFtueDelay;
    }

    /// <summary>
    /// tutorial training step 0
    /// </summary>
    public void OnFtueStepFirst()
    {
        // Stops the FTUE stopwatch without restarting it, unlike OnFtueStepNormal.
        RecordFtueDelayEndTime();
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam("ftue_0_delay", UnityEngine.Mathf.RoundToInt(m_timeFtueDelay))
                      .AddParam("event_ftue_1", 1);
        this.SendDDNAEvent("ftue_1", eventBuilder);
    }

    /// <summary>
    /// tutorial training download resource
    /// </summary>
    public void OnFtueStepDownloaded()
    {
        // Reads the same stopwatch as OnFtueStepFirst and does not restart it either.
        RecordFtueDelayEndTime();
        var eventBuilder = new EventBuilder()
                    .AddParam("player_id", GetPlayerID())
                    .AddParam("device", GetDeviceInfo())
                    .AddParam("ftue_0a_delay", UnityEngine.Mathf.RoundToInt(m_timeFtueDelay))
                    .AddParam("event_ftue_1a", 1);
        this.SendDDNAEvent("ftue_1a", eventBuilder);
    }

    /// <summary>
    /// Starts at 2 so each value equals its ftue step number; the trailing numbers are those
    /// values.
    /// </summary>
    public enum FTUEType
    {
        START_SCREEN = 2,
        START_SCREEN_OK_CLICK,//3
        GAS_SETUP,//4   
        WHEEL_SETUP_1,//5
        WHEEL_SETUP_2,//6
        BOOST_SETUP,//7
        BALL_SETUP_1,//8
        BALL_SETUP_2,//9
        JUMP_SETUP_1,//10
        JUMP_SETUP_2,//11
        CAR_SETUP_1,//12
        CAR_SETUP_2,//13
        COMPLETE,//14
        COMPLETE_AWARD,//15
        SELECT_MORE_CAR,//16
        TAP_CRATE,//17
        INTO_GACHA,//18
    }
    public void OnFtueStepNormal(FTUEType type)
    {
        RecordFtueDelayEndTime();
        int typeValue = (int)type;
        // The delay key uses the previous step number. GAS_SETUP (4) sends ftue_3_delay and
        // event_ftue_4 in event ftue_4.
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam(string.Format("ftue_{0}_delay", typeValue - 1), UnityEngine.Mathf.RoundToInt(m_timeFtueDelay))
                      .AddParam(string.Format("event_ftue_{0}", typeValue), 1);
        this.SendDDNAEvent(string.Format("ftue_{0}", typeValue), eventBuilder);
        // Restarts the stopwatch so the next step's delay is measured from this step.
        RecordFtueDelayStartTime();
    }

    /// <summary>
    /// last step gain gacha box
    /// </summary>
    /// <param name="gachaId">gacha box number player plays today</param>
    public void OnFtueGacha(int gachaId)
    {
        // Sends the gacha id and does not touch the FTUE stopwatch.
        var eventBuilder = new EventBuilder()
                      .AddParam("player_id", GetPlayerID())
                      .AddParam("device", GetDeviceInfo())
                      .AddParam("prize_ftue", gachaId)
                      .AddParam("event_gacha_ftue", 1);
        this.SendDDNAEvent("gacha_ftue", eventBuilder);
    }
    #endregion
}
