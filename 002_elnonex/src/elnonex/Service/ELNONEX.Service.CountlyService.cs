/*
 * Turns game actions into analytics calls on CountlyNative. Most public Send methods build an
 * event name, often with string segments added through SegmentationBuilder, and send it.
 * SetCustomData and SetCustomIncrementData keep per-user properties such as currency balances, ELO
 * and owned-item counts. Several methods keep state between calls: Init/Record pairs count ball
 * hits and goals, and Start/End pairs turn a stored timestamp into an elapsed time, so callers
 * must reset and time before the Send methods that read these fields. First-run, first-load and
 * first-FTUE events are guarded by flags on the local player, which are set and then pushed with
 * SendAnalytics.
 */
namespace ELNONEX.Service
{
	using UnityEngine;
	using ri;
	using ELNONEX.Countly;
	using ELNONEX.SDK;
	using ELNONEX.Utils;

    /// <summary>
    /// Holds no references of its own to other systems. It fetches PlayerManager,
    /// NetworkDataManager, GarageService, TournamentService and TimerManager through Services.Get
    /// at the moment of each call, so those services must be registered before any method that
    /// reads them runs.
    /// </summary>
    public class CountlyService
    {
        // an event can store values in options: sum, count, segmentation
        // a segmentation can only store string

        public class FTUEType
        {
            /// <summary>
            /// Step numbers for the tutorial flow, starting at 2. GetFTUEEventName formats each one
            /// into an event name; for example START becomes "nftue_2" and AGAIN_POPUP becomes
            /// "nftue_22". SendFtue gives TAP_GAS and COLLECT_CAR extra handling, and
            /// SendFtueAgainPopup uses AGAIN_POPUP directly.
            /// </summary>
            public const int START               = 2;
            public const int TAP_GAS             = 3;
            public const int GET_BOOST           = 4;
            public const int TAP_LEFT_RIGHT      = 5;
            public const int USE_BOOST           = 6;
            public const int LOCK_BALL           = 7;
            public const int HIT_BALL            = 8;
            public const int AIR_BALL            = 9;
            public const int JUMP_HIT_BALL_1     = 10;
            public const int JUMP_HIT_BALL_2     = 11;
            public const int JUMP_HIT_BALL_3     = 12;
            public const int FLIP_1              = 13;
            public const int FLIP_2              = 14;
            public const int MOVE_BALL_1         = 15;
            public const int MOVE_BALL_2         = 16;
            public const int MOVE_BALL_3         = 17;
            public const int AI_1V1              = 18;
            public const int TEAM_BLUE           = 19;
            public const int TEAM_RED            = 20;
            public const int START_BATTLE        = 21;
            public const int AGAIN_POPUP         = 22;
            public const int COMPLETE            = 23;
            public const int MORE_CAR            = 24;
            public const int GACHA               = 25;
            public const int GARAGE_BACK         = 26;
            public const int PRACTICE_MODE       = 27;
            public const int COLLECT_CAR         = 28;

            /// <summary>
            /// The upgrade and chest steps continue the same numbering, so they also map to names
            /// from "nftue_29" to "nftue_35".
            /// </summary>
            public const int UNLOCK_CHEST        = 29;
            public const int OPEN_CHEST          = 30;
            public const int UPGRADE_ENTER_GARAGE   = 31;
            public const int UPGRADE_CLICK_UPGRADE  = 32;
            public const int UPGRADE_CLICK_CARD     = 33;
            public const int UPGRADE_USE_CARD       = 34;
            public const int UPGRADE_FINISH         = 35;
        }

        /// <summary>
        /// The strings from here to SKU_NULL are per-user property keys passed to SetCustomData or
        /// SetCustomIncrementData, or names of one-off events. They are not segment keys.
        /// </summary>
        private const string EVENT_PLAYER                       = "event_player";
        /// <summary>
        /// Set to "Yes" by SendFtue when it receives the COLLECT_CAR step.
        /// </summary>
        private const string FTUE_COMPLETE                      = "ftue_complete";
        private const string GACHA_BRONZE                       = "gacha_bronze";
        private const string GACHA_SILVER                       = "gacha_silver";
        private const string COIN_BALANCE                       = "coin_balance";
        private const string GOLD_BALANCE                       = "gold_balance";
        private const string PARTS_BALANCE                      = "parts_balance";
        /// <summary>
        /// Holds the same text as FB_CONNECTED below. This one is a user property set by
        /// SendFacebookConnectedCustom. The other is a segment key inside the invite-friends event,
        /// with a value of "1" or "0".
        /// </summary>
        private const string FB_CONNECTED_CUSTOM                = "fb_connected";
        /// <summary>
        /// User property that UpdateBaseCustomData fills from the local player's profile elo.
        /// </summary>
        private const string ELO                                = "ELO";
        private const string CARS_OWNED                         = "cars_owned";
        private const string TRAILS_OWNED                       = "trails_owned";
        private const string SKU_NULL                           = "sku_null";

        private const string CHECKING_RESOURCES_START           = "checking_resources_start";
        private const string CHECKING_RESOURCES_FINISH          = "checking_resources_finish";

        private const string PREPARING_RESOURCES_START          = "preparing_resources_start";
        private const string PREPARING_RESOURCES_FINISH         = "preparing_resources_finish";

        private const string ERATING_LOGIN                      = "erating";

        /// <summary>
        /// These six names are paired with the *_IN_SOURCE / *_OUT_SOURCE segment keys further
        /// down. Each Send*Player* method picks one name and one source key.
        /// </summary>
        private const string COINS_PAID_IN                      = "coins_paid_in";
        private const string COINS_PAID_OUT                     = "coins_paid_out";
        private const string GOLD_PAID_IN                       = "gold_paid_in";
        private const string GOLD_PAID_OUT                      = "gold_paid_out";
        private const string PARTS_PAID_IN                      = "parts_paid_in";
        private const string PARTS_PAID_OUT                     = "parts_paid_out";

        /// <summary>
        /// Only one of these two events is sent per instance. The choice depends on the player's
        /// AnalyticsFirstLoad flag, and both share the m_isSentLoad guard.
        /// </summary>
        private const string FIRST_LOAD_TIME                    = "first_load_time";
        private const string LOAD_TIME                          = "load_time";

        /// <summary>
        /// FIRST_RUN goes out when the player's AnalyticsFirstRun flag is unset. FIRST_RUN_RETRY
        /// goes out on later starts while AnalyticsFtue1 is still unset.
        /// </summary>
        private const string FIRST_RUN                          = "first_run";
        private const string FIRST_RUN_RETRY                    = "first_run_retry";

        private const string ERROR_POPUP                        = "error_popup";
        private const string FTUE_1                             = "ftue_1";                     // 首次安装游戏时的事件，记载第一次游戏加载到FTUE界面之前的总延迟（测试人可能会操作）
        /// <summary>
        /// Format template filled with an FTUEType number by GetFTUEEventName.
        /// </summary>
        private const string FTUE_PROCESS                       = "nftue_{0}";
        private const string FTUE_REPLAY                        = "replay_ftue";                // 玩家回放原FTUE的事件

        private const string SELECT_CREATE                      = "select_create";
        private const string SELECT_CREATE_INVITE               = "select_create_invite";
        private const string SELECT_CREATE_MM                   = "select_create_mm";
        private const string SELECT_CREATE_QUIT                 = "select_create_quit";
        private const string SELECT_CREATE_SHARE                = "select_create_share";
        private const string SELECT_CREATE_ALREADYHOSTING       = "select_create_alreadyhosting";

