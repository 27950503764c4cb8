/*
 * Shows the lobby roster of a networked match as two teams of three text slots. Each room-state
 * update first resets every slot to a grey empty entry. It then fills slots per team in arrival
 * order, with the player's id and a marker for the local player or an AI. It also logs the
 * estimated remaining time when one is given. A game-reset event clears the slots the same way,
 * and a show event toggles the popup.
 */
using System.Collections.Generic;
using TMPro;
using ELNONEX.Event;
using ri.MainGame;
using ELNONEX.Utils;
using ELNONEX.Networking.Messages;

namespace ELNONEX.UI
{
    public class BulletNetworkRoomStateUI : ScreenBase
    {
        public class Member
        {
            public TextMeshProUGUI textPlayer;
            /// <summary>
            /// Player id of the slot's occupant, 0 after a reset.
            /// </summary>
            public int connectionID;
        }
        public class Team
        {
            public TeamType teamType;

            public int numMembers;
            public List<Member> members = new List<Member>();
        }

        GameEventListener eventListener;

        List<Team> teams;

        /// <summary>
        /// Slot count per team; the prefab needs children named 1 to 3 under each team's Members
        /// path.
        /// </summary>
        const int PLAYER_NUM_PER_TEAM = 3;

        public BulletNetworkRoomStateUI(bool isPopup)
        {
            LoadScreen("UI/BulletNetworkRoomStateUI", CanvasType.Popup, false, "ui_prefabs");

            InitEventListener();


            // Red is added at index 0 and Blue at index 1. HandleUpdateState indexes this list by
            // the numeric value of the team type, so this order must match the enum.
            this.teams = new List<Team>();
            this.teams.Add(new Team()
            {
                teamType = TeamType.Red,
            });
            this.teams.Add(new Team()
            {
                teamType = TeamType.Blue,
            });

            for (int i = 0; i < PLAYER_NUM_PER_TEAM; i++)
            {
                // Slot i reads the child named i + 1, so slot 0 is member 1.
                this.teams[0].members.Add(new Member()
                {
                    textPlayer = GameObjectUtils.GetChildComponentByPath<TextMeshProUGUI>(Root, "TextTeamRed/Members/" + (i + 1)),
                });
            }
            for (int i = 0; i < PLAYER_NUM_PER_TEAM; i++)
            {
                this.teams[1].members.Add(new Member()
                {
                    textPlayer = GameObjectUtils.GetChildComponentByPath<TextMeshProUGUI>(Root, "TextTeamBlue/Members/" + (i + 1)),
                });
            }
        }

        public override void Destroy()
        {
            if (this.eventListener != null)
            {
                this.eventListener.Destroy();
                this.eventListener = null;
            }

            base.Destroy();
        }

        void InitEventListener()
        {
            this.eventListener = new GameEventListener();
            this.eventListener.ListenForEvent(EGameEvents.Bullet_NetworkRoomState_Show, this.HandleShow);
            this.eventListener.ListenForEvent(EGameEvents.Bullet_NetworkRoomState_UpdateState, this.HandleUpdateState);
            this.eventListener.ListenForEvent(EGameEvents.MainGame_GameReset, this.HandleGameReset);
        }

        /// <summary>
        /// Covers every slot of both teams, so a later update never leaves a stale name behind.
        /// </summary>
        void Reset()
        {
            int num = this.teams[0].members.Count;
            Member member = null;
            for (int i = 0; i < num; i++)
            {
                member = this.teams[0].members[i];
                member.connectionID = 0;
                member.textPlayer.text = string.Format("empty");
                // Dimmed grey marks an empty slot; filled slots switch to white.
                member.textPlayer.color = new UnityEngine.Color(0.5882353f, 0.5882353f, 0.5882353f);
            }
            num = this.teams[1].members.Count;
            for (int i = 0; i < num; i++)
            {
                member = this.teams[1].members[i];
                member.connectionID = 0;
                member.textPlayer.text = string.Format("empty");
                member.textPlayer.color = new UnityEngine.Color(0.5882353f, 0.5882353f, 0.5882353f);
            }
        }

        EventResult HandleShow(object eventData)
        {
            this.Visible = (bool)eventData;
            return null;
        }

        EventResult HandleUpdateState(object eventData)
        {
            RoomState.Data data = (RoomState.Data)eventData;

            // Clearing first means each update rebuilds the whole roster from the message alone.
            Reset();

            int red = 0;
            int blue = 0;

            Member member = null;
            int nNum = data.players.Length;
            for (int i = 0; i < nNum; i++)
            {
                RoomState.PlayerData player = data.players[i];
                if (player.teamType == TeamType.Red)
                {
                    // Separate counters fill each team from slot 0. Players arriving as Red, Blue,
                    // Red land in red slots 0 and 1 and blue slot 0. A team is expected to hold at
                    // most three players, the number of slots.
                    member = teams[(int)player.teamType].members[red++];
                }
                else
                {
                    // Any team other than Red uses the blue counter, while the list index still
                    // comes from the type value.
                    member = teams[(int)player.teamType].members[blue++];
                }
                member.connectionID = player.playerId;
                member.textPlayer.text = string.Format("{0} joined.", player.playerId);
                // The local player is marked as such; any other id of 10 or more is labelled as
                // AI.
                if (player.playerId == Services.Get<NetworkDataManager>().PlayerId)
                {
                    member.textPlayer.text += " *ME*";
                }
                else if (player.playerId >= 10)
                {
                    member.textPlayer.text += " (AI)";
                }
                member.textPlayer.color = UnityEngine.Color.white;
            }
            // A remaining time of -1 is not logged.
            if (data.remainingTime != -1)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.Network_Log, new GameEventTypes.NetworkLog()
                {
                    isInfo = true,
                    type = UnityEngine.LogType.Log,
                    msg = string.Format("ESTIMATED TIME REMAINING : {0}", data.remainingTime),
                });
            }

            return null;
        }

        EventResult HandleGameReset(object eventData)
        {
            Reset();
            return null;
        }
    }
}
