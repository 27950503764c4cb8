/*
 * Serializes a player's car, unit and cosmetic selections, name, version, user id, team, session
 * key and skill cards into a PLAYER_INFO message. Read takes them back field by field in exactly
 * the order Write puts them. Each string comes after an int length, which Read reads and discards,
 * and is then read under a max length. Skill cards close the message as a byte count followed by
 * ushort type and level pairs.
 */
using ri.MainGame;
using System;
using System.Text;
using LiteNetLib.Utils;
namespace ELNONEX.Networking.Messages
{
    public class PlayerInfo
    {
        public PlayerInfo()
        {
        }

        /// <summary>
        /// Read limit for the name and the SKU strings; Write also caps them at this length.
        /// </summary>
        public const int MAX_NAME_LENGTH = 100;
        /// <summary>
        /// Read limit for the session key, larger than the name limit.
        /// </summary>
        public const int MAX_SESSION_LENGTH = 1000;
        public const int MAX_SKU_LENGTH = 100;
        
        public struct Data
        {
            public int selectedCarId;
            public int selectedUnitId;
            public int selectedBoostTrail;
            public string playerName;
            public int version;
            public long userId;
            public int selectedCarDamage;
            public int selectedCarLevel;
            public string gameliftsessionkey;
            public string selectedTrailSku;
            public string selectedTopperSku;
            public string selectedWheelSku;
            public TeamType team;
            public SkillCardData[] skillCards;
            public override string ToString()
            {
                return string.Format("[selectedCarId: {0}, playerName: {1}, userId: {2}, selectedCarDamage: {3}, selectedCarLevel: {4}, Trail: {5}, Topper: {6}, Wheel: {7}, gameliftsessionkey: {8}, team: {9}]", selectedCarId, playerName, userId, selectedCarDamage, selectedCarLevel, selectedTrailSku, selectedTopperSku, selectedWheelSku, gameliftsessionkey, team);
            }
        }

        public struct SkillCardData
        {
            public SkillCardService.SkillCardsType Type;
            public int Level;
        }

        public static void Write(NetDataWriter dw, PlayerInfo.Data data)
        {
            dw.Put((byte)NetworkMessages.PLAYER_INFO);
            dw.Put(data.selectedCarId);
            dw.Put(data.selectedUnitId);
            dw.Put(data.selectedBoostTrail);
            // Length is only a presence flag here; Read passes over it and reads the string, whose
            // own count is zero when it is empty. A null name or SKU throws here.
            dw.Put(data.playerName.Length);
            dw.Put(data.playerName, MAX_NAME_LENGTH);
            dw.Put(data.version);

            dw.Put(data.userId);
            dw.Put(data.selectedCarDamage);
            dw.Put(data.selectedCarLevel);

            dw.Put(data.selectedTrailSku.Length);
            dw.Put(data.selectedTrailSku, MAX_NAME_LENGTH);
            dw.Put(data.selectedTopperSku.Length);
            dw.Put(data.selectedTopperSku, MAX_NAME_LENGTH);
            dw.Put(data.selectedWheelSku.Length);
            dw.Put(data.selectedWheelSku, MAX_NAME_LENGTH);
            // Team is sent as its full int here, not as the bool other messages use, so values
            // other than Red and Blue survive.
            dw.Put((int)data.team);
            dw.Put(data.gameliftsessionkey.Length);
            // The key is written with its own length as the limit, while Read accepts up to
            // MAX_SESSION_LENGTH (1000). A null key throws at Length.
            dw.Put(data.gameliftsessionkey, data.gameliftsessionkey.Length);
            if (data.skillCards != null)
            {
                // The count is one byte, so at most 255 cards fit. A null array writes 0, and Read
                // then builds an empty array, never null.
                dw.Put((byte)data.skillCards.Length);
                foreach (var skill in data.skillCards)
                {
                    dw.Put((ushort)skill.Type);
                    // Type and Level are narrowed to ushort, so each must lie between 0 and 65535
                    // to arrive unchanged. For example, a Level of 70000 arrives as 70000 - 65536
                    // = 4464.
                    dw.Put((ushort)skill.Level);
                }
            }
            else
            {
                dw.Put((byte)0);
            }
        }

        public static PlayerInfo.Data Read(NetDataReader dr)
        {
            var data = new PlayerInfo.Data();
            data.selectedCarId = dr.GetInt();
            data.selectedUnitId = dr.GetInt();
            data.selectedBoostTrail = dr.GetInt();
            // Length prefixes are read only to move the reader forward; the string read that
            // follows supplies the value.
            var nameLength = dr.GetInt();
            data.playerName = dr.GetString(MAX_NAME_LENGTH);
            data.version = dr.GetInt();

            data.userId = dr.GetLong();
            data.selectedCarDamage = dr.GetInt();
            data.selectedCarLevel = dr.GetInt();

            var selectedTrailSkuLength = dr.GetInt();
            data.selectedTrailSku = dr.GetString(MAX_NAME_LENGTH);
            // The same local is reused for the topper and wheel prefixes, since each value is
            // discarded.
            selectedTrailSkuLength = dr.GetInt();
            data.selectedTopperSku = dr.GetString(MAX_NAME_LENGTH);
            selectedTrailSkuLength = dr.GetInt();
            data.selectedWheelSku = dr.GetString(MAX_NAME_LENGTH);
            data.team = (TeamType)dr.GetInt();

            var gameliftsessionkeyLength = dr.GetInt();
            data.gameliftsessionkey = dr.GetString(MAX_SESSION_LENGTH);

            var totalSkillCards = dr.GetByte();
            data.skillCards = new PlayerInfo.SkillCardData[totalSkillCards];
            for (int i = 0; i < totalSkillCards; i++)
            {
                data.skillCards[i].Type = (SkillCardService.SkillCardsType)dr.GetUShort();
                data.skillCards[i].Level = dr.GetUShort();
            }
            return data;
        }
    }
}