        private const string SELECT_PLAY                        = "select_play";
        private const string SELECT_PLAY_AGAIN                  = "select_play_again";
        private const string SELECT_PLAY_WINS                   = "select_play_wins";
        private const string SELECT_PLAY_WINS_INDEX             = "play_win{0}";
        private const string SELECT_PLAY_LOSS                   = "select_play_loss";
        private const string SELECT_PLAY_COLLECT                = "select_play_collect";
        private const string SELECT_PLAY_MM                     = "select_play_mm";
        private const string SELECT_PLAY_QUIT                   = "select_play_quit";
        private const string SELECT_PLAY_MINI                   = "select_play_mini";
        private const string SELECT_PLAY_STREAK                 = "select_play_streak";
        /// <summary>
        /// Filled with the caller's index. Index 3 gives "select_play_mini_3".
        /// </summary>
        private const string SELECT_PLAY_MINI_INDEX             = "select_play_mini_{0}";

        private const string SELECT_TOURNAMENT                  = "select_tournament";
        private const string SELECT_TOURNAMENT_MM               = "select_tournament_mm";
        private const string SELECT_TOURNAMENT_WIN              = "select_tournament_win";

        private const string SELECT_TRAINING                    = "select_training";

        /// <summary>
        /// The event name is the literal text "select_+". It is sent by SendStoreAdd.
        /// </summary>
        private const string SELECT_ADD                         = "select_+";
        private const string SELECT_STORE                       = "select_store";
        private const string SELECT_CRATE                       = "select_crate";
        private const string GACHA_SPIN_BRONZE                  = "gacha_spin_bronze";
        private const string GACHA_SPIN_SILVER                  = "gacha_spin_silver";
        private const string GACHA_SPIN_GOLD                    = "gacha_spin_gold";

        private const string SELECT_GOLD                        = "select_gold";
        /// <summary>
        /// The four store templates append the caller's int directly. A value of 500 in
        /// SendStoreSelectGoldItem gives "select_gold_500".
        /// </summary>
        private const string SELECT_GOLD_ITEM                   = "select_gold_{0}";
        private const string SELECT_GOLD_BONUS                  = "select_gold_bonus";
        private const string SELECT_GOLD_SCAN                   = "select_gold_scan";
        private const string SELECT_GOLD_SHARE                  = "select_gold_share";
        private const string CONFIRM_GOLD_ITEM                  = "confirm_gold_{0}";
        private const string SELECT_COIN                        = "select_coin";
        private const string SELECT_COIN_ITEM                   = "select_coin_{0}";
        private const string CONFIRM_COIN_ITEM                  = "confirm_coin_{0}";

        private const string CONTROLLER_USED                    = "controller_used";

        private const string CHAT_OPEN                          = "chat_open";
        private const string CHAT_SEND                          = "chat_send";
        private const string VIEW_PROFILE_CHAT                  = "view_profile_chat";
        private const string PLAYER_BLOCKED                     = "player_blocked";

        private const string FRIEND_ACCEPTED                    = "friend_accepted";
        private const string FRIEND_REQUEST                     = "friend_request";

        /// <summary>
        /// There is no underscore before the number here, unlike the result template. With
        /// CareerModePlayedTimes at 2, the two practice methods send "select_practice_mm3" and
        /// "select_practice_result_3".
        /// </summary>
        private const string SELECT_PRACTICE_MM                 = "select_practice_mm{0}";
        private const string SELECT_PRACTICE_RESULT             = "select_practice_result_{0}";

        private const string PLAYER_UPDATE_NAME                 = "update_name";
        /// <summary>
        /// Used only for levels 2 to 15; see SendPlayerLevelUp.
        /// </summary>
        private const string PLAYER_LEVEL_UP                    = "level_up_{0}";
        /// <summary>
        /// Per-count event names for cars and trails. The count methods send them only inside their
        /// accepted ranges, but always update the matching owned-count property.
        /// </summary>
        private const string CAR_COUNT                          = "cars_{0}";
        private const string TRAIL_COUNT                        = "trails_{0}";

        private const string ACHIEVEMENT_CLAIMED                = "achievement_claimed";

        /// <summary>
        /// Training event names come in start/complete pairs for each mode. The complete events
        /// carry either an elapsed time or a result segment from GetTrainingResultStatus.
        /// </summary>
        private const string SELECT_TRAINING_FREE_PRACTICE      = "select_training_FP";
        private const string SELECT_TRAINING_FREE_PRACTICE_COMPLETE     = "select_training_FP_complete";
        private const string SELECT_TRAINING_HEIGHTS            = "select_training_NH";
        private const string SELECT_TRAINING_HEIGHTS_COMPLETE   = "select_training_NH_complete";
        private const string SELECT_TRAINING_GOALIE             = "select_training_GM";
        private const string SELECT_TRAINING_GOALIE_COMPLETE    = "select_training_GM_complete";
        private const string SELECT_TRAINING_SHOOTING           = "select_training_SM";
        private const string SELECT_TRAINING_SHOOTING_COMPLETE  = "select_training_SM_complete";
        private const string SELECT_TRAINING_SOLO               = "select_training_Solo";
        private const string SELECT_TRAINING_SOLO_COMPLETE      = "select_training_Solo_complete";

        private const string OWN_GOALS                          = "own_goals";

        private const string RATE_ME                            = "rate_me";

        private const string CAR_PURCHASE                       = "car_purchase";
        private const string TRAIL_PURCHASE                     = "trail_purchase";
        private const string CAR_SALE                           = "car_sale";

        private const string EVENT_PRIZE                        = "event_prize";

        private const string FB_CONNECT                         = "fb_connect";

        private const string SHARE_REPLAY                       = "share_replay";

        private const string SELECT_SETTINGS                    = "select_settings";
        private const string SELECT_CONTROL_SETTINGS            = "select_control_settings";

        private const string CHECKING_RESOURCES_SOURCE          = "checking_resources_source";

        private const string PREPARING_RESOURCES_SOURCE         = "preparing_resources_source";

        private const string DIALOGUE_CLOSED                    = "dialogue_closed";

        private const string COINS_IN_SOURCE                    = "coins_in_source";
        private const string COINS_OUT_SOURCE                   = "coins_out_source";
        private const string GOLD_IN_SOURCE                     = "gold_in_source";
        private const string GOLD_OUT_SOURCE                    = "gold_out_source";
        private const string PARTS_IN_SOURCE                    = "parts_in_source";
        private const string PARTS_OUT_SOURCE                   = "parts_out_source";

        /// <summary>
        /// From here on the strings are segment keys added to events through AddSegment. Their
        /// values are always strings.
        /// </summary>
        private const string AI_PLAYERS                         = "ai_players";
        private const string HUMAN_PLAYERS                      = "human_players";
        private const string CAR_USED                           = "car_used";
        private const string BALL_HITS                          = "ball_hits";
        private const string GOALS_SCORED                       = "goals_scored";
        private const string MATCH_NUMBER                       = "match_number";
        private const string CONTROLLER                         = "controller";
        /// <summary>
        /// Filled by GetMatchResult with "W", "L" or "D".
        /// </summary>
        private const string MATCH_RESULT                       = "match_result";
        private const string PLAYER_STREAM                      = "player_stream";
        private const string PLAYER_STREAM_LOW                  = "low";
        private const string PLAYER_STREAM_MED                  = "mid";
        private const string PLAYER_STREAM_HIGH                 = "high";

        private const string ERROR_POPUP_MESSAGE                = "error_popup_message";

        private const string FTUE1_DELAY                        = "ftue1_delay";

        private const string ONLINE_FRIENDS                     = "online_friends";
        private const string FB_CONNECTED                       = "fb_connected";
        private const string SELECTED_FRIENDS                   = "selected_friends";

