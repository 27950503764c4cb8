/*
 * Serializes per-player stat lines for the red and blue teams, red first, under one of two message
 * ids that share one layout, so a single Read decodes both. Each team is an int count followed by
 * that many fixed-order records: a name byte count and an optional name, nine ushort stats, a byte
 * player id and a long user id. readTeam checks the count against the remaining bytes before it
 * allocates anything.
 */
using ri.MainGame;
using System.Text;
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    public class GamePlayerStats
    {
        public GamePlayerStats()
        {
        }

        public struct PlayerData
        {
            public string name;
            public ushort score;
            public ushort goals;
            public ushort ownGoals;
            public ushort assists;
            public ushort saves;
            public ushort shots;
            public ushort pointsEarned;
            public ushort beDestroyed;
            public ushort destroyOthers;
            public byte playerId;
            public long userID;
        }
        public struct Data
        {
            public PlayerData[] redStats;
            public PlayerData[] blueStats;
        }

        public static void Write(NetDataWriter dw, Data data)
        {
            dw.Put((byte)NetworkMessages.GAME_PLAYER_STATS);
            writeTeam(dw, data.redStats);
            writeTeam(dw, data.blueStats);
        }

        /// <summary>
        /// Same payload as Write but under the GAME_PLAYER_STATS_SCOREBOARD id, so a receiver can
        /// tell the two apart by id and still decode both through Read.
        /// </summary>
        public static void WriteScoreboard(NetDataWriter dw, Data data)
        {
            dw.Put((byte)NetworkMessages.GAME_PLAYER_STATS_SCOREBOARD);
            writeTeam(dw, data.redStats);
            writeTeam(dw, data.blueStats);
        }

        public static Data Read(NetDataReader dr)
        {
            var data = new Data();
            data.redStats = readTeam(dr);
            data.blueStats = readTeam(dr);
            return data;
        }

        static void writeTeam(NetDataWriter dw, PlayerData[] team)
        {
            // team must be non-null; an empty array writes only a 0 count.
            dw.Put(team.Length);

            foreach (var playerInfo in team)
            {
                // Null or empty names write a 0 count and no string, so Read leaves name null for
                // them.
                if (string.IsNullOrEmpty(playerInfo.name))
                {
                    dw.Put(0);
                }
                else
                {
                    dw.Put(Encoding.UTF8.GetByteCount(playerInfo.name));
                    dw.Put(playerInfo.name);
                }
                dw.Put(playerInfo.score);
                dw.Put(playerInfo.goals);
                dw.Put(playerInfo.ownGoals);
                dw.Put(playerInfo.assists);
                dw.Put(playerInfo.saves);
                dw.Put(playerInfo.shots);
                dw.Put(playerInfo.pointsEarned);
                dw.Put(playerInfo.beDestroyed);
                dw.Put(playerInfo.destroyOthers);
                dw.Put(playerInfo.playerId);

                dw.Put(playerInfo.userID);
            }
        }

        static PlayerData[] readTeam(NetDataReader dr)
        {
            // name length (4) + nine ushort stats (18) + player id (1) + user id (8)
            const int minPlayerBytes = 31;
            int count = dr.GetInt();
            // Each record takes at least 31 bytes, so the count is capped at AvailableBytes / 31.
            // With 100 bytes left, 100 / 31 = 3 players pass and a count of 4 throws
            // FormatException. Negative counts throw as well.
            if (count < 0 || count > dr.AvailableBytes / minPlayerBytes)
            {
                throw new System.FormatException("Invalid team size: " + count);
            }
            var team = new PlayerData[count];
            for (int i = 0; i < count; i++)
            {
                var info = new PlayerData();
                var playerNameLength = dr.GetInt();

                if (playerNameLength > 0)
                {
                    // The byte count that was sent, plus one, is passed as the read limit.
                    info.name = dr.GetString(playerNameLength + 1);
                }
                info.score = dr.GetUShort();
                info.goals = dr.GetUShort();
                info.ownGoals = dr.GetUShort();
                info.assists = dr.GetUShort();
                info.saves = dr.GetUShort();
                info.shots = dr.GetUShort();
                info.pointsEarned = dr.GetUShort();
                info.beDestroyed = dr.GetUShort();
                info.destroyOthers = dr.GetUShort();
                info.playerId = dr.GetByte();

                info.userID = dr.GetLong();

                team[i] = info;
            }
            return team;
        }
    }
}
