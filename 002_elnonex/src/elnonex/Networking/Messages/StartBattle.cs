/*
 * Carries the start-of-match message over LiteNetLib. Write puts the StartBattle code, then four
 * ints for the arena ids, round time and countdown time, then a one-byte player count and each
 * player field by field. Read takes the fields back in that same order, starting after the code.
 * Neither method carries ballPhysicsSettings, so a Data that comes from Read leaves it at its
 * default.
 */
using LiteNetLib.Utils;
using ELNONEX.RB.Data;
using ri.MainGame;

namespace ELNONEX.Networking.Messages
{
    /// <summary>
    /// Everything a client needs to load the match the server starts: the arena (and the one it
    /// is dressed as), round and countdown time, and each player with the car and parts they
    /// drive. Single-player matches fill the same data locally.
    /// </summary>
    public class StartBattle
    {
        public StartBattle()
        {
        }

        /// <summary>
        /// One car of the match; its fields go on the wire in declaration order, from id to
        /// skillCards.
        /// </summary>
        public struct PlayerData
        {
            public byte id;
            /// <summary>
            /// Sent as an int and cast back on Read, so the number survives even when no TeamType
            /// has that value.
            /// </summary>
            public TeamType teamType;
            public string name;
            /// <summary>
            /// 0 for an AI car.
            /// </summary>
            public long userId;
            public int selectedCarId;
            public int selectedBoostId;
            public int selectedCarLevel;
            public string selectedTrailSku;
            public string selectedTopperSku;
            public string selectedWheelSku;
            /// <summary>
            /// Write sends a null here as no cards, and Read always gives an array, empty when
            /// there are none.
            /// </summary>
            public PlayerInfo.SkillCardData[] skillCards;
        }

        public class Data
        {
            public int stadiumId;
            public int stadiumResId;
            public int roundTimeInSec;
            public int countdownTimeInSec;
            /// <summary>
            /// Read always sets a fresh array sized by the count, so players is never null after
            /// Read. A null set by hand is written as zero players.
            /// </summary>
            public PlayerData[] players = new PlayerData[0];
            /// <summary>
            /// Ball physics for a single-player match; a server match uses the server's.
            /// </summary>
            public BallPhysicsSettings ballPhysicsSettings;

            public void SetBallPhysicsSettings(BallPhysicsSettings settings)
            {
                ballPhysicsSettings = settings;
            }

            public void SetCountdownTimeInSec(int seconds)
            {
                countdownTimeInSec = seconds;
            }

            public override string ToString()
            {
                return string.Format("[stadiumId: {0}, stadiumResId: {1}, roundTimeInSec: {2}, countdownTimeInSec: {3}, players: {4}]",
                    stadiumId, stadiumResId, roundTimeInSec, countdownTimeInSec, players == null ? 0 : players.Length);
            }
        }

        /// <summary>
        /// The length int lets GetString tell an empty string from text: "Ace" goes out as 3
        /// followed by the text, while null or "" goes out as 0 alone.
        /// </summary>
        private static void PutString(NetDataWriter dw, string value)
        {
            value = value ?? string.Empty;
            dw.Put(value.Length);
            // An empty string is its length alone, as GetString reads it.
            if (value.Length > 0)
            {
                dw.Put(value, PlayerInfo.MAX_NAME_LENGTH);
            }
        }

        /// <summary>
        /// Reads what PutString wrote: a length of 0 returns the empty string and reads nothing
        /// more, and any other length reads the text bounded by PlayerInfo.MAX_NAME_LENGTH. The
        /// int's exact value is used only for this test, and a null that was written comes back as
        /// an empty string.
        /// </summary>
        private static string GetString(NetDataReader dr)
        {
            int length = dr.GetInt();
            return length == 0 ? string.Empty : dr.GetString(PlayerInfo.MAX_NAME_LENGTH);
        }

        public static void Write(NetDataWriter dw, Data data)
        {
            // The message code comes first so the receiver can pick this reader; Read does not
            // read it back.
            dw.Put(Types.StartBattle);
            dw.Put(data.stadiumId);
            dw.Put(data.stadiumResId);
            dw.Put(data.roundTimeInSec);
            dw.Put(data.countdownTimeInSec);
            int count = data.players == null ? 0 : data.players.Length;
            // The count is one byte, so the wire holds at most 255 players.
            dw.Put((byte)count);
            for (int i = 0; i < count; i++)
            {
                PlayerData player = data.players[i];
                dw.Put(player.id);
                dw.Put((int)player.teamType);
                PutString(dw, player.name);
                dw.Put(player.userId);
                dw.Put(player.selectedCarId);
                dw.Put(player.selectedBoostId);
                dw.Put(player.selectedCarLevel);
                PutString(dw, player.selectedTrailSku);
                PutString(dw, player.selectedTopperSku);
                PutString(dw, player.selectedWheelSku);
                int cards = player.skillCards == null ? 0 : player.skillCards.Length;
                // Each card follows as two ushorts, type then level, which Read casts back to the
                // card type and level.
                dw.Put((byte)cards);
                for (int j = 0; j < cards; j++)
                {
                    dw.Put((ushort)player.skillCards[j].Type);
                    dw.Put((ushort)player.skillCards[j].Level);
                }
            }
        }

        public static Data Read(NetDataReader dr)
        {
            var data = new Data();
            data.stadiumId = dr.GetInt();
            data.stadiumResId = dr.GetInt();
            data.roundTimeInSec = dr.GetInt();
            data.countdownTimeInSec = dr.GetInt();
            // This must follow the four ints exactly as Write put them; any change of field order
            // or size here needs the same change in Write.
            int count = dr.GetByte();
            data.players = new PlayerData[count];
            for (int i = 0; i < count; i++)
            {
                data.players[i].id = dr.GetByte();
                data.players[i].teamType = (TeamType)dr.GetInt();
                data.players[i].name = GetString(dr);
                data.players[i].userId = dr.GetLong();
                data.players[i].selectedCarId = dr.GetInt();
                data.players[i].selectedBoostId = dr.GetInt();
                data.players[i].selectedCarLevel = dr.GetInt();
                data.players[i].selectedTrailSku = GetString(dr);
                data.players[i].selectedTopperSku = GetString(dr);
                data.players[i].selectedWheelSku = GetString(dr);
                int cards = dr.GetByte();
                data.players[i].skillCards = new PlayerInfo.SkillCardData[cards];
                for (int j = 0; j < cards; j++)
                {
                    data.players[i].skillCards[j].Type = (SkillCardService.SkillCardsType)dr.GetUShort();
                    data.players[i].skillCards[j].Level = dr.GetUShort();
                }
            }
            return data;
        }
    }
}