        private const string MATCH_TYPE                         = "match_type";
        private const string STADIUM                            = "stadium";
        private const string DURATION                           = "duration";

        private const string HUMANS_IN_ROOM                     = "humans_in_room";

        private const string SHARE_TO                           = "share_to";

        private const string HOSTING_POPUP                      = "hosting_popup";

        private const string CURRENT_CAR                        = "current_car";

        private const string COINS_COLLECTED                    = "coins_collected";

        private const string TOURNAMENT_ID                      = "tournament_id";

        private const string EVENT_ID                           = "event_id";

        private const string GACHA_GOLD_PAID                    = "gacha_gold_paid";
        private const string GACHA_COINS_AWARDED                = "gacha_coins_awarded";

        private const string CODE_SHARES                        = "code_shares";

        private const string CHAT_FROM                          = "chat_from";

        private const string FRIEND_REQUEST_SOURCE              = "friend_request_source";

        private const string PLAYER_ID_BLOCKED                  = "player_id_blocked";

        private const string ACHIEVEMENT_ID                     = "achievement_id";

        private const string TRAINING_RESULT                    = "training_result";

        private const string RATE_ME_RESPONSE                   = "rate_me_response";

        private const string TRAIL_NAME                         = "trail_name";

        /// <summary>
        /// Setting keys sent together by SendSettingClose. The four toggles are sent as "yes"/"no"
        /// and the three numbers as decimal text.
        /// </summary>
        private const string SETTINGS_VIBRATION                 = "vibration";
        private const string SETTINGS_SFX                       = "sfx";
        private const string SETTINGS_MUSIC                     = "music";
        private const string SETTINGS_FPS                       = "fps";
        private const string SETTINGS_QUALITY                   = "quality";
        private const string SETTINGS_SENSITIVITY_G             = "sensitivity_g";
        private const string SETTINGS_SENSITIVITY_A             = "sensitivity_a";

        private const string CARD_SKU                           = "card_sku";

        /// <summary>
        /// Counts ball touches since the last InitBallHit. It is read by SendFtueAgainPopup and
        /// SendParcticeResult, and neither of them resets it.
        /// </summary>
        private int  m_ballHits             = 0;

        /// <summary>
        /// Goals since the last InitGoalsScored. Only SendFtueAgainPopup reads it.
        /// </summary>
        private int  m_goalsScored          = 0;

        /// <summary>
        /// Own goals since the last InitOwnGoalsScored. It is sent by SendOwnGoalsScored only when
        /// positive.
        /// </summary>
        private int  m_ownGoalsScored       = 0;

        /// <summary>
        /// Holds two meanings in turn. RecordMatchTimeStart stores a realtimeSinceStartup
        /// timestamp, and RecordMatchTimeEnd replaces it with the elapsed seconds. The training
        /// complete events read it only after End.
        /// </summary>
        private float  m_matchTime              = 0f;

        /// <summary>
        /// Last value given to RecordCreateMatchStadiumName. It stays empty until the first such
        /// call and is sent in the create-match matchmaking event.
        /// </summary>
        private string m_stadium                = string.Empty;

        /// <summary>
        /// Last value given to RecordCreateMatchDuration, sent alongside the stadium.
        /// </summary>
        private string m_matchDuration          = string.Empty;

        /// <summary>
        /// Shared by SendFirstLoadTime and SendLoadTime. Once either one sends, both stop, so at
        /// most one load-time event goes out per instance.
        /// </summary>
        private bool   m_isSentLoad             = false;

        /// <summary>
        /// Like m_matchTime, this is a start timestamp until RecordLoadTimeEnd turns it into
        /// elapsed seconds. That happens inside the two load-time sends, so RecordLoadTimeStart
        /// must run before them.
        /// </summary>
        private float  m_loadTime               = 0;

        /// <summary>
        /// Start timestamp, then elapsed seconds once SendFtue1 calls RecordFtue1DelayTimeEnd.
        /// RecordFtue1DelayTimeStart must run first.
        /// </summary>
        private float  m_timeFtue1Delay         = 0;

        /// <summary>
        /// Guards the one-time "event_player" property in SendTournamentMatchMatchmakingCompleted
        /// for the life of this instance.
        /// </summary>
        private bool   m_sentEventPlayer        = false;

        /// <summary>
        /// Does nothing; all counters, timers and flags start at their field initialisers.
        /// </summary>
        public CountlyService()
        {

        }

        /// <summary>
        /// Uses the authenticated user id as the CountlyNative device id. Events sent before this
        /// call are made under whatever id was set before.
        /// </summary>
        public void OnAuthed(string userId)
        {
            // The id is passed on as given, with no null or empty check here.
            CountlyNative.SetDeviceId(userId);
        }

        /// <summary>
        /// Segments hold only strings, so flags are sent as "1" for true and "0" for false. The
        /// invite-friends event uses this for its Facebook login state.
        /// </summary>
        private string BooltoString(bool value)
        {
            return value ? "1" : "0";
        }

        /// <summary>
        /// Same idea with "yes"/"no" text. Only the settings event uses it.
        /// </summary>
        private string BooltoStringYesNo(bool value)
        {
            return value ? "yes" : "no";
        }

        /// <summary>
        /// Compares the two scores from the local side. For example, 3 to 1 gives "W", 0 to 2 gives
        /// "L" and 2 to 2 gives "D". The three branches cover every pair of ints, so the empty
        /// initial value is never returned.
        /// </summary>
        private string GetMatchResult(int selfScore, int oppScore)
        {
            string result = string.Empty;
            if (selfScore > oppScore)
            {
                result = "W";
            }
            else if (selfScore < oppScore)
            {
                result = "L";
            }
            else if (selfScore == oppScore)
            {
                result = "D";
            }
            return result;
        }

        /// <summary>
        /// Reads the AI count from NetworkDataManager as decimal text. The value reflects the
        /// network data at the moment of the call, so it should be called while the match data is
        /// still present.
        /// </summary>
        private string GetMatchAICount()
        {
            return Services.Get<NetworkDataManager>().GetAICount().ToString();
        }

        private string GetMatchHumanCount()
        {
            return Services.Get<NetworkDataManager>().GetHumanCount().ToString();
        }

        /// <summary>
        /// Looks up the selected car of the local player through GarageService and returns its sku.
        /// It returns an empty string when no car data matches the selected unit id, so events
        /// still get a CURRENT_CAR or CAR_USED segment.
        /// </summary>
        private string GetCarSku()
        {
            // Reads the local player without a null check, so a local player must already exist
            // when any caller runs.
            SingleCarDataRoot carData = Services.Get<GarageService>().GetCarDataByUnitId(Services.Get<PlayerManager>().GetLocalPlayer(false).GetSelectedCarUnitId());
            if (carData == null)
            {
                return string.Empty;
            }
            else
            {
                return carData.sku;
            }
        }

        /// <summary>
        /// Maps the local player's joystick type to a number from 1 to 7. The three moba layouts
        /// give 1 to 3, and the DPad, DPad2, JoyStick and AutoDrive layouts give 4 to 7.
        /// </summary>
        private int GetControllerIndex()
        {
            switch (Services.Get<PlayerManager>().GetLocalPlayer(false).JoyStickType)
            {
                // moba version
                case ri.Joystick.JoyStickType.DpadMoba:
                    {
                        return 1;
                    }
                case ri.Joystick.JoyStickType.JoyStickMoba:
                    {
                        return 2;
                    }
                case ri.Joystick.JoyStickType.Dpad2Moba:
                    {
                        return 3;
                    }
                // cross version
                case ri.Joystick.JoyStickType.DPad:
                    {
                        return 4;
                    }
                case ri.Joystick.JoyStickType.DPad2:
                    {
                        return 5;
                    }
                case ri.Joystick.JoyStickType.JoyStick:
                    {
                        return 6;
                    }
                case ri.Joystick.JoyStickType.AutoDrive:
                    {
                        return 7;
                    }
                // Any other joystick type also yields 1, the same number as DpadMoba, so a
                // reported 1 covers both cases.
                default:
                    {
                        return 1;
                    }
            }
        }

