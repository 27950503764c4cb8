/*
 * Declares the payload objects passed with game, network, chat, news-center and lobby events, and
 * the string keys those events are raised under. Most payloads are plain field holders. Each
 * news-center request subclass sets its request type in its constructor and overrides
 * IsSameRequest to match another request of the same class by a single key. GroupMatchPlayerData
 * filters the local player out of its lists through the PlayerManager service. GameEvents and
 * LobbyEvents hold constant event keys, and some of those keys are built at compile time by
 * joining a class prefix to a name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ri.MainGame;
using ELNONEX;
using Challenge = ELNONEX.Challenge;

/// <summary>
/// Serves only as a container for payload types and holds no state of its own.
/// </summary>
public class GameEventTypes
{
    public class MultiplayerDebugButtonClickedData
    {
        public string name;
        public int value;
    }

    public class MultiplayerFakeBallsData {
        public Vector3 serverPos;
        public Vector3 clientPos;
    }

    public class AddBallForceData
    {
        public int playerId;
        public Vector3 force;
    }

    public class NetworkPlayerJoined
    {
        public TeamType teamType;
        public int connectionID;
    }

    public class DebugCollect
    {
        public string key;
        public string log;
    }

    public class BulletSetDebugInfo
    {
        public string key;
        public string value;
    }

    /// <summary>
    /// Snapshot of one vehicle's rigid-body state (position, rotation, linear and angular
    /// velocity), tagged with its vehicle type and a serial number.
    /// </summary>
    public class BulletSimulateRecord
    {
        public BulletVehicleRecordSimulate.VehicleType vehicleType;
        public int serialNum;
        public Vector3 pos;
        public Quaternion rotate;
        public Vector3 velocity;
        public Vector3 angularVelocity;
    }

    public class ResetScoreBoard
    {
        public int gameTime;
    }

    public class ChatMessage
    {
        /// <summary>
        /// Every string field starts empty and every id or time starts at zero, so a receiver sees
        /// no null text unless a sender assigns null explicitly.
        /// </summary>
        public string channelId = string.Empty;
        public long userId = 0;
        public long messegeID = 0;
        public string message = string.Empty;
        public long createdTime = 0;
        public long challengeId = 0;
        public string playerName = string.Empty;

        /// <summary>
        /// The chat service's name for the channel, the same value as channelId.
        /// </summary>
        public string channelName { get { return channelId; } set { channelId = value; } }
    }

    /// <summary>
    /// A member joined or left a group chat channel, or the local user was added to a new one.
    /// </summary>
    public class GroupChannelMemberJoined
    {
        public SendBird.GroupChannel groupChannel;
        public SendBird.User user;
    }

    /// <summary>
    /// Texts and button callbacks of a two-button dialog.
    /// </summary>
    public class ShowTwoButtonsDialogUIData
    {
        public class ButtonData
        {
            public string Text;
            /// <summary>
            /// The delegate type comes from PopupManager, so the dialog invokes it with whatever
            /// arguments that type defines.
            /// </summary>
            public PopupManager.OnBtnClickCallback OnClickedCallback;
        }

        public string Title;
        public string Body;
        public ButtonData ButtonLeft;
        public ButtonData ButtonRight;
    }

    public class NetworkLog {
        public bool isInfo;
        public LogType type;
        public string msg;
    }

    public class RobotManagerStart {
        public int numClients = 1;
        public string serverAddr = "127.0.0.1";
    }

    public class RobotClientConnected {
        public int clientId;
        public int matchId;
    }

    public class ChatMessageHeightChanged
    {
        public long messageId;
        public float changedHeight;
    }

    public class JoinChallengeMatch
    {
        public int arenaId;
        public string address;   
        public int port;
        public string connectionKey;
        /// <summary>
        /// Defaults to false, so only the side that sets it explicitly is marked as the inviter.
        /// </summary>
        public bool isInviter = false;
    }

    /// <summary>
    /// Base for news-center entries: each subclass sets type in its constructor and overrides
    /// IsSameRequest with its own identity key.
    /// </summary>
    public class NewsCenterRequestBase
    {
        //clang-format off
        public string            text = string.Empty;
        /// <summary>
        /// Not assigned here, so a plain base instance keeps the enum's default value until a
        /// subclass constructor sets it.
        /// </summary>
        public NewsCenterServices.RequestType type;
        public bool show = false;
        public long rejectTime;
        //clang-format on

        public Challenge.Player[] members = null;
        public int               teamSize = 0;

        /// <summary>
        /// 如果 type相同的情况下，请求参数也对的上，就是类同
        /// </summary>
        /// <returns><c>true</c>, if same request was ised, <c>false</c> otherwise.</returns>
        /// <param name="compareRequest">Compare request.</param>
        public virtual bool IsSameRequest(NewsCenterRequestBase compareRequest)
        {
            // Returns false unconditionally, so a base-type request never matches anything, itself
            // included; duplicate detection exists only in the overriding subclasses.
            return false;
        }
    }

    public class ChallengeSetupInvitationUI : NewsCenterRequestBase
    {
        public long challengeId;
        public ChallengeSetupInvitationUI()
        {
            type = NewsCenterServices.RequestType.CHANLLENGE;
        }

        public override bool IsSameRequest(NewsCenterRequestBase compareRequest)
        {
            // A null compareRequest fails the is test and returns false instead of throwing; an
            // instance of a class derived from this one would still pass.
            if (!(compareRequest is ChallengeSetupInvitationUI)) { return false; }

            ChallengeSetupInvitationUI request = (ChallengeSetupInvitationUI)compareRequest;

            // Identity is challengeId alone: two invitations both carrying challengeId 42 but
            // different text, members or show values count as the same request.
            return (request.challengeId == challengeId);
        }
    }

    public class FriendRequest : NewsCenterRequestBase
    {
        public long userID;
        public FriendRequest()
        {
            type = NewsCenterServices.RequestType.FRIEND;
        }

        public override bool IsSameRequest(NewsCenterRequestBase compareRequest)
        {
            // Same pattern as the challenge invitation, with a request of any other class rejected
            // before the cast.
            if (!(compareRequest is FriendRequest)) { return false; }

            FriendRequest request = (FriendRequest)compareRequest;

            // Only userID decides the match, so a second request from the same user matches the
            // first even if its text differs.
            return (request.userID == userID);
        }
    }

    public class MatchRoomInvitationUI : NewsCenterRequestBase
    {        
        public string matchKey = string.Empty;
        public MatchRoomInvitationUI()
        {
            type = NewsCenterServices.RequestType.INVITE_JOIN_ROOM;
        }

        public override bool IsSameRequest(NewsCenterRequestBase compareRequest)
        {
            if (!(compareRequest is MatchRoomInvitationUI)) { return false; }

            MatchRoomInvitationUI request = (MatchRoomInvitationUI)compareRequest;

            // string.Equals here is an ordinal, case-sensitive comparison; because matchKey
            // defaults to empty, two invitations whose keys were never set match each other.
            return request.matchKey.Equals(matchKey);
        }
    }

    public class MatchRoomChallengeUI : NewsCenterRequestBase
    {
        public string matchKey = string.Empty;
        public MatchRoomChallengeUI()
        {
            type = NewsCenterServices.RequestType.MATCH_ROOM_CHALLENGE;
        }

        public override bool IsSameRequest(NewsCenterRequestBase compareRequest)
        {
            // These two room classes are unrelated siblings, so an invitation and a challenge
            // carrying the same matchKey never match each other.
            if (!(compareRequest is MatchRoomChallengeUI)) { return false; }

            MatchRoomChallengeUI request = (MatchRoomChallengeUI)compareRequest;

            return request.matchKey.Equals(matchKey);
        }
    }

    public class NewsCenterTextBase
    {
        //clang-format off
        public string title = string.Empty;
        public string text = string.Empty;
        /// <summary>
        /// Defaults to 1.
        /// </summary>
        public int showNum = 1;
        //clang-format on
    }

    public class PlayerListItemToggleValueChanged {
        public string userId = string.Empty;
        public bool ticked = false;
    }

    /// <summary>
    /// Both player lists start as empty lists rather than null, so the two getters can loop over
    /// them without a null check.
    /// </summary>
    public class GroupMatchPlayerData {
        public List<Challenge.Player> players = new List<Challenge.Player>();
        public int                    teamSize = 0;
        public bool isOpenChallenge = false;
        public bool isRematchCareerMode = false;
        public List<Challenge.Player> quickFriendMatchPlayers = new List<Challenge.Player>();
        public string quickFriendsMatchChannelName = string.Empty;
        public string quickFriendsMatchTeamSizeText = string.Empty;

        /// <summary>
        /// Fetches the local player's UserId through the service locator on every call, then copies
        /// every entry whose userId differs into a new list in the original order, leaving players
        /// unchanged. For example, ids [5, 9, 12] with local id 9 give [5, 12]; if the local id is
        /// absent, the result is a full copy, and an empty list gives an empty list.
        /// </summary>
        public List<Challenge.Player> GetOtherPlayers() {
            long playerId = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().UserId;
            List<Challenge.Player> compareList = new List<Challenge.Player>();
            for (int i = 0; i < players.Count; i++) {
                if (players[i].userId != playerId) { compareList.Add(players[i]); }            
            }
            return compareList;
        }

        /// <summary>
        /// Same filter applied to quickFriendMatchPlayers; every entry carrying the local id is
        /// dropped, duplicates included.
        /// </summary>
        public List<Challenge.Player> GetQuickFriendMatchPlayers() {
            long playerId = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().UserId;
            List<Challenge.Player> compareList = new List<Challenge.Player>();
            for (int i = 0; i < quickFriendMatchPlayers.Count; i++) {
                if (quickFriendMatchPlayers[i].userId != playerId) { compareList.Add(quickFriendMatchPlayers[i]); }
            }
            return compareList;
        }
    }

    public class FriendShowTextStatus
    {
        public bool show = false;
        public string text = string.Empty;
    }

    public class MatchInfoEventData
    {
        /// <summary>
        /// Pairs the LiteNetLib peer with the custom-match setup data that goes with it.
        /// </summary>
        public LiteNetLib.NetPeer peer;
        public ELNONEX.Networking.Messages.SetUpCustomMatch.Data data;
    }

    public class ChatNotificationsData
    {
        public int notificationCount;
        public string channelID = string.Empty;
    }

    public class QuickFriendsMatchData
    {
        public long creatorId = 0;
        public string creatorName = string.Empty;
        public string channlID = string.Empty;
        public string teamsizeText = string.Empty;
        public long challengeID = 0;
    }

    /// <summary>
    /// A struct, so each assignment or event dispatch copies both fields.
    /// </summary>
    public struct FriendInviteData
    {
        public long userId;
        public string userName;
    }

    public class MuteClickedData
    {
        public long userId = 0;
        public bool mute = false;
    }

    public class RewardShowUIData
    {
        public bool show = false;
        public string title = string.Empty;

        /// <summary>
        /// Left null by default, so a sender must assign a Content instance before receivers read
        /// type or amount.
        /// </summary>
        public Content data;
        public class Content
        {
            public ELNONEX.RB.Consts.Currency type;
            public int amount;
        }
    }

    public class CollsionCarData
    {
        public BulletVehicle collisionSourceObj;
        public BulletVehicle collsionDestObj;
    }

    public class StartCareerModeData
    {
        public int careerId;
        public int countryId;
    }

    public class CarRepairClickData
    {
        public bool isToggleOn;
        public float posY;
    }

    public class ToggleActionDataObject {
        public bool isOn;
        /// <summary>
        /// Typed as object, so receivers must cast eventData to the type the sender used.
        /// </summary>
        public object eventData;
    }

    public class EventDropData
    {
        /// <summary>
        /// Both ends are typed as object, and receivers cast them to the types the drag source and
        /// drop target use.
        /// </summary>
        public object ScrData;
        public object DestData;
    }

    public class EventStartMactchMakingData
    {
        public NetworkDataManager.MatchMakingType Type;
        public StadiumResData StadiumResData;
        /// <summary>
        /// Only Mode has a default, GameMode.Normal; Type and StadiumResData keep their language
        /// defaults unless the sender sets them.
        /// </summary>
        public GameMode Mode = GameMode.Normal;
    }

    public class EventPlayerDisconnectData
    {
        /// <summary>
        /// Carries both a long userId and a byte playerId, so receivers can key on either one.
        /// </summary>
        public long userId;
        public byte playerId;
    }

    public class ChallengePlayerTeamChangedData
    {
        public long userId;
        public string team;
    }

    public class ChallengeStartedData
    {
        public string matchKey;

        public string host;
        public int    port;
    }

    /// <summary>
    /// A value type holding two byte player ids, copied on each pass.
    /// </summary>
    public struct ServerVehicleCrashData
    {
        public byte playerId;
        public byte crashPlayerId;
    }

    public class ChallengeTeamBotsUpdatedData
    {
        public int teamRedBots;
        public int teamBlueBots;
    }

    public class ChallengeReadyStateUpdatedData
    {
        public long userId;
        public bool ready;
    }

    public class ArenaColliderVisible
    {
        public TeamType Team;
        public bool Visible;
    }

    /// <summary>
    /// A struct whose string[] field is a reference, so copies of one UserStatusChanged share the
    /// same badgeAchievement array.
    /// </summary>
    public struct UserStatusChanged {
      public long userId;
      public ELNONEX.Service.OnlineStatusChecker.UserStatus status;
      public bool canBeChallenged;
      public string matchmakingRegion;
      public string[] badgeAchievement;
    }
}
/// <summary>
/// Holds the main-game payload classes and the string keys for in-match, menu, sign-in and purchase
/// events.
/// </summary>
public class GameEvents
{
    public class EventJoyStickMoveData
    {
        public Vector2 DeltaMove;
    }
    public class EventGoalData
    {
        public TeamType GoalTeam;
        public int EarnScore;
        public Vector3 ExplosionPosition;
        public bool m_IsLongGoal = false;
        public TeamType m_HitCarTeam;
        public BulletVehicle bashInVehicle;
        public byte hitCarPlayerId;
        /// <summary>
        /// Leaves every field at its default; m_IsLongGoal stays false and bashInVehicle stays
        /// null.
        /// </summary>
        public EventGoalData() {

        }
        /// <summary>
        /// Builds a goal event from a network goal message by copying four of its fields and
        /// forcing m_IsLongGoal to false, while m_HitCarTeam and bashInVehicle keep their defaults.
        /// </summary>
        public EventGoalData(ELNONEX.Networking.Messages.SyncGoal.Data sgd) {
            GoalTeam = sgd.GoalTeam;
            EarnScore = sgd.EarnScore;
            ExplosionPosition = sgd.ExplosionPosition;
            m_IsLongGoal = false;
            hitCarPlayerId = sgd.hitCarPlayerId;
        }
    }

    public class EventCreateCarData
    {
        public GameObject carObj;
    }

    public class EventCameraShakeData
    {
        public Vector3 Amount;
        public float Time;
    }

    /// <summary>
    /// Has no trailing separator, so GOOGLEPLAY_SIGN_IN evaluates to
    /// "GAMEEVENTSGOOGLEPLAY_SIGN_IN".
    /// </summary>
    public const string PREFIX = "GAMEEVENTS";

    // JoyStric
    public const string EVENT_VIRTUAL_JOYSTICK_BOOST = "EVENT_VIRTUAL_JOYSTICK_BOOST";
    public const string EVENT_VIRTUAL_JOYSTICK_JUMP = "EVENT_VIRTUAL_JOYSTICK_JUMP";
    public const string EVENT_VIRTUAL_JOYSTICK_CAMERA = "EVENT_VIRTUAL_JOYSTICK_CAMERA";
    public const string EVENT_VIRTUAL_JOYSTICK_FORWARD = "EVENT_VIRTUAL_JOYSTICK_FORWARD";
    public const string EVENT_VIRTUAL_JOYSTICK_BACKWARD = "EVENT_VIRTUAL_JOYSTICK_BACKWARD";
    public const string EVENT_VIRTUAL_JOYSTICK_GOAL = "EVENT_VIRTUAL_JOYSTICK_GOAL";
    public const string EVENT_VIRTUAL_JOYSTICK_AIM = "EVENT_VIRTUAL_JOYSTICK_AIM";
    public const string EVENT_VIRTUAL_JOYSTICK_THUMB_ENTER = "EVENT_VIRTUAL_JOYSTICK_THUMB_ENTER";
    public const string EVENT_VIRTUAL_JOYSTICK_THUMB_EXIT = "EVENT_VIRTUAL_JOYSTICK_THUMB_EXIT";
    public const string EVENT_VIRTUAL_JOYSTICK_BREAK = "EVENT_VIRTUAL_JOYSTICK_BREAK";
    public const string EVENT_VIRTUAL_JOYSTICK_MOVE = "EVENT_VIRTUAL_JOYSTICK_MOVE";
    public const string EVENT_VIRTUAL_JOYSTICK_RESET = "EVENT_VIRTUAL_JOYSTICK_RESET";

    /// <summary>
    /// The unprefixed keys in this class have values spelled the same as their constant names.
    /// </summary>
    public const string EVENT_GOAL = "EVENT_GOAL";
    public const string EVENT_CREATE_CAR = "EVENT_CREATE_CAR";

    // PauseMenuUI
    public const string EVENT_PAUSE_CLICK = "EVENT_PAUSE_CLICK";
    public const string EVENT_JOYSTICK_SWITCH_CLICK = "EVENT_JOYSTICK_SWITCH_CLICK";
    public const string EVENT_CONTINUE_CLICK = "EVENT_CONTINUE_CLICK";
    public const string EVENT_EXIT_CLICK = "EVENT_EXIT_CLICK";

    // GameOverScreen
    public const string EVENT_GAME_OVER = "EVENT_GAME_OVER";
    public const string EVENT_PLAY_AGAIN = "EVENT_PLAY_AGAIN";
    public const string EVENT_BACK_TO_LOBBY = "EVENT_BACK_TO_LOBBY";
    public const string EVENT_COUNTDOWN_STARTED = "EVENT_COUNTDOWN_STARTED";
    public const string EVENT_COUNTDOWN_OVER = "EVENT_COUNTDOWN_OVER";

    public const string EVENT_DEBUG_EXIT = "EVENT_DEBUG_EXIT";
    public const string EVENT_DEBUG_VALUE_CHANGE = "EVENT_DEBUG_VALUE_CHANGE";

    public const string EVENT_MATCH_VARIABLES_CHAGNED = "EVENT_MATCH_VARIABLES_CHAGNED";

    public const string EVENT_EAT_BOOST_NODE = "EVENT_EAT_BOOST_NODE";
    public const string EVENT_BOOST_VALUE_UPDATE = "EVENT_BOOST_VALUE_UPDATE";

    public const string EVENT_SEND_CAR_DATA = "EVENT_SEND_CAR_DATA";
    public const string EVENT_SEND_BALL_DATA = "EVENT_SEND_BALL_DATA";

    public const string EVENT_CAMERA_SHAKE = "EVENT_CAMERA_SHAKE";

    public const string EVENT_FIXED_UPDATE = "EVENT_FIXED_UPDATE";
    public const string EVENT_LATE_UPDATE = "EVENT_LATE_UPDATE";
    public const string EVENT_GAME_RESET = "EVENT_GAME_RESET";
    public const string EVENT_SYNC_TIME = "EVENT_SYNC_TIME";
    public const string EVENT_CLIENT_READY = "EVENT_CLIENT_READY";
    public const string EVENT_SERVER_READY = "EVENT_SERVER_READY";
    public const string EVENT_GAME_READY = "EVENT_GAME_READY";
    public const string EVENT_Network_ON_HIT_BALL = "EVENT_Network_ON_HIT_BALL";
    public const string EVENT_ON_HIT_BALL = "EVENT_ON_HIT_BALL";
    public const string EVENT_VISIBLE_LOADING_UI = "EVENT_VISIBLE_LOADING_UI";
    public const string EVENT_STATUS_MESSAGE = "EVENT_STATUS_MESSAGE";
    public const string EVENT_REPLAY_TOUCH_SCREEN = "EVENT_REPLAY_TOUCH_SCREEN";

    public const string ON_SUDDEN_DEATH_MODE_STARTED = "ON_SUDDEN_DEATH_MODE_STARTED";

    /// <summary>
    /// Written as a literal that already starts with the prefix text, so its value equals what
    /// PREFIX + "SHOW_SIMPLE_LOADING_UI" would produce.
    /// </summary>
    public const string SHOW_SIMPLE_LOADING_UI = "GAMEEVENTSSHOW_SIMPLE_LOADING_UI";
    
    /// <summary>
    /// Joining two constants is done at compile time, so these prefixed keys remain const and
    /// usable in switch cases.
    /// </summary>
    public const string GOOGLEPLAY_SIGN_IN = PREFIX + "GOOGLEPLAY_SIGN_IN";
    public const string GOOGLEPLAY_SIGN_IN_SUCCESS = PREFIX + "GOOGLEPLAY_SIGN_IN_SUCCESS";

    public const string GOOGLEPLAY_SIGN_OUT = PREFIX + "GOOGLEPLAY_SIGN_OUT";
    public const string GOOGLEPLAY_SIGN_OUT_SUCCESS = PREFIX + "GOOGLEPLAY_SIGN_OUT_SUCCESS";

    public const string IAP_PURCHASE_PRODUCT = PREFIX + "IAP_PURCHASE_PRODUCT";

    public const string TREEVIEW_NODE_FOLD_CHANGED = PREFIX + "TREEVIEW_NODE_FOLD_CHANGED";

    public const string MAINGAME_SHOW_TIME_REMAINING = PREFIX + "MAINGAME_SHOW_TIME_REMAINING";

    public const string MAINGAME_SHOW_TIME_FINAL_DOUNT_DOWN = PREFIX + "MAINGAME_SHOW_TIME_FINAL_DOUNT_DOWN";
}
/// <summary>
/// String keys and a currency payload for lobby and home-page events.
/// </summary>
public class LobbyEvents
{
    public class StructOnCurrencyChanged
    {
        public int currencyType;
        public int deltaValue;
        public int finalValue;
    }

    /// <summary>
    /// Ends with an underscore and is used by every key in this class, so ON_GARAGE_CLICKED
    /// evaluates to "LOBBYEVENTS_ON_GARAGE_CLICKED".
    /// </summary>
    public const string PREFIX = "LOBBYEVENTS_";
    
    public const string ON_ENTER_MATCH_CLICKED = PREFIX + "ON_ENTER_MATCH_CLICKED";

    // HomePageUI
    public const string REQUEST_UPDATE_HUD = PREFIX + "REQUEST_UPDATE_HUD";

    public const string ON_CURRENCY_CHANGED = PREFIX + "ON_CURRENCY_CHANGED";

    public const string ON_GARAGE_CLICKED = PREFIX + "ON_GARAGE_CLICKED";
    public const string ON_QUICK_PLAY_CLICKED = PREFIX + "ON_QUICK_PLAY_CLICKED";
    public const string ON_SHOPPING_CLICKED = PREFIX + "ON_SHOPPING_CLICKED";
    public const string ON_SETTINGS_CLICKED = PREFIX + "ON_SETTINGS_CLICKED";
    public const string ON_TABS_BACK_CLICKED = PREFIX + "ON_TABS_BACK_CLICKED";

    public const string ON_SEARCH_OPPONENT_DONE = PREFIX + "ON_SEARCH_OPPONENT_DONE";
}
