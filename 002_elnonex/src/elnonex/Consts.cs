/*
 * Holds the game's shared fixed values in nested classes under Consts: time units, currency keys,
 * messaging topics and message ids, localized text ids, atlas and bundle names, region server ids,
 * colors and rank numbers. A global CurrentBundleVersion class sits beside them. Most members are
 * compile-time constants, so their values are built into each place that uses them. The
 * dictionaries, colors and version fields are static instead and are read at run time. The only
 * logic is in LocalizeText, whose two methods turn a server error name into a text id and fall
 * back to 0 with a log line when the name is not known.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ELNONEX
{
namespace RB
{
    /// <summary>
    /// Works only as a container: every member is a nested class, an enum or a constant, reached as
    /// Consts.Group.Member, and nothing here holds instance state.
    /// </summary>
    public class Consts
    {
        /// <summary>
        /// Second is the base unit of 1, so Min, Hour and Day are counts of seconds: Min = 60, Hour
        /// = 60 * 60 = 3600, Day = 24 * 3600 = 86400. MS is not built from Second; it is a plain
        /// 1000, so multiplying a count in these units by MS scales it by 1000, for example Min *
        /// MS = 60000.
        /// </summary>
        public class Time
        {
            public const int MS = 1000;
            public const int Second = 1;
            public const int Min = 60 * Second;
            public const int Hour = 60 * Min;
            public const int Day = 24 * Hour;
        }
        /// <summary>
        /// String keys for three currencies; the values are lowercase snake_case and differ in
        /// spelling from the member names, and string equality is case-sensitive, so only the exact
        /// value matches.
        /// </summary>
        public class CurrencyType
        {
            public const string HARD_CURRENCY = "hard_currency";
            public const string SOFT_CURRENCY = "soft_currency";
            public const string PARTS_CURRENCY = "parts_currency";
        }
        public class Network
        {
            /// <summary>
            /// Evaluates to 1 / 50 = 0.02 as a float, and the trailing * 1 leaves it unchanged. The
            /// f suffixes matter: with plain integer literals 1/50 would be integer division and
            /// give 0.
            /// </summary>
            public const float ActionTime = (1f/50f) * 1;
        }
        /// <summary>
        /// Topic name strings and integer message ids for the messaging layer, kept together so
        /// both sides of an exchange use the same values.
        /// </summary>
        public class MessagingSys
        {
            public const string TOPIC_PREFIX_C2S = "client2Server";
            public const string TOPIC_PREFIX_S2C = "server2Clients";
            public const string TOPIC_MATCH_MAKING = "matchMaking";
            /// <summary>
            /// The two combined topics are written out in full, but each equals a prefix, a hyphen
            /// and TOPIC_MATCH_MAKING: "client2Server" + "-" + "matchMaking" gives
            /// TOPIC_C2S_MATCH_MAKING. They are not built from the constants above, so a change to
            /// a prefix or to the topic has to be repeated here by hand to keep them in step.
            /// </summary>
            public const string TOPIC_C2S_MATCH_MAKING = "client2Server-matchMaking";
            public const string TOPIC_S2C_MATCH_MAKING = "server2Clients-matchMaking";


            /// <summary>
            /// Message ids run from 1 to 23 with no gaps or repeats. Where a message has a reply,
            /// the result id is one higher: QUICK_PLAY is 1 and 2, JOIN is 3 and 4, and FETCH_LIST
            /// is 5 and 6. A new id must not reuse an existing number, or two message kinds would
            /// be indistinguishable.
            /// </summary>
            public const int MSG_QUICK_PLAY = 1;
            public const int MSG_QUICK_PLAY_RESULT = 2;
            public const int MSG_JOIN = 3;
            public const int MSG_JOIN_RESULT = 4;
            public const int MSG_FETCH_LIST = 5;
            public const int MSG_FETCH_LIST_RESULT = 6;
            public const int MSG_INIT_BATTLE =7;
            public const int MSG_CLIENT_MAIN_GAME_CREATED = 8;
            public const int MSG_PLAYER_INPUT = 9;
            public const int MSG_GAME_TIMESTEP = 10;
            public const int MSG_PLAYER_INFO = 11;
            public const int MSG_SKIP_REPLAY = 12;
            public const int MSG_INIT_CLIENT = 13;
            public const int MSG_ROOM_STATE = 14;
            public const int MSG_GAME_STEP_CHANGED = 15;
            public const int MSG_ON_GOAL = 16;
            public const int MSG_SECTION_PREPARING = 17;
            public const int MSG_GAME_TIME = 18;
            public const int MSG_HEARTBEAT = 19;
            public const int MSG_ON_PLAYER_DISCONNECTED = 20;
            public const int MSG_ON_GAME_OVER = 21;

            /// <summary>
            /// Placed after the game messages and keeping the same request-then-result pairing: 22
            /// for the request and 23 for its result.
            /// </summary>
            public const int MSG_UPDATE_MATCH_STATUS = 22;
            public const int MSG_UPDATE_MATCH_STATUS_RESULT = 23;
        }
        /// <summary>
        /// Holds a single dotted identifier string. It is a string, not an int, despite INDEX in
        /// its name, so it is compared by string equality.
        /// </summary>
        public class Daily
        {
            public const string DAILYDEAL_IAP_INDEX = "com.bravebex.supercharged.30005";
            
        }
        /// <summary>
        /// PlayerName is a hex color string in #RRGGBBAA form; its final ff pair makes it fully
        /// opaque.
        /// </summary>
        public class Color
        {
            public const string PlayerName = "#C4CAF4ff";
        }
        /// <summary>
        /// Two arena ids as plain ints, 5 and 6; they are distinct, so each arena is told apart by
        /// its number alone.
        /// </summary>
        public class Arena
        {
            public const int PrivateId = 5;
            /// <summary>
            /// group_match_1
            /// </summary>
            public const int GroupMatch1 = 6;
        }
        /// <summary>
        /// Four players per match as a single int.
        /// </summary>
        public class Match
        {
            public const int PlayerCount = 4;
        }
        
        /// <summary>
        /// Three durations, each set to 10. Their unit is not fixed in this class, so check how
        /// they are used before changing one.
        /// </summary>
        public class NewsCenter
        {
            public const int FriendRequestIgnoreTime = 10;
            public const int InviteJoinRoomDuration = 10;
            public const int MatchRoomChallengeDuration = 10;
        }
        /// <summary>
        /// A float y coordinate of 2000.
        /// </summary>
        public class UI
        {
            public const float HiddenUiPosY = 2000;
        }
        public class Chat
        {
            public const string CHAT_PREFIX = "creatematchroom_";
        }
        /// <summary>
        /// These two timing values sit directly on Consts rather than in a nested class, so they
        /// are read as Consts.AppLeaveMatchTime and Consts.AppRestartTime. Both are floats, 15 and
        /// 20.
        /// </summary>
        public const float AppLeaveMatchTime = 15;
        public const float AppRestartTime = 20;
        /// <summary>
        /// Maps names to integer ids in the localized text table. The two static methods turn
        /// server error names into body and title ids, while the constants below are fixed ids for
        /// other UI text. Every value here must equal the id of the matching table entry, or the
        /// wrong text is shown.
        /// </summary>
        public class LocalizeText
        {

            /// <summary>
            /// Holds the same name-to-id pairs as the switch in ErrorDataNameToTextId, including
            /// no_items and bad_item both on 586, and insufficient_funds on 721. The two lists are
            /// separate, so an edit to one has to be copied to the other to keep them equal.
            /// </summary>
            static Dictionary<string,int> errorDataNameToTextId = new Dictionary<string, int>()
            {
                {"bad_user_id",568},
                {"bad_session",569},
                {"bad_client_version",570},
                {"bad_arena",571},
                {"insufficient_funds",721},
                {"server_error",573},
                {"bad_invitees_list",574},
                {"json_error",575},
                {"bad_request_data",576},
                {"bad_operation",577},
                {"bad_action",578},
                {"bad_gift_ids",579},
                {"error",580},
                {"social_network_linked",581},
                {"social_account_linked",582},
                {"unknown_network",583},
                {"bad_gacha_level",584},
                {"bad_inventory_owner",585},
                {"no_items",586},
                {"bad_item",586},
                {"unsupported_product",587},
                {"unknown_payment",588},
                {"max_slots_reached",589},
                {"no_servers",590},
                {"unsellable_item",591},
                {"bad_inventory_item",592},
                {"bad_connection",593}
            };
            /// <summary>
            /// Returns the body text id for a server error name by matching it in a switch. A name
            /// that matches no case, null included (a null string matches no case label), falls to
            /// default, logs a warning and returns 0. Example: "insufficient_funds" gives 721,
            /// while its title id comes from ErrorDataNameToTitleTextId as 720.
            /// </summary>
            public static int ErrorDataNameToTextId(string name)
            {
                // 0 is the fallback for unknown names; no listed name maps to 0.
                int id = 0;
                switch (name)
                {
                    case "bad_user_id":
                        id = 568;
                        break;
                    case "bad_session":
                        id = 569;
                        break;
                    case "bad_client_version":
                        id = 570;
                        break;
                    case "bad_arena":
                        id = 571;
                        break;
                    // Sits outside the 568 to 593 run used by the other error names; its title id
                    // is 720, one below.
                    case "insufficient_funds":
                        id = 721;
                        break;
                    case "server_error":
                        id = 573;
                        break;
                    case "bad_invitees_list":
                        id = 574;
                        break;
                    case "json_error":
                        id = 575;
                        break;
                    case "bad_request_data":
                        id = 576;
                        break;
                    case "bad_operation":
                        id = 577;
                        break;
                    case "bad_action":
                        id = 578;
                        break;
                    case "bad_gift_ids":
                        id = 579;
                        break;
                    case "error":
                        id = 580;
                        break;
                    case "social_network_linked":
                        id = 581;
                        break;
                    case "social_account_linked":
                        id = 582;
                        break;
                    case "unknown_network":
                        id = 583;
                        break;
                    case "bad_gacha_level":
                        id = 584;
                        break;
                    case "bad_inventory_owner":
                        id = 585;
                        break;
                    // Two labels share one case, so "no_items" and "bad_item" both return 586.
                    case "no_items":
                    case "bad_item":
                        id = 586;
                        break;
                    case "unsupported_product":
                        id = 587;
                        break;
                    case "unknown_payment":
                        id = 588;
                        break;
                    case "max_slots_reached":
                        id = 589;
                        break;
                    case "no_servers":
                        id = 590;
                        break;
                    case "unsellable_item":
                        id = 591;
                        break;
                    case "bad_inventory_item":
                        id = 592;
                        break;
                    case "bad_connection":
                        id = 593;
                        break;
                    // Matching is exact and case-sensitive, so a name such as "Bad_Session", or
                    // one with extra spaces, also ends up here and returns 0.
                    default:
                        RiDebug.LogWarning(string.Format("[Localization] unknown error data name ({0}).", name));
                        break;
                }

                return id;
            }
            /// <summary>
            /// Returns a title text id for an error name, and only insufficient_funds has one
            /// (720). Every other name, null included, logs through RiDebug.Log rather than
            /// LogWarning and returns 0, so 0 is the usual result for most errors.
            /// </summary>
            public static int ErrorDataNameToTitleTextId(string name)
            {
                int id = 0;
                switch (name)
                {
                    case "insufficient_funds":
                        id = 720;
                        break;
                    default:
                        RiDebug.Log(string.Format("[Localization] unknown error data title name ({0}).", name));
                        break;
                }

                return id;
            }

            /// <summary>
            /// Fixed text ids for buttons, dialogs and messages. The numbers are not grouped by
            /// meaning, and ids such as ServerError 54 and the server_error mapping 573 are
            /// separate entries in the table.
            /// </summary>
            public const int Yes  =1;
            public const int No = 2;
            public const int Cancel = 3;
            public const int CreateMatch = 6;
            public const int NoInternetConnection = 11;
            public const int TryAgainInternetConnection = 12;
            public const int TryAgain = 13;
            public const int CanNotSellCar = 14;
            public const int OK = 16;
            public const int Error = 52;
            public const int ServerError = 54;
            public const int CannotSearchOpponentTitle = 63;
            public const int CannotSearchOpponentContent = 64;
            public const int Disconnect = 92;
            public const int Server_is_Full = 94;
            public const int Sever_is_Full_Desc = 95;
            public const int Disconnect_from_server = 96;
            public const int ConnectErrorTitle = 110;
            public const int ConnectErrorDescription = 111;
            public const int Close = 117;
            public const int Not_enough = 124;
            
            public const int Quit = 139;
            public const int YouReceviedBonus = 167;
            
            public const int Mute = 189;
            public const int Unmute = 190;
            public const int ChannelGlobal = 247;
            public const int MatchResult = 263;
           
            public const int HasJoinedTheGame = 306;
            public const int Coins = 332;
            
            public const int ONLINE = 370;
            public const int OFFLINE = 371;
            public const int MatchType = 395;
           
            public const int GameInvite = 418;
            public const int GOLD = 427;
            public const int LetsGetYouACar = 428;
            public const int TheseBillsAreOnUs = 429;

            public const int CreateATeam = 437;
            public const int AddFriendsFirst = 438;
            public const int InviteFriends = 439;
            public const int EditMembers = 442;
            public const int MutedTextReplacement = 444;
           
            /// <summary>
            /// Two region labels with consecutive ids, 455 and 456.
            /// </summary>
            public const int  RegionAsia= 455;
            public const int  RegionAsiaNorthAmerica= 456;
           
            /// <summary>
            /// The loading tips form a run of seven, 471 to 477; FreePlay sits apart at 561.
            /// </summary>
            public const int logoLoadingTip_FTUE = 471;
            public const int logoLoadingTip_HitBall = 472;
            public const int logoLoadingTip_HitBallWithBoost = 473;
            public const int logoLoadingTip_HitBallWithBrake = 474;
            public const int logoLoadingTip_HitBallWithJump = 475;
            public const int logoLoadingTip_Shooting = 476;
            public const int logoLoadingTip_Goalie = 477;

            public const int logoLoadingTip_FreePlay = 561;

            /// <summary>
            /// Sits between the loading tips and the quit texts, at 480.
            /// </summary>
            public const int AmountCoinsOrBillsRewarded = 480;

            public const int QuitTraining = 482;
            public const int QuitTrainingAreYouSure = 483;
            public const int QuitMatch = 484;
            public const int QuitMatchAreYouSure = 485;
            public const int AreYouSureWantToQuitApp = 486;
            
            public const int WaitingForAmountPlayers = 490;
            public const int WaitingForName = 491;
            public const int AmountAiWillBeAdded = 492;

            public const int You = 493;
            public const int NoRecord = 494;
            public const int NewBestRecord = 495;

            public const int Greens = 496;
            public const int Hits = 497;
            public const int Seconds = 498;
            public const int Congratulations = 499;
            public const int RoundAmount = 500;
            public const int ExtraTime = 501;

           

            public const int DownloadingAssets = 535;
            public const int MatchTypeVS = 567;

            public const int TeamsAreComplete = 602;

            public const int ServerErrorMessage = 695;
            public const int FreeGold = 707;

            public const int ChannelSystem = 711;
            public const int BeachCity = 714;
            public const int NeonVegas = 715;
            public const int WasteLand = 716;
            public const int MatchTimeExpired = 717;
            public const int MatchAskOption = 718;

            public const int OptionMap = 725;
            public const int OptionDuration = 726;

            public const int Collect = 729;

            public const int GarageSpaceNotEnough = 754;

            public const int Tournament = 757;

            public const int SomeoneHasCreatedRoom = 772;
            public const int SomeoneJoinedRoom = 773;

            public const int SomeoneCreatedRoomPressGoToJoin = 785;

            public const int SomeoneWantsChallenge = 803;
            public const int SomeoneInviteJoinRoom = 804;

            public const int RoomIsNoLongerAvailable = 811;
            public const int JoinRoom = 812;

            public const int RoomIsFull = 821;

            public const int SomeoneLeftTheRoom = 826;
            public const int HostLeftTheRoom = 827;
            public const int BackToLobbyInSeconds = 828;
            public const int SomeoneRejectInvitation = 833;

            public const int CreateMatchLeaveRoomTitle = 836;
            public const int CreateMatchLeaveRoomDesc = 837;

            public const int RoomCodeEmptyTitle = 838;
            public const int RoomCodeEmptyDesc = 839;

            public const int TooManyPlayers = 848;
            public const int BiggerTeamsSizeForEveryone = 849;

            public const int YouAlreadyInRoom = 866;

            /// <summary>
            /// Event screen ids run from 877 to 897. This list leaves out 878 and 891 to 895.
            /// </summary>
            public const int NoEventsForNow = 877;
            public const int EventTier = 879;
            public const int EventStar = 880;
            public const int EventTop100= 881;
            public const int EventProgress = 882;
            public const int EventEndsIn = 883;
            public const int EventFreeEntries = 884;
            public const int EventStartMatch = 885;
            public const int EventEndInTime = 886;
            public const int EventAfterTime = 887;
            public const int EventEndTimeFormat = 888;
            public const int NoEventRunning = 889;
            public const int NoEventsDesc = 890;
            public const int EventVisitPlayer = 896;
            public const int EventNoTier = 897;
            /// <summary>
            /// {0} seconds under 1 minute
            /// </summary>
            public const int CertainSeconds = 907;

            public const int HostingRoom = 909;
            public const int HostingRoomMessage = 910;
            public const int HostNotEnoughGold = 911;
            public const int BuyGold = 912;
            public const int CloseRoom = 913;
            public const int Leave = 914;
            public const int Return = 929;

            public const int TournamentLosePenalty = 944;
            public const int TournamentNoLosePenalty = 945;
            public const int TournamentDropPenalty = 946;
            public const int TournamentNoDropPenalty = 947;
            public const int RoomIsNotExist = 989;
            public const int Stay = 1019;
            public const int SaveStreakContent = 1025;
           
            public const int RemovePlayerTitle = 1042;
            public const int RemovePlayerDesc = 1043;
            
            public const int Forfeiting = 1045;

            public const int ContinueStreak = 1049;
            public const int StreakInProgress = 1051;
            public const int StreakInProgressBody = 1052;
            public const int SEASONAL_REWARD = 1085;
            public const int TierRewardDescTxt = 1108;
            

            public const int Parts = 1111;

            public const int CreateMatchNotReadyTitle = 1116;
            public const int CreateMatchNotReadyDesc = 1117;

            public const int SaveStreakTitle = 1129;
            public const int TIER_UP_REWARD = 1234;

            /// <summary>
            /// Permission prompt ids form an unbroken run from 1292 to 1298: one title and six
            /// request texts.
            /// </summary>
            public const int PERMISSION_REQUEST_TITLE = 1292;
            public const int PERMISSION_REQUEST_GAME_START = 1293;
            public const int PERMISSION_REQUEST_QR_CODE = 1294;
            public const int PERMISSION_REQUEST_SPEECH_TO_TEXT = 1295;
            public const int PERMISSION_REQUEST_VOICE_SYSTEM = 1296;
            public const int PERMISSION_REQUEST_SHARE_REPLAY = 1297;
            public const int PERMISSION_REQUEST_FACEBOOK = 1298;

            public const int FTUE_REWARD_CONTENT = 1315;
            public const int RANKED_EVENT_REWARD = 1321;

            /// <summary>
            /// Ids for the account reset flow: 1342, then 1345 to 1349. 1343 and 1344 are not
            /// listed.
            /// </summary>
            public const int RESET_ACCOUNT = 1342;
            public const int RESET_ACCOUNT_DISCRIPTION = 1345;
            public const int PROCEED = 1346;
            public const int LAST_WARNING = 1347;
            public const int LAST_WARNING_DISCRIPTION = 1348;
            public const int RESET = 1349;

            public const int CREATE_MATCH_REMOTE_CLOSE_TITLE = 1351;
            public const int CREATE_MATCH_REMOTE_CLOSE_DESC = 1352;

            public const int CONNECTION_FAIL_IN_MATCH_TITLE = 1376;
            public const int CONNECTION_FAIL_IN_MATCH_DESC = 1377;

            /// <summary>
            /// The mini game name and three tier names run from 1381 to 1384; the quit and streak
            /// texts follow at 1393 to 1398.
            /// </summary>
            public const int MINI_GAME = 1381;
            public const int MINI_GAME_T1_NAME = 1382;
            public const int MINI_GAME_T2_NAME = 1383;
            public const int MINI_GAME_T3_NAME = 1384;
            public const int QUIT_MINI_GAME = 1393;
            public const int UNLOCKED_STREAK_MODE = 1394;
            public const int QUIT_MINI_GAME_DESC = 1395;

            public const int MINI_T1_MSG_BAR = 1396;
            public const int MINI_T3_MSG_BAR = 1397;
            public const int FTUE_PRACTICE_PLAY = 1398;

            public const int ARE_U_READY = 1400;
            public const int WAIRING_OTHER_PLAYERS = 1401;

            public const int MATCH_STATS_SHARE_ROOM = 1410;
            
            public const int BLOCK_INVITER_IN_MIN = 1415;
            
            public const int ONLY_HOST_CAN_INVITE = 1417;

            public const int LOBBY = 1418;
            public const int INTEAM = 1419;
            /// <summary>
            /// Team invite ids 1484 to 1486 sit together, and 1499 and 1500 follow after the
            /// unlisted 1487 to 1498.
            /// </summary>
            public const int InviteToTheSoccerTeam = 1484;
            
            public const int InviteToTheRankedTeam = 1485;
            public const int InviteToTheCreateMatchTeam = 1486;
            public const int InviteToTheWargeMatchTeam = 1499;
            public const int HaveEnoughMoneyEnterWargeMatch = 1500;
            public const int ResetInDays = 1507;
            public const int CheckInDays = 1509;
            /// <summary>
            /// 1521 is the highest id in this class.
            /// </summary>
            public const int CalendarDayNumber = 1521;

        }
        /// <summary>
        /// Atlas asset names as strings. Some atlases come in pairs with a numbered variant, for
        /// example COMMON and COMMON_1, or GARAGE_BOTTOM_BAR and GARAGE_BOTTOM_BAR_2.
        /// </summary>
        public class AtlasName
        {
            public const string COMMON = "CommonUINewAtlas";
            public const string COMMON_1 = "CommonUINewAtlas_1";
            public const string MAIN_HUD = "MainHudAtlas";
            public const string ACHIEVEMENTS_UI = "AchievementsUIAtlas";
            public const string JOYSTICK = "JoyStickAtlas";
            public const string STATUS_MESSAGE_1 = "StatusMessageAtlas_1";
            public const string STATUS_MESSAGE_2 = "StatusMessageAtlas_2";
            public const string SETTING_UI = "SettingUIAtlas";
            public const string CREATE_MATCH = "CreateMatchAtlas";
            public const string DIALOGUE = "DialogueBoxAtlas";
            public const string GARAGE_TRAIL = "GarageTrailIconAtlas";
            public const string GARAGE_WHEEL = "GarageWheelIconAtlas";
            public const string GARAGE_TOPPER = "GarageTopperIconAtlas";
            public const string GARAGE_EXPLOSION = "GarageExplosionIconAtlas";
            public const string GARAGE_BOTTOM_BAR = "GarageBottomBarAtlas";
            public const string GARAGE_BOTTOM_BAR_2 = "GarageBottomBarAtlas2";
            public const string GACHA = "GachaAtlas";
            public const string TRAINING = "TrainingUiAtlas";
            public const string JOINMATCH = "JoinMatchAtlas";
            public const string SHOPPING_UI = "ShoppingUIAtlas";
            public const string TOURNAMENT_TIER = "TournamentTierAtlas";
            public const string Lobby = "LobbyUIAtlas";
            public const string SOCIAL_UI = "SocialUIAtlas";
            public const string GARAGE_CAR_MODEL = "GarageCarModelIconAtlas";
            public const string GARAGE_UI_ICON = "GarageIconAtlas";
            public const string MATCH_FINAL_COUNTDOWN = "MatchFinalCountDownAtlas";
            public const string REPLAY_SCREEN = "ReplayScreenAtlas";
            public const string SKILL_CARD_ICON = "SkillCardsIconAtlas";
            public const string SCOREBOARD = "ScoreboardAtlas";
            public const string CARDS = "CardsAtlas";
            public const string CHEST = "ChestAtlas";
            public const string UNLOCK_CHEST = "UnlockChestAtlas";
            public const string CALENDAR = "CalendarUIAtlas";
        }
        /// <summary>
        /// Bundle names are lowercase with an atlas_ prefix, unlike the atlas names above. Only
        /// three atlases have a bundle constant here.
        /// </summary>
        public class AtlasBundle
        {
            public const string COMMON = "atlas_common";
            public const string GARAGE_TRAIL_ICON = "atlas_garage_trail_icon";
            public const string TOURNAMENT_TIER = "atlas_tier";
        }
        /// <summary>
        /// Bundle names for UI prefabs, all lowercase. Every value except DEBUG starts with ui_;
        /// DEBUG is plain "debug".
        /// </summary>
        public class UIPrefabBundle
        {
            public const string PREFABS = "ui_prefabs";
            public const string SHOPPING = "ui_shopping";
            public const string FRIENDS_UI = "ui_friendsui";
            public const string ACHIEVEMENTS_UI = "ui_achievementsui";
            public const string TOURNAMENT_UI = "ui_tournament";
            public const string TRAINING_SELECTION_UI = "ui_trainingui";
            public const string GAME_RESULT = "ui_gameresult";
            public const string VICTORY_RESULT = "ui_victoryresult";
            public const string LOBBY_UI = "ui_lobby";
            public const string MAINHUD_UI = "ui_mainhud";
            public const string STATUS_MESSAGE = "ui_statusmessage";
            public const string RANKINGS_UI = "ui_rankings";
            public const string REPLAY_SCREEN = "ui_replayscreen";
            public const string RECORD_HIGHLIGHT_UI = "ui_recordhighlight";
            public const string RATE_ME = "ui_rateme";
            public const string RECORD_ENDCARD_UI = "ui_endcardui";
            public const string SETTING_UI = "ui_settingui";
            public const string MAIN_GAME_BUTTON = "ui_maingamebutton";
            public const string PLAYER_PROFILE = "ui_playerprofile";
            public const string PROFILE = "ui_profile";
            public const string SOCIAL_UI = "ui_social";
            public const string GROUP_CHANNEL_UI = "ui_groupchannel";
            public const string ANNOUNCE_WINNER_UI = "ui_announcewinner";
            public const string DIALOGUE = "ui_dialogue";
            public const string MATCH_MAKING = "ui_matchmaking";
            public const string CREATE_MATCH = "ui_creatematch";
            public const string SHARE_CODE = "ui_sharecode";
            public const string QRCODE_UI = "ui_qrcode";
            public const string FTUE = "ui_ftue";
            public const string NEWSCENTERUI = "ui_newscenterui";
            public const string CHATUI = "ui_chatui";
            public const string CHATMESSAGE = "ui_chatmessage";
            public const string JOINMATCH_UI = "ui_joinmatchui";
            public const string GARAGE = "ui_garage";
            public const string LOGO_LOADING = "ui_logoloading";
            public const string DEBUG = "debug";
            public const string JOYSTICK = "ui_joystick";
            public const string EDITOR_PLAYER_NAME = "ui_editplayername";
            public const string TOURNAMENT_TIER_UP = "ui_tournamenttierup";
            public const string LEVEL_UP = "ui_levelup";
            public const string STATUS_NOTIF_MESSAGE = "ui_statusnotifmessage";
            public const string ANNOUNCEMENT = "ui_announcement";
            public const string JOIN_FB_GROUP = "ui_invitefb";
            public const string MUSIC_WAVE_UI = "ui_musicwave";
            public const string PLAY_GAME_UI = "ui_playgame";
            public const string MINI_GAME_SELECT_UI = "ui_minigameselect"; 
            public const string MATCH_FINAL_COUNTDOWN = "ui_matchfinalcountdown";
            public const string MATCH_SEARCH_UI = "ui_matchsearch";
            public const string CAR_UPGRADE_UI = "ui_carupgrade";
            public const string SKILL_CARD_UI = "ui_skillcard";
            public const string SCOREBOARD_UI = "ui_scoreboard";
            public const string CHEST_ANIMATION = "ui_chestanimation";
            public const string CALENDAR_UI = "ui_calendar";
            public const string WAGER_UI = "ui_wagermatchselect";
        }

        /// <summary>
        /// Full project asset paths to single prefab files, each starting at Assets/ and ending in
        /// .prefab. Three of the four sit under a converted subfolder; EDITOR_PLAYER_NAME does not.
        /// </summary>
        public class UIPrefabName
        {
            public const string PROFILE = "Assets/Bundles/UIPrefabs/converted/ProfileUI.prefab";
            public const string EDITOR_PLAYER_NAME = "Assets/Bundles/UIPrefabs/EditPlayerNameUI.prefab";
            public const string ANNOUNCEMNET = "Assets/Bundles/UIPrefabs/converted/AnnouncementUI.prefab";
            
            public const string JOIN_FB_GROUP = "Assets/Bundles/UIPrefabs/converted/FBInvitePopup.prefab";
        }
        /// <summary>
        /// Region server ids. CHINA and CHINA2 are different strings, "asia-2" and "china", so they
        /// do not stand for each other.
        /// </summary>
        public class PVPServerNames
        {
            
            public const string NORTH_AMERICA  = "nam-1";
            public const string ASIA  = "asia-1";
            public const string CHINA = "asia-2";
            public const string CHINA2 = "china";
            public const string SOUTH_AMERICA = "sam-1";
            public const string EUROPE = "eu-1";
        }
        /// <summary>
        /// Inline sprite tags in rich-text quad form, with the sprite name after name=. They can be
        /// joined into a text string so the currency icon appears inside it.
        /// </summary>
        public class FontSpriteName
        {
            public const string SOFT_CURRENCY = "<quad name=Currency_Silvers />";
            public const string HARD_CURRENCY = "<quad name=Currency_Gold />";
            
        }
        /// <summary>
        /// Error names as strings. Three values differ from their constant names:
        /// CREATE_MATCH_INVITE_EXPIRED is "bad_invitation", CREATE_MATCH_INVITE_FULL_TEAM is
        /// "team_full" and MATCHMAKING_ALREADY_IN_MATCHMAKING is "already_matchmaking", so search
        /// by value when tracing a received error.
        /// </summary>
        public class NetworkError
        {
            public const string OVER_TEAM_CAPACITY = "over_team_capacity";
            public const string OVER_CAPACITY = "over_capacity";
            public const string BAD_CHALLENGE = "bad_challenge";
            public const string CHALLENGE_CANCELED = "challenge_canceled";
            public const string CHALLENGE_STARTED = "challenge_started";
            public const string CREATE_MATCH_INVITE_EXPIRED = "bad_invitation";
            public const string CREATE_MATCH_INVITE_FULL_TEAM = "team_full";
            public const string MATCHMAKING_ALREADY_IN_MATCHMAKING = "already_matchmaking";
        }

        /// <summary>
        /// The value repeats the constant name exactly.
        /// </summary>
        public class Interactive
        {
            public const string VIRTUAL_BUTTON_CLICK = "VIRTUAL_BUTTON_CLICK";
        }
        public class AppUrl
        {
            public const string DEEPLINK_DOMAIN = "game-links.example";
        }
	    /// <summary>
	    /// Joystick sensitivity runs from 25 to 175. MIN_JOYSTICK_SENSITIVITY_IN_SETTING, at 70, is
	    /// a higher lower bound that still falls inside that range.
	    /// </summary>
	    public class Setting
	    {
            public const int MIN_JOYSTICK_SENSITIVITY = 25;
            public const int MAX_JOYSTICK_SENSITIVITY = 175;
            public const int MIN_JOYSTICK_SENSITIVITY_IN_SETTING = 70;
        }
        /// <summary>
        /// Each value repeats its constant name.
        /// </summary>
        public class QRCode
        {
            public const string INVITE_FRIEND = "INVITE_FRIEND";
            public const string INVITE_CODE = "INVITE_CODE";
        }
        /// <summary>
        /// Localized popup text keyed by language code. All four dictionaries have the same five
        /// keys: en, es, pt, zh and zh-cn. A code outside these five is absent, so reading it with
        /// the indexer throws KeyNotFoundException and TryGetValue returns false. zh and zh-cn hold
        /// different character forms, so the region suffix selects a different text.
        /// </summary>
        public class InitPopLang
        {
            public static Dictionary<string, string> LangOKDatas = new Dictionary<string, string>
            {
                { "en", "OK" },
                { "es", "OK" },
                { "pt", "OK" },
                { "zh", "確認" },
                { "zh-cn", "确认" }
            };
            public static Dictionary<string, string> LangCancelDatas = new Dictionary<string, string>
            {
                { "en", "CANCEL" },
                { "es", "CANCELAR" },
                { "pt", "CANCELAR" },
                { "zh", "取消" },
                { "zh-cn", "取消" }
            };
            public static Dictionary<string, string> LangTitleDatas = new Dictionary<string, string>
            {
                { "en", "PERMISSION REQUEST" },
                { "es", "SOLICITUD DE PERMISO" },
                { "pt", "PEDIDO DE PERMISSÃO" },
                { "zh", "許可請求" },
                { "zh-cn", "许可请求" }
            };
            /// <summary>
            /// Each text contains \n, an escaped newline, so where the line breaks is set inside
            /// the strings and is not left to layout. The zh and zh-cn texts have no \n.
            /// </summary>
            public static Dictionary<string, string> LangContentDatas = new Dictionary<string, string>
            {
                { "en", "Denying WRITE_EXTERNAL_STORAGE may cause the game to stop working.\nDo you want to request these permissions again?" },
                { "es", "Denegar el acceso a WRITE_EXTERNAL_STORAGE puede hacer que el juego deje de funcionar.\n¿Desea solicitar estos permisos nuevamente?" },
                { "pt", "Denegar o acesso a WRITE_EXTERNAL_STORAGE pode fazer com que o jogo pare de funcionar.\nVocê deseja solicitar essas permissões novamente?" },
                { "zh", "拒絕 WRITE_EXTERNAL_STORAGE 許可會導致遊戲無法運作。您要再次提出請求嗎？" },
                { "zh-cn", "拒绝 WRITE_EXTERNAL_STORAGE 许可会导致游戏无法运作。您要再次提出请求吗？" }
            };

        }
        /// <summary>
        /// Uses the same five language keys as InitPopLang. It has SETTINGS where InitPopLang has
        /// OK. Its cancel and title texts repeat InitPopLang's, but they are separate dictionary
        /// objects, so an edit to one copy does not reach the other.
        /// </summary>
        public class SystemPermissionLang
        {
            public static Dictionary<string, string> LangCancelDatas = new Dictionary<string, string>
            {
                { "en", "CANCEL" },
                { "es", "CANCELAR" },
                { "pt", "CANCELAR" },
                { "zh", "取消" },
                { "zh-cn", "取消" }
            };
            public static Dictionary<string, string> LangSettingDatas = new Dictionary<string, string>
            {
                { "en", "SETTINGS" },
                { "es", "AJUSTES" },
                { "pt", "CONFIGURAÇÕES" },
                { "zh", "設置" },
                { "zh-cn", "设置" }
            };
            public static Dictionary<string, string> LangTitleDatas = new Dictionary<string, string>
            {
                { "en", "PERMISSION REQUEST" },
                { "es", "SOLICITUD DE PERMISO" },
                { "pt", "PEDIDO DE PERMISSÃO" },
                { "zh", "許可請求" },
                { "zh-cn", "许可请求" }
            };
            public static Dictionary<string, string> LangContentDatas = new Dictionary<string, string>
            {
                { "en", "You have forcefully denied some of the required permissions for this action. Please open settings, go to permissions and allow them." },
                { "es", "Has negado por la fuerza algunos de los permisos necesarios para esta acción. Abra la configuración, vaya a permisos y permítales." },
                { "pt", "Você negou vigorosamente algumas das permissões necessárias para essa ação. Abra as configurações, vá às permissões e permita-as." },
                { "zh", "您強制性地拒絕了此操作所需的一些權限。 請打開設置，進入權限並允許他們。" },
                { "zh-cn", "您强制性地拒绝了此操作所需的一些权限。 请打开设置，进入权限并允许他们。" }
            };
        }
        /// <summary>
        /// Colors built from 0 to 255 channel values divided by 255.0f. Because the divisor is a
        /// float this is float division, which gives UnityEngine.Color's 0 to 1 range; the
        /// three-argument constructor sets alpha to 1. Example: 69 / 255.0f is about 0.271.
        /// </summary>
        public class TextColor
        {
            public static UnityEngine.Color SKILL_CARD_COLOR = new UnityEngine.Color(69 / 255.0f, 252 / 255.0f, 229 / 255.0f);
            /// <summary>
            /// Given directly in 0 to 1 form: pure blue.
            /// </summary>
            public static UnityEngine.Color SKILL_CARD_OUTLINE_COLOR = new UnityEngine.Color(0, 0, 1);
            public static UnityEngine.Color CURRENCY_COLOR = new UnityEngine.Color(255/255.0f, 255/255.0f, 172/255.0f);
            public static UnityEngine.Color CURRENCY_OUTLINE_COLOR = new UnityEngine.Color(59 /255.0f, 0 /255.0f, 0/255.0f);
            public static UnityEngine.Color SKIN_COLOR = new UnityEngine.Color(255 /255.0f, 116/255.0f, 255 / 255.0f);
            public static UnityEngine.Color SKIN_OUTLINE_COLOR = new UnityEngine.Color(39 /255.0f, 0/255.0f, 79 /255.0f);
            public static UnityEngine.Color VEHICLE_COLOR = new UnityEngine.Color(255 /255.0f, 116/255.0f, 6 /255.0f);
            public static UnityEngine.Color RARITY_COMMON_COLOR = new UnityEngine.Color(54 /255.0f, 255/255.0f, 6 /255.0f);
            public static UnityEngine.Color RARITY_RARE_COLOR = new UnityEngine.Color(22 /255.0f, 225/255.0f, 255/255.0f);
            public static UnityEngine.Color RARITY_EPIC_COLOR = new UnityEngine.Color(239/255.0f, 135/255.0f, 255/255.0f);
            public static UnityEngine.Color RARITY_LEGENDARY_COLOR = new UnityEngine.Color(255/255.0f, 140 /255.0f, 0/255.0f);
            public static UnityEngine.Color RARITY_MYTHIC_COLOR = new UnityEngine.Color(255/255.0f, 255/255.0f, 91/255.0f);
            /// <summary>
            /// Passes 1 directly for red, which equals 255 / 255.0f.
            /// </summary>
            public static UnityEngine.Color CHEST_GOLD_COLOR = new UnityEngine.Color(1, 251 / 255.0f, 0 / 255.0f);
            /// <summary>
            /// Has the same channels as RARITY_MYTHIC_COLOR, and CHEST_DIAMOND_COLOR matches
            /// SKILL_CARD_COLOR. These are separate fields, so changing one leaves its twin as it
            /// was.
            /// </summary>
            public static UnityEngine.Color CHEST_PLATIUM_COLOR = new UnityEngine.Color(255 / 255.0f, 255 / 255.0f, 91 / 255.0f);
            public static UnityEngine.Color CHEST_DIAMOND_COLOR = new UnityEngine.Color(69 / 255.0f, 252 / 255.0f, 229/ 255.0f);
        }
        /// <summary>
        /// Ranks numbered 1 to 7 in listed order, from GreatMaster 1 down to Bronze 7, so a smaller
        /// number belongs to a rank listed higher.
        /// </summary>
        public class Ranked
        {
            public const int GreatMaster = 1;
            public const int Master = 2;
            public const int Diamond = 3;
            public const int Platinum = 4;
            public const int Gold = 5;
            public const int Sliver = 6;
            public const int Bronze = 7;

        }
        /// <summary>
        /// Implicit values: Hard is 0 and Soft is 1. The enum stands apart from the CurrencyType
        /// strings, which also list a third parts currency.
        /// </summary>
        public enum Currency
        {
            Hard,
            Soft,
        }
    }
}
}
/// <summary>
/// Declared outside both namespaces, so it is reached as CurrentBundleVersion from anywhere. The
/// numbers agree: version 1009069 equals major * 1000000 + minor * 1000 + build = 1000000 + 1000 +
/// 8069, and versionLong is versionShort followed by buildNumber in parentheses. Each field is
/// written separately, so a change to one part has to be repeated in the others.
/// </summary>
public static class CurrentBundleVersion
{
    public static readonly string versionLong = "1.1.8069 (6305)";
    public static readonly string versionShort = "1.1.8069";
    public static readonly int version = 1009069;
    public static readonly int major = 1;
    public static readonly int minor = 1;
    public static readonly int build = 8069;
    public static readonly int buildNumber = 6305;
}