        /// <summary>
        /// Sends the coin event with the amount passed as the second argument to SendEvent and the
        /// source as a segment.
        /// </summary>
        public void SendCoinPlayerPaid(string source, int sum)
        {
            var segments = SegmentationBuilder.Create(COINS_PAID_IN);
            segments.AddSegment(COINS_IN_SOURCE, source);
            CountlyNative.SendEvent(segments, sum, 0);

            // The balance property is not updated now. It is updated when TimerManager runs the
            // callback with delay argument 5. The callback reads the player's Coin at that later
            // moment, so changes made just after this call are included.
            Services.Get<TimerManager>().Schedule(5, (Timer p_timer) =>
            {
                CountlyNative.SetCustomData(COIN_BALANCE, Services.Get<PlayerManager>().GetLocalPlayer(false).Coin.ToString());
            }, null);
        }

        /// <summary>
        /// Same pattern as SendCoinPlayerPaid, with the out event and out-source key. The balance
        /// update is also deferred.
        /// </summary>
        public void SendCoinPlayerGot(string source, int sum)
        {
            var segments = SegmentationBuilder.Create(COINS_PAID_OUT);
            segments.AddSegment(COINS_OUT_SOURCE, source);
            CountlyNative.SendEvent(segments, sum, 0);

            Services.Get<TimerManager>().Schedule(5, (Timer p_timer) =>
            {
                CountlyNative.SetCustomData(COIN_BALANCE, Services.Get<PlayerManager>().GetLocalPlayer(false).Coin.ToString());
            }, null);
        }

        /// <summary>
        /// Gold version of the paid-in event. The deferred callback refreshes the gold balance
        /// property from the local player's Gold.
        /// </summary>
        public void SendGoldPlayerPaid(string source, int sum)
        {
            var segments = SegmentationBuilder.Create(GOLD_PAID_IN);
            segments.AddSegment(GOLD_IN_SOURCE, source);
            CountlyNative.SendEvent(segments, sum, 0);

            Services.Get<TimerManager>().Schedule(5, (Timer p_timer) =>
            {
                CountlyNative.SetCustomData(GOLD_BALANCE, Services.Get<PlayerManager>().GetLocalPlayer(false).Gold.ToString());
            }, null);
        }

        /// <summary>
        /// Gold out event; the balance refresh is deferred through TimerManager the same way.
        /// </summary>
        public void SendGoldPlayerGot(string source, int sum)
        {
            var segments = SegmentationBuilder.Create(GOLD_PAID_OUT);
            segments.AddSegment(GOLD_OUT_SOURCE, source);
            CountlyNative.SendEvent(segments, sum, 0);

            Services.Get<TimerManager>().Schedule(5, (Timer p_timer) =>
            {
                CountlyNative.SetCustomData(GOLD_BALANCE, Services.Get<PlayerManager>().GetLocalPlayer(false).Gold.ToString());
            }, null);
        }

        /// <summary>
        /// Parts version. The deferred callback reads the local player's Part field.
        /// </summary>
        public void SendPartsPlayerPaid(string source, int sum)
        {
            var segments = SegmentationBuilder.Create(PARTS_PAID_IN);
            segments.AddSegment(PARTS_IN_SOURCE, source);
            CountlyNative.SendEvent(segments, sum, 0);

            Services.Get<TimerManager>().Schedule(5, (Timer p_timer) =>
            {
                CountlyNative.SetCustomData(PARTS_BALANCE, Services.Get<PlayerManager>().GetLocalPlayer(false).Part.ToString());
            }, null);
        }

        /// <summary>
        /// Parts out event, with the same deferred parts balance refresh.
        /// </summary>
        public void SendPartsPlayerGot(string source, int sum)
        {
            var segments = SegmentationBuilder.Create(PARTS_PAID_OUT);
            segments.AddSegment(PARTS_OUT_SOURCE, source);
            CountlyNative.SendEvent(segments, sum, 0);

            Services.Get<TimerManager>().Schedule(5, (Timer p_timer) =>
            {
                CountlyNative.SetCustomData(PARTS_BALANCE, Services.Get<PlayerManager>().GetLocalPlayer(false).Part.ToString());
            }, null);
        }

        /// <summary>
        /// Sets all four base properties at once, with no delay, from the current local player and
        /// profile. The profile's elo is read via GetProfile().data, so a profile must be loaded.
        /// </summary>
        public void UpdateBaseCustomData()
        {
            CountlyNative.SetCustomData(COIN_BALANCE, Services.Get<PlayerManager>().GetLocalPlayer(false).Coin.ToString());
            CountlyNative.SetCustomData(GOLD_BALANCE, Services.Get<PlayerManager>().GetLocalPlayer(false).Gold.ToString());
            CountlyNative.SetCustomData(PARTS_BALANCE, Services.Get<PlayerManager>().GetLocalPlayer(false).Part.ToString());
            CountlyNative.SetCustomData(ELO, Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data.elo.ToString());
        }

        /// <summary>
        /// Reset before each tracked match. Otherwise hits from an earlier match add into the next
        /// report.
        /// </summary>
        public void InitBallHit()
        {
            m_ballHits = 0;
        }

        public void RecordBallHit()
        {
            ++m_ballHits;
        }

        public void InitGoalsScored()
        {
            m_goalsScored = 0;
        }

        /// <summary>
        /// The Init/Record pairs only count. No send method clears the counters, so reuse across
        /// matches depends on callers calling the Init methods.
        /// </summary>
        public void RecordGoalsScored()
        {
            ++m_goalsScored;
        }

        public void InitOwnGoalsScored()
        {
            m_ownGoalsScored = 0;
        }

        public void RecordOwnGoalsScored()
        {
            ++m_ownGoalsScored;
        }

        /// <summary>
        /// Skips the event when there were no own goals. A count of 2 is sent as the second
        /// SendEvent argument with 0 as the third.
        /// </summary>
        public void SendOwnGoalsScored()
        {
            if (m_ownGoalsScored > 0)
            {
                CountlyNative.SendEvent(OWN_GOALS, m_ownGoalsScored, 0);
            }
        }

