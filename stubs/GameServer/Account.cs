// Stand-in for the game's servers (which can't be had): one player account as the stand-in keeps it
// in memory (profile, owned inventory units, gifts, friends, achievements, online status).
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Account
    {
        public long UserId { get; set; }
        public string DeviceId { get; set; }
        public string SocialToken { get; set; }
        public string SessionToken { get; set; }

        /// <summary>The profile as profiles/me returns it: username, email, avatar, appDisplayName,
        /// userId, autoUsername, autoAppDisplayName and data (the game's ProfileData fields).</summary>
        public JsonObject Profile { get; set; }

        /// <summary>Owned units by catalogue item id; a unit is {unitId, amount, acquired, data}.</summary>
        public Dictionary<int, List<JsonObject>> Inventory { get; set; } = new Dictionary<int, List<JsonObject>>();

        /// <summary>Gifts: {id, category, created, claimed, discarded, data: {changes: [...]}}.</summary>
        public List<JsonObject> Gifts { get; set; } = new List<JsonObject>();

        public List<long> Friends { get; set; } = new List<long>();
        public List<long> Following { get; set; } = new List<long>();
        public Dictionary<int, string> UnlockedAchievements { get; set; } = new Dictionary<int, string>();
        public Dictionary<int, int> NewsViews { get; set; } = new Dictionary<int, int>();

        public bool Online { get; set; }
        public bool InMatch { get; set; }
        public string MatchmakingRegion { get; set; } = string.Empty;
        public long AccessTime { get; set; }
        public long MatchmakingTeamOf { get; set; }

        public JsonObject Data
        {
            get { return (JsonObject)Profile["data"]; }
        }

        public string DisplayName
        {
            get { return (string)Profile["appDisplayName"]; }
        }
    }
}