        /// <summary>
        /// Stores the current realtimeSinceStartup in seconds, which keeps counting while the game
        /// is paused.
        /// </summary>
        public void RecordMatchTimeStart()
        {
            m_matchTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Must follow RecordMatchTimeStart exactly once. Start at 100.0 and end at 163.4 leaves
        /// 63.4, which the training complete events round to 63. Calling End again would subtract
        /// that duration from the current time instead.
        /// </summary>
        public void RecordMatchTimeEnd()
        {
            m_matchTime = Time.realtimeSinceStartup - m_matchTime;
        }

        /// <summary>
        /// Sends the controller number from GetControllerIndex with the match result. For example,
        /// JoyStick type with a 1 to 0 win gives controller "6" and match_result "W".
        /// </summary>
        public void SendControllerUsed(int selfScore, int oppScore)
        {
            var segments = SegmentationBuilder.Create(CONTROLLER_USED);
            segments.AddSegment(CONTROLLER, GetControllerIndex().ToString());
            segments.AddSegment(MATCH_RESULT, GetMatchResult(selfScore, oppScore));
            CountlyNative.SendEvent(segments);
        }

        /// <summary>
        /// Start of the load-time measurement read by SendFirstLoadTime and SendLoadTime.
        /// </summary>
        public void RecordLoadTimeStart()
        {
            m_loadTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Turns the stored start into elapsed seconds. The two load-time sends call it themselves
        /// just before sending.
        /// </summary>
        public void RecordLoadTimeEnd()
        {
            m_loadTime = Time.realtimeSinceStartup - m_loadTime;
        }

        /// <summary>
        /// Sent only when the player has never reported a first load and this instance has not sent
        /// a load event. SendFtue calls it on the TAP_GAS step.
        /// </summary>
        public void SendFirstLoadTime()
        {
            // Without a local player there is no flag to check, so this logs an error and sends
            // nothing. It also leaves m_isSentLoad unset, so a later call can still send.
            if (Services.Get<PlayerManager>().GetLocalPlayer(false) == null)
            {
                RiDebug.LogError("the local player is null");
                return;
            }

            if (!Services.Get<PlayerManager>().GetLocalPlayer(false).AnalyticsFirstLoad && !m_isSentLoad)
            {
                RecordLoadTimeEnd();

                // The rounded elapsed seconds go in the third SendEvent argument. A load of 8.4
                // seconds is sent as 8.
                CountlyNative.SendEvent(FIRST_LOAD_TIME, 0, Mathf.Round(m_loadTime));

                // set and send the data to server
                Services.Get<PlayerManager>().GetLocalPlayer(false).AnalyticsFirstLoad = true;
                Services.Get<PlayerManager>().GetLocalPlayer(false).SendAnalytics();

                // Also blocks SendLoadTime for the rest of this instance, so one session never
                // reports both events.
                m_isSentLoad = true;
            }
        }

        /// <summary>
        /// Counterpart for sessions after the first load was recorded. It runs only when
        /// AnalyticsFirstLoad is already true and nothing has been sent yet.
        /// </summary>
        public void SendLoadTime()
        {
            if (Services.Get<PlayerManager>().GetLocalPlayer(false) == null)
            {
                RiDebug.LogError("the local player is null");
                return;
            }

            if (Services.Get<PlayerManager>().GetLocalPlayer(false).AnalyticsFirstLoad && !m_isSentLoad)
            {
                RecordLoadTimeEnd();
                // Uses the same third-argument slot and rounding as the first-load event.
                CountlyNative.SendEvent(LOAD_TIME, 0, Mathf.Round(m_loadTime));
                m_isSentLoad = true;
            }
        }

        /// <summary>
        /// Decides between the first-run and retry events from two persisted player flags.
        /// </summary>
        public void SendFirstRun()
        {
            if (Services.Get<PlayerManager>().GetLocalPlayer(false) == null)
            {
                RiDebug.LogError("the local player is null");
                return;
            }

            if (Services.Get<PlayerManager>().GetLocalPlayer(false).AnalyticsFirstRun)      // if exit game in first time, retry at next time
            {
                // The retry is sent only while SendFtue1 has not yet marked AnalyticsFtue1. Once
                // the first tutorial screen is reported, later starts send nothing here.
                if (!Services.Get<PlayerManager>().GetLocalPlayer(false).AnalyticsFtue1)
                {
                    CountlyNative.SendEvent(FIRST_RUN_RETRY, 0, 0);
                }
            }
            else
            {
                // first run
                CountlyNative.SendEvent(FIRST_RUN, 0, 0);

                // set and send the data to server
                Services.Get<PlayerManager>().GetLocalPlayer(false).AnalyticsFirstRun = true;
                Services.Get<PlayerManager>().GetLocalPlayer(false).SendAnalytics();
            }
        }

        /// <summary>
        /// The caller's source string becomes the PREPARING_RESOURCES_SOURCE segment. The finish
        /// event uses the same key, so start and finish can be matched by source.
        /// </summary>
        public void SendResourcesPreparingStart(string source)
        {
            var segments = SegmentationBuilder.Create(PREPARING_RESOURCES_START);
            segments.AddSegment(PREPARING_RESOURCES_SOURCE, source);
            CountlyNative.SendEvent(segments);
        }

        public void SendResourcesPreparingFinish(string source)
        {
            var segments = SegmentationBuilder.Create(PREPARING_RESOURCES_FINISH);
            segments.AddSegment(PREPARING_RESOURCES_SOURCE, source);
            CountlyNative.SendEvent(segments);
        }

        /// <summary>
        /// Checking events use their own source key, separate from the preparing pair.
        /// </summary>
        public void SendResourcesCheckingStart(string source)
        {
            var segments = SegmentationBuilder.Create(CHECKING_RESOURCES_START);
            segments.AddSegment(CHECKING_RESOURCES_SOURCE, source);
            CountlyNative.SendEvent(segments);
        }

        public void SendResourcesCheckingFinish(string source)
        {
            var segments = SegmentationBuilder.Create(CHECKING_RESOURCES_FINISH);
            segments.AddSegment(CHECKING_RESOURCES_SOURCE, source);
            CountlyNative.SendEvent(segments);
        }

        public void SendEratingLogin()
        {
            CountlyNative.SendEvent(ERATING_LOGIN);
        }

        public void SendFacebookConnected()
        {
            CountlyNative.SendEvent(FB_CONNECT);
        }

        /// <summary>
        /// Sets only a user property to "Yes"; no event is sent. SendFacebookConnected sends the
        /// event.
        /// </summary>
        public void SendFacebookConnectedCustom()
        {
            CountlyNative.SetCustomData(FB_CONNECTED_CUSTOM, "Yes");
        }

        /// <summary>
        /// The message is sent as given in the error_popup_message segment.
        /// </summary>
        public void SendErrorPopup(string message)
        {
            var segments = SegmentationBuilder.Create(ERROR_POPUP);
            segments.AddSegment(ERROR_POPUP_MESSAGE, message);
            CountlyNative.SendEvent(segments);
        }

        /// <summary>
        /// Fills the FTUE template with the step number. For example, 13 (FLIP_1) gives "nftue_13".
        /// Any int is accepted, including ones outside FTUEType.
        /// </summary>
        private string GetFTUEEventName(int type)
        {
            return string.Format(FTUE_PROCESS, type);
        }

        /// <summary>
        /// Start of the delay measured up to the first tutorial screen.
        /// </summary>
        public void RecordFtue1DelayTimeStart()
        {
            m_timeFtue1Delay = Time.realtimeSinceStartup;
        }

        public void RecordFtue1DelayTimeEnd()
        {
            m_timeFtue1Delay = Time.realtimeSinceStartup - m_timeFtue1Delay;
        }

        /// <summary>
        /// Sends once per player. The AnalyticsFtue1 flag is checked, and after sending it is set
        /// and pushed. A missing local player makes this return silently, without logging.
        /// </summary>
        public void SendFtue1()
        {
            if (Services.Get<PlayerManager>().GetLocalPlayer(false) == null)
            {
                return;
            }

            if (!Services.Get<PlayerManager>().GetLocalPlayer(false).AnalyticsFtue1)
            {
                RecordFtue1DelayTimeEnd();

                var segments = SegmentationBuilder.Create(FTUE_1);
                // The delay is rounded to whole seconds and sent as text. 12.6 seconds becomes
                // "13".
                segments.AddSegment(FTUE1_DELAY, Mathf.RoundToInt(m_timeFtue1Delay).ToString());
                CountlyNative.SendEvent(segments);

                // set and send the data to server
                Services.Get<PlayerManager>().GetLocalPlayer(false).AnalyticsFtue1 = true;
                Services.Get<PlayerManager>().GetLocalPlayer(false).SendAnalytics();
            }
        }

        /// <summary>
        /// Sends step 22 with the counters gathered since the last Init calls. For example, 5 hits
        /// and 1 goal give ball_hits "5" and goals_scored "1".
        /// </summary>
        public void SendFtueAgainPopup()
        {
            var segments = SegmentationBuilder.Create(GetFTUEEventName(FTUEType.AGAIN_POPUP));
            segments.AddSegment(BALL_HITS, m_ballHits.ToString());
            segments.AddSegment(GOALS_SCORED, m_goalsScored.ToString());
            CountlyNative.SendEvent(segments);
        }

        public void SendFtueReplay()
        {
            CountlyNative.SendEvent(FTUE_REPLAY);
        }

        /// <summary>
        /// Handles side effects of certain steps before the generic step event. Every type,
        /// including these two, still ends with the "nftue_{type}" event.
        /// </summary>
        public void SendFtue(int type)
        {
            switch (type)
            {
                case FTUEType.TAP_GAS:
                    // On the TAP_GAS step, the first-load time is sent before the step event, and
                    // only if it has not been sent before.
                    SendFirstLoadTime();
                    break;
                case FTUEType.COLLECT_CAR:
                    // Reaching COLLECT_CAR marks the tutorial as complete in the user properties.
                    CountlyNative.SetCustomData(FTUE_COMPLETE, "Yes");
                    break;
            }

            CountlyNative.SendEvent(GetFTUEEventName(type));
        }

        public void SendCreateMatch()
        {
            CountlyNative.SendEvent(SELECT_CREATE);
        }

        /// <summary>
        /// Sends the caller's online and selected friend counts with the Facebook login state as
        /// "1"/"0". DIALOGUE_CLOSED is added with an empty value.
        /// </summary>
        public void SendCreateMatchInviteFriends(int onlineFriends, int selectFriends)
        {
            var segments = SegmentationBuilder.Create(SELECT_CREATE_INVITE);
            segments.AddSegment(ONLINE_FRIENDS, onlineFriends.ToString());
            segments.AddSegment(FB_CONNECTED, BooltoString(ServiceLocator<FaceBookManager>.Instance.IsLogInSuccess));
            segments.AddSegment(SELECTED_FRIENDS, selectFriends.ToString());
            segments.AddSegment(DIALOGUE_CLOSED, string.Empty);
            CountlyNative.SendEvent(segments);
        }

        /// <summary>
        /// Stores the stadium for the next SendCreateMatchMatchmakingCompleted. The value persists
        /// until replaced.
        /// </summary>
        public void RecordCreateMatchStadiumName(string name)
        {
            m_stadium = name;
        }

        /// <summary>
        /// Stores the duration text for the same event.
        /// </summary>
        public void RecordCreateMatchDuration(string duration)
        {
            m_matchDuration = duration;
        }

        /// <summary>
        /// Combines live network counts with the stadium and duration recorded earlier.
        /// </summary>
        public void SendCreateMatchMatchmakingCompleted()
        {
            var segments = SegmentationBuilder.Create(SELECT_CREATE_MM);
            segments.AddSegment(AI_PLAYERS, GetMatchAICount());
            segments.AddSegment(HUMAN_PLAYERS, GetMatchHumanCount());
            // Match type is half the player count using integer division. Six players give "3",
            // and five give "2".
            segments.AddSegment(MATCH_TYPE, (Services.Get<NetworkDataManager>().GetPlayerCount() / 2).ToString());
            segments.AddSegment(STADIUM, m_stadium);
            segments.AddSegment(DURATION, m_matchDuration.ToString());
            CountlyNative.SendEvent(segments);
        }

        /// <summary>
        /// Sends how many humans were in the room when the host left.
        /// </summary>
        public void SendCreateMatchQuitRoom(int humans)
        {
            var segments = SegmentationBuilder.Create(SELECT_CREATE_QUIT);
            segments.AddSegment(HUMANS_IN_ROOM, humans.ToString());
            CountlyNative.SendEvent(segments);
        }

        /// <summary>
        /// Records the share target; DIALOGUE_CLOSED is added with an empty value, as in the invite
        /// event.
        /// </summary>
        public void SendCreateMatchShareRoom(string shareTo)
        {
            var segments = SegmentationBuilder.Create(SELECT_CREATE_SHARE);
            segments.AddSegment(SHARE_TO, shareTo);
            segments.AddSegment(DIALOGUE_CLOSED, string.Empty);
            CountlyNative.SendEvent(segments);
        }

        /// <summary>
        /// The caller's close-button text is sent as the hosting_popup segment.
        /// </summary>
        public void SendCreateMatchAlreadyHosting(string closeButton)
        {
            var segments = SegmentationBuilder.Create(SELECT_CREATE_ALREADYHOSTING);
            segments.AddSegment(HOSTING_POPUP, closeButton);
            CountlyNative.SendEvent(segments);
        }

        public void SendQuickPlay()
        {
            CountlyNative.SendEvent(SELECT_PLAY);
        }

        /// <summary>
        /// Adds the selected car's sku, which is empty when no car data is found.
        /// </summary>
        public void SendQuickPlayStreak()
        {
            var segments = SegmentationBuilder.Create(SELECT_PLAY_STREAK);
            segments.AddSegment(CURRENT_CAR, GetCarSku());
            CountlyNative.SendEvent(segments);
        }

        public void SendQuickPlayMini()
        {
            CountlyNative.SendEvent(SELECT_PLAY_MINI);
        }

        /// <summary>
        /// Builds the event name from the index and adds the current car sku.
        /// </summary>
        public void SendQuickPlayMiniIndex(int index)
        {
            var segments = SegmentationBuilder.Create(string.Format(SELECT_PLAY_MINI_INDEX, index));
            segments.AddSegment(CURRENT_CAR, GetCarSku());
            CountlyNative.SendEvent(segments);
        }

        public void SendTournament()
        {
            CountlyNative.SendEvent(SELECT_TOURNAMENT);
        }

        /// <summary>
        /// The "event_player" custom data is set only on the first call on this instance. The
        /// flag is set after the check, so the first call also sets "Yes" and every later call
        /// sends just the matchmaking event. The flag is never cleared here, so it lasts
        /// for the life of this object.
        /// </summary>
        public void SendTournamentMatchMatchmakingCompleted()
        {
            if (!m_sentEventPlayer)
            {
                CountlyNative.SetCustomData(EVENT_PLAYER, "Yes");
            }
            m_sentEventPlayer = true;
            {
                // Reads the current cost and id from TournamentService at send time. The cost goes
                // under the "gold_paid_in" key, which is also used as an event name elsewhere.
                var segments = SegmentationBuilder.Create(SELECT_TOURNAMENT_MM);
                segments.AddSegment(AI_PLAYERS, GetMatchAICount());
                segments.AddSegment(HUMAN_PLAYERS, GetMatchHumanCount());
                segments.AddSegment(GOLD_PAID_IN, Services.Get<TournamentService>().GetMatchCost().ToString());
                segments.AddSegment(TOURNAMENT_ID, Services.Get<TournamentService>().GetCurrentId().ToString());
                segments.AddSegment(CAR_USED, GetCarSku());
                CountlyNative.SendEvent(segments);
            }
        }

        /// <summary>
        /// Sends only the AI and human counts of the current match.
        /// </summary>
        public void SendTournamentWin()
        {
            var segments = SegmentationBuilder.Create(SELECT_TOURNAMENT_WIN);
            segments.AddSegment(AI_PLAYERS, GetMatchAICount());
            segments.AddSegment(HUMAN_PLAYERS, GetMatchHumanCount());
            CountlyNative.SendEvent(segments);
        }

        /// <summary>
        /// Sends the caller's event id as text under event_id.
        /// </summary>
        public void SendTournamentPrize(int eventId)
        {
            var segments = SegmentationBuilder.Create(EVENT_PRIZE);
            segments.AddSegment(EVENT_ID, eventId.ToString());
            CountlyNative.SendEvent(segments);
        }

        /// <summary>
        /// Turns a result index into a label: 0 is Fail, 1 Bronze, 2 Silver, 3 Gold and 4 Finish.
        /// Any other value, such as -1 or 7, also gives "Finish".
        /// </summary>
        private string GetTrainingResultStatus(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        return "Fail";
                    }
                case 1:
                    {
                        return "Bronze";
                    }
                case 2:
                    {
                        return "Silver";
                    }
                case 3:
                    {
                        return "Gold";
                    }
                case 4:
                    {
                        return "Finish";
                    }
                default:
                    {
                        return "Finish";
                    }
            }
        }

        public void SendTraining()
        {
            CountlyNative.SendEvent(SELECT_TRAINING);
        }

        public void SendTrainingFreePractice()
        {
            CountlyNative.SendEvent(SELECT_TRAINING_FREE_PRACTICE);
        }

        /// <summary>
        /// Sends the rounded m_matchTime as the third argument. RecordMatchTimeStart and
        /// RecordMatchTimeEnd must already have run; otherwise a raw timestamp or an earlier
        /// duration is sent.
        /// </summary>
        public void SendTrainingFreePracticeComplete()
        {
            CountlyNative.SendEvent(SELECT_TRAINING_FREE_PRACTICE_COMPLETE, 0, Mathf.Round(m_matchTime));
        }

        public void SendTrainingNewHeights()
        {
            CountlyNative.SendEvent(SELECT_TRAINING_HEIGHTS);
        }

        /// <summary>
        /// The caller's index goes through GetTrainingResultStatus, so index 2 is sent as "Silver".
        /// </summary>
        public void SendTrainingNewHeightsComplete(int index)
        {
            var segments = SegmentationBuilder.Create(SELECT_TRAINING_HEIGHTS_COMPLETE);
            segments.AddSegment(TRAINING_RESULT, GetTrainingResultStatus(index));
            CountlyNative.SendEvent(segments);
        }

        public void SendTrainingGoalie()
        {
            CountlyNative.SendEvent(SELECT_TRAINING_GOALIE);
        }

        /// <summary>
        /// Goalie result uses the same index mapping and segment key as the other training modes.
        /// </summary>
        public void SendTrainingGoalieComplete(int index)
        {
            var segments = SegmentationBuilder.Create(SELECT_TRAINING_GOALIE_COMPLETE);
            segments.AddSegment(TRAINING_RESULT, GetTrainingResultStatus(index));
            CountlyNative.SendEvent(segments);
        }

        public void SendTrainingShooting()
        {
            CountlyNative.SendEvent(SELECT_TRAINING_SHOOTING);
        }

        /// <summary>
        /// Shooting result, mapped the same way.
        /// </summary>
        public void SendTrainingShootingComplete(int index)
        {
            var segments = SegmentationBuilder.Create(SELECT_TRAINING_SHOOTING_COMPLETE);
            segments.AddSegment(TRAINING_RESULT, GetTrainingResultStatus(index));
            CountlyNative.SendEvent(segments);
        }

        public void SendTrainingSolo()
        {
            CountlyNative.SendEvent(SELECT_TRAINING_SOLO);
        }

        /// <summary>
        /// Like the free practice complete event, this reads the elapsed m_matchTime rather than a
        /// result index.
        /// </summary>
        public void SendTrainingSoloComplete()
        {
            CountlyNative.SendEvent(SELECT_TRAINING_SOLO_COMPLETE, 0, Mathf.Round(m_matchTime));
        }

        public void SendStoreAdd()
        {
            CountlyNative.SendEvent(SELECT_ADD);
        }

        public void SendStore()
        {
            CountlyNative.SendEvent(SELECT_STORE);
        }

        public void SendStoreSelectCrate()
        {
            CountlyNative.SendEvent(SELECT_CRATE);
        }

        /// <summary>
        /// Sends the gold paid and coins awarded as text. It then adds 1 to the bronze spin counter
        /// property.
        /// </summary>
        public void SendStoreCrateBronze(int goldPaid, int coinAward)
        {
            var segments = SegmentationBuilder.Create(GACHA_SPIN_BRONZE);
            segments.AddSegment(GACHA_GOLD_PAID, goldPaid.ToString());
            segments.AddSegment(GACHA_COINS_AWARDED, coinAward.ToString());
            CountlyNative.SendEvent(segments);
            CountlyNative.SetCustomIncrementData(GACHA_BRONZE, 1);
        }

        /// <summary>
        /// Same as the bronze crate, but it increments the silver counter.
        /// </summary>
        public void SendStoreCrateSilver(int goldPaid, int coinAward)
        {
            var segments = SegmentationBuilder.Create(GACHA_SPIN_SILVER);
            segments.AddSegment(GACHA_GOLD_PAID, goldPaid.ToString());
            segments.AddSegment(GACHA_COINS_AWARDED, coinAward.ToString());
            CountlyNative.SendEvent(segments);
            CountlyNative.SetCustomIncrementData(GACHA_SILVER, 1);
        }

        /// <summary>
        /// Sends the spin event only; no counter property is incremented for this tier.
        /// </summary>
        public void SendStoreCrateGold(int goldPaid, int coinAward)
        {
            var segments = SegmentationBuilder.Create(GACHA_SPIN_GOLD);
            segments.AddSegment(GACHA_GOLD_PAID, goldPaid.ToString());
            segments.AddSegment(GACHA_COINS_AWARDED, coinAward.ToString());
            CountlyNative.SendEvent(segments);
        }

        public void SendStoreSelectGold()
        {
            CountlyNative.SendEvent(SELECT_GOLD);
        }

        public void SendStoreSelectGoldBonus()
        {
            CountlyNative.SendEvent(SELECT_GOLD_BONUS);
        }

        public void SendStoreSelectGoldScan()
        {
            CountlyNative.SendEvent(SELECT_GOLD_SCAN);
        }

        /// <summary>
        /// Sends the caller's share count as text in code_shares.
        /// </summary>
        public void SendStoreSelectGoldShare(int shareCount)
        {
            var segments = SegmentationBuilder.Create(SELECT_GOLD_SHARE);
            segments.AddSegment(CODE_SHARES, shareCount.ToString());
            CountlyNative.SendEvent(segments);
        }

        /// <summary>
        /// The value is part of the event name itself, not a segment.
        /// </summary>
        public void SendStoreSelectGoldItem(int value)
        {
            CountlyNative.SendEvent(string.Format(SELECT_GOLD_ITEM, value));
        }

        public void SendStoreConfirmGoldItem(int value)
        {
            CountlyNative.SendEvent(string.Format(CONFIRM_GOLD_ITEM, value));
        }

        public void SendStoreSelectCoin()
        {
            CountlyNative.SendEvent(SELECT_COIN);
        }

        public void SendStoreSelectCoinItem(int value)
        {
            CountlyNative.SendEvent(string.Format(SELECT_COIN_ITEM, value));
        }

        public void SendStoreConfirmCoinItem(int value)
        {
            CountlyNative.SendEvent(string.Format(CONFIRM_COIN_ITEM, value));
        }

        public void SendChat()
        {
            CountlyNative.SendEvent(CHAT_OPEN);
        }

        /// <summary>
        /// The chat source is "1" when sent from the chat room and "2" otherwise.
        /// </summary>
        public void SendChatMessage(bool isInChatRoom)
        {
            var segments = SegmentationBuilder.Create(CHAT_SEND);
            segments.AddSegment(CHAT_FROM, isInChatRoom ? "1" : "2");
            CountlyNative.SendEvent(segments);
        }

        public void SendChatViewProfile()
        {
            CountlyNative.SendEvent(VIEW_PROFILE_CHAT);
        }

        /// <summary>
        /// The blocked player's id is sent as its decimal text.
        /// </summary>
        public void SendChatPlayerBlocked(long id)
        {
            var segments = SegmentationBuilder.Create(PLAYER_BLOCKED);
            segments.AddSegment(PLAYER_ID_BLOCKED, id.ToString());
            CountlyNative.SendEvent(segments);
        }

        public void SendFriendRequest(string source)
        {
            var segments = SegmentationBuilder.Create(FRIEND_REQUEST);
            segments.AddSegment(FRIEND_REQUEST_SOURCE, source);
            CountlyNative.SendEvent(segments);
        }

        public void SendFriendAccepted()
        {
            CountlyNative.SendEvent(FRIEND_ACCEPTED);
        }

        public void SendShareReplay()
        {
            CountlyNative.SendEvent(SHARE_REPLAY);
        }

        /// <summary>
        /// Names the event after the practice match about to be played, using CareerModePlayedTimes
        /// + 1. With 0 played it sends "select_practice_mm1".
        /// </summary>
        public void SendParcticeMatchMatchmakingCompleted()
        {
            CountlyNative.SendEvent(string.Format(SELECT_PRACTICE_MM, Services.Get<PlayerManager>().GetLocalPlayer(false).CareerModePlayedTimes + 1));
        }

        /// <summary>
        /// Uses the same CareerModePlayedTimes + 1 index. It matches the matchmaking event only if
        /// the counter has not changed in between. It also reports the hit count since the last
        /// InitBallHit.
        /// </summary>
        public void SendParcticeResult(int selfScore, int oppScore)
        {
            var segments = SegmentationBuilder.Create(string.Format(SELECT_PRACTICE_RESULT, Services.Get<PlayerManager>().GetLocalPlayer(false).CareerModePlayedTimes + 1));
            segments.AddSegment(MATCH_RESULT, GetMatchResult(selfScore, oppScore));
            segments.AddSegment(BALL_HITS, m_ballHits.ToString());
            CountlyNative.SendEvent(segments);
        }

        public void SendPlayerUpdateName()
        {
            CountlyNative.SendEvent(PLAYER_UPDATE_NAME);
        }

        /// <summary>
        /// Level 1 and anything above 15 send nothing. Level 7 sends "level_up_7", while 16 is
        /// dropped.
        /// </summary>
        public void SendPlayerLevelUp(int level)
        {
            if (level > 1 && level <= 15)
            {
                CountlyNative.SendEvent(string.Format(PLAYER_LEVEL_UP, level));
            }
        }

        /// <summary>
        /// The car count is taken now, but the event and property are sent from the deferred
        /// TimerManager callback with that captured value.
        /// </summary>
        public void SendCarCount()
        {
            var carCount = Services.Get<GarageService>().GetNowCarCount();

            Services.Get<TimerManager>().Schedule(5, (Timer p_timer) =>
            {
                // The per-count event covers 2 to 10 cars. With 11 cars, only cars_owned "11" is
                // set.
                if (carCount >= 2 && carCount <= 10)
                {
                    CountlyNative.SendEvent(string.Format(CAR_COUNT, carCount));
                }

                CountlyNative.SetCustomData(CARS_OWNED, carCount.ToString());
            }, null);
        }

        /// <summary>
        /// The owned trail amount is offset by 2 before use. Three owned trails are reported as 5,
        /// giving "trails_5".
        /// </summary>
        public void SendTrailCount()
        {
            var trailCount = Services.Get<GarageService>().TrailData.GetOwnedAmount() + 2;

            Services.Get<TimerManager>().Schedule(5, (Timer p_timer) =>
            {
                // Counts over 10 skip the event but still set trails_owned. Nine owned trails give
                // 11, so only the property is set.
                if (trailCount >= 1 && trailCount <= 10)
                {
                    CountlyNative.SendEvent(string.Format(TRAIL_COUNT, trailCount));
                }

                CountlyNative.SetCustomData(TRAILS_OWNED, trailCount.ToString());
            }, null);
        }

        /// <summary>
        /// The caller's response text is sent as rate_me_response.
        /// </summary>
        public void SendRateme(string source)
        {
            var segments = SegmentationBuilder.Create(RATE_ME);
            segments.AddSegment(RATE_ME_RESPONSE, source);
            CountlyNative.SendEvent(segments);
        }

        /// <summary>
        /// The purchased car's sku goes under the car_used key; the sale event reuses the same key.
        /// </summary>
        public void SendCarPurchase(string sku)
        {
            var segments = SegmentationBuilder.Create(CAR_PURCHASE);
            segments.AddSegment(CAR_USED, sku);
            CountlyNative.SendEvent(segments);
        }

        /// <summary>
        /// Trail sku is sent under trail_name.
        /// </summary>
        public void SendTrailPurchase(string sku)
        {
            var segments = SegmentationBuilder.Create(TRAIL_PURCHASE);
            segments.AddSegment(TRAIL_NAME, sku);
            CountlyNative.SendEvent(segments);
        }

        public void SendCarSale(string sku)
        {
            var segments = SegmentationBuilder.Create(CAR_SALE);
            segments.AddSegment(CAR_USED, sku);
            CountlyNative.SendEvent(segments);
        }

        /// <summary>
        /// The claimed achievement id is sent as given.
        /// </summary>
        public void SendAchievement(string id)
        {
            var segments = SegmentationBuilder.Create(ACHIEVEMENT_CLAIMED);
            segments.AddSegment(ACHIEVEMENT_ID, id);
            CountlyNative.SendEvent(segments);
        }

        /// <summary>
        /// Sends every setting in one event when the settings screen closes. For example, vibration
        /// off and quality 2 give vibration "no" and quality "2".
        /// </summary>
        public void SendSettingClose(bool vibration, bool sfx, bool music, bool fps, int quality, int sensitivityG, int sensitivityA)
        {
            var segments = SegmentationBuilder.Create(SELECT_SETTINGS);
            segments.AddSegment(SETTINGS_VIBRATION, BooltoStringYesNo(vibration));
            segments.AddSegment(SETTINGS_SFX, BooltoStringYesNo(sfx));
            segments.AddSegment(SETTINGS_MUSIC, BooltoStringYesNo(music));
            segments.AddSegment(SETTINGS_FPS, BooltoStringYesNo(fps));
            segments.AddSegment(SETTINGS_QUALITY, quality.ToString());
            segments.AddSegment(SETTINGS_SENSITIVITY_G, sensitivityG.ToString());
            segments.AddSegment(SETTINGS_SENSITIVITY_A, sensitivityA.ToString());
            CountlyNative.SendEvent(segments);
        }

        public void SendControlSetting()
        {
            CountlyNative.SendEvent(SELECT_CONTROL_SETTINGS);
        }

        /// <summary>
        /// Reports the card sku that the caller passes in under card_sku.
        /// </summary>
        public void SendCardSkuNull(string sku)
        {
            var segments = SegmentationBuilder.Create(SKU_NULL);
            segments.AddSegment(CARD_SKU, sku);
            CountlyNative.SendEvent(segments);
        }
    }
}
