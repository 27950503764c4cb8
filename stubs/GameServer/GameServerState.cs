// Stand-in for the game's servers (which can't be had): everything the stand-in keeps in memory
// (accounts, item catalogue, app data sections, friend requests, challenges, matchmaking, matches,
// news, chat history), readable by tests, and saved to a file between runs when a state file is set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace GameServer
{
    public class GameServerState
    {
        public long NextId { get; set; } = 1000;
        public Dictionary<long, Account> Accounts { get; set; } = new Dictionary<long, Account>();

        /// <summary>Inventory catalogue items as inventory/all returns them (without owner data):
        /// {id, sku, timestamp, language, data, translated, tags: [{category, tag}]}.</summary>
        public List<JsonObject> Catalogue { get; set; } = new List<JsonObject>();

        /// <summary>Skus a new account owns one unit of.</summary>
        public List<string> StarterSkus { get; set; } = new List<string>();

        /// <summary>The chest sku a match winner gets in a free chest slot (none when empty).</summary>
        public string WinChestSku { get; set; }

        /// <summary>appdata/data sections by name; each value is the section's JSON text.</summary>
        public Dictionary<string, string> AppData { get; set; } = new Dictionary<string, string>();

        /// <summary>Pending friend requests: {sender, recipient, timestamp}.</summary>
        public List<JsonObject> FriendRequests { get; set; } = new List<JsonObject>();

        /// <summary>Challenges (private matches and rooms) by key.</summary>
        public Dictionary<string, JsonObject> Challenges { get; set; } = new Dictionary<string, JsonObject>();

        /// <summary>Players waiting in matchmaking: {userId, matchType, location, teamSize, wager, eventId, team: [ids], data}.</summary>
        public List<JsonObject> MatchmakingQueue { get; set; } = new List<JsonObject>();

        /// <summary>Matches found by matchmaking, by match id: {matchId, sides, ready: {userId: bool}, host, port}.</summary>
        public Dictionary<string, JsonObject> PendingMatches { get; set; } = new Dictionary<string, JsonObject>();

        /// <summary>Matchmaking teams by the inviting user: {invitedBy, location, teamSize, matchType, members: [ids], invited: [ids]}.</summary>
        public Dictionary<long, JsonObject> Teams { get; set; } = new Dictionary<long, JsonObject>();

        /// <summary>Matches the dedicated server started and ended (server/matches/start and end).</summary>
        public List<JsonObject> Matches { get; set; } = new List<JsonObject>();

        /// <summary>Announcements served by appdata/news: {id, language, timestamp, category, data, translated}.</summary>
        public List<JsonObject> News { get; set; } = new List<JsonObject>();

        /// <summary>Chat history by channel: {sender, text, Timestamp}.</summary>
        public Dictionary<string, List<JsonObject>> ChatHistory { get; set; } = new Dictionary<string, List<JsonObject>>();

        /// <summary>Tournament events served by appdata/events/calendar (EventsDataInfo_Server form).</summary>
        public List<JsonObject> Events { get; set; } = new List<JsonObject>();

        /// <summary>Achievements served by achievements/list: {id, name, changes: [{kind, target, data}]}.</summary>
        public List<JsonObject> Achievements { get; set; } = new List<JsonObject>();

        /// <summary>Arenas served by matches/arenas: {id, name, category, permissions, data, translated}.</summary>
        public List<JsonObject> Arenas { get; set; } = new List<JsonObject>();

        /// <summary>Leaderboards served by leaderboards/list (LeaderboardListData form).</summary>
        public List<JsonObject> Leaderboards { get; set; } = new List<JsonObject>();

        /// <summary>Matchmaking locations served by mm/info: {name, label, ping}.</summary>
        public List<JsonObject> Locations { get; set; } = new List<JsonObject>();

        /// <summary>The store catalogue served by iap/catalog/google.</summary>
        public JsonObject IapCatalog { get; set; } = new JsonObject();

        /// <summary>What each store product grants: sku -> changes.</summary>
        public Dictionary<string, JsonArray> IapProducts { get; set; } = new Dictionary<string, JsonArray>();

        /// <summary>Receipts a test has made valid; every other receipt is refused (unpaid).</summary>
        public List<string> ValidReceipts { get; set; } = new List<string>();

        /// <summary>Coupon codes and what they grant.</summary>
        public Dictionary<string, JsonArray> Coupons { get; set; } = new Dictionary<string, JsonArray>();

        /// <summary>Purchases fulfilled by iap/fulfill (the store stand-in answers unpaid, so this stays empty
        /// unless a test makes a purchase).</summary>
        public List<JsonObject> Purchases { get; set; } = new List<JsonObject>();

        [JsonIgnore]
        public List<ServedRequest> RequestLog { get; } = new List<ServedRequest>();

        [JsonIgnore]
        public object SyncRoot { get; } = new object();

        /// <summary>Raises an account's level to the one given, with what the level-up gives others (set by the server).</summary>
        [JsonIgnore]
        public Action<Account, int> LevelRaised { get; set; }

        public long NewId()
        {
            return ++NextId;
        }

        public static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public static string NowText()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
        }

        public Account FindByDevice(string deviceId)
        {
            return Accounts.Values.FirstOrDefault(a => a.DeviceId == deviceId);
        }

        public Account FindBySocialToken(string token)
        {
            return Accounts.Values.FirstOrDefault(a => a.SocialToken == token);
        }

        public Account FindBySession(string session)
        {
            if (string.IsNullOrEmpty(session))
            {
                return null;
            }
            return Accounts.Values.FirstOrDefault(a => a.SessionToken == session);
        }

        public Account Get(long userId)
        {
            Account account;
            return Accounts.TryGetValue(userId, out account) ? account : null;
        }

        /// <summary>
        /// A new account: a generated name, the server's starting profile values (level 1, tutorial
        /// progress 0, two garage slots) and one unit of each starter item.
        /// </summary>
        public Account CreateAccount()
        {
            long userId = NewId();
            var account = new Account();
            account.UserId = userId;
            account.AccessTime = Now();
            account.Profile = new JsonObject
            {
                ["username"] = "Guest" + userId,
                ["email"] = string.Empty,
                ["avatar"] = string.Empty,
                ["appDisplayName"] = "Guest" + userId,
                ["userId"] = userId,
                ["autoUsername"] = true,
                ["autoAppDisplayName"] = true,
                ["data"] = new JsonObject
                {
                    ["level"] = 1,
                    ["xp"] = 0,
                    ["soft_currency"] = 0,
                    ["hard_currency"] = 0,
                    ["parts_currency"] = 0,
                    ["score"] = 0,
                    ["weekly_score"] = 0,
                    ["won"] = 0,
                    ["lost"] = 0,
                    ["time_played"] = 0,
                    ["garage_slots"] = 2,
                    ["ftue_progress"] = 0,
                    ["disable_challenges"] = false,
                    ["matchmaking_region"] = string.Empty,
                    ["referral_code"] = userId.ToString("X"),
                    ["referred_by"] = 0,
                    ["elo"] = 0,
                },
            };
            Accounts[userId] = account;
            foreach (string sku in StarterSkus)
            {
                JsonObject item = Catalogue.FirstOrDefault(i => (string)i["sku"] == sku);
                if (item != null)
                {
                    AddUnits(account, item, 1);
                }
            }
            return account;
        }

        public JsonObject FindItem(string sku)
        {
            return Catalogue.FirstOrDefault(i => string.Equals((string)i["sku"], sku, StringComparison.OrdinalIgnoreCase));
        }

        public JsonObject FindItem(int id)
        {
            return Catalogue.FirstOrDefault(i => StandInJson.Int(i["id"]) == id);
        }

        /// <summary>Adds amount to the account's holding of an item; a vehicle gets a unit each, other
        /// items one stacked unit.</summary>
        public JsonObject AddUnits(Account account, JsonObject item, int amount)
        {
            int itemId = StandInJson.Int(item["id"]);
            List<JsonObject> units;
            if (!account.Inventory.TryGetValue(itemId, out units))
            {
                units = new List<JsonObject>();
                account.Inventory[itemId] = units;
            }
            bool separateUnits = HasTag(item, "Category", "Vehicle");
            if (!separateUnits && units.Count > 0)
            {
                units[0]["amount"] = (int)units[0]["amount"] + amount;
                return units[0];
            }
            JsonObject unit = null;
            int count = separateUnits ? amount : 1;
            for (int i = 0; i < count; i++)
            {
                unit = new JsonObject
                {
                    ["unitId"] = (int)NewId(),
                    ["amount"] = separateUnits ? 1 : amount,
                    ["acquired"] = Now(),
                    ["data"] = new JsonObject { ["level"] = 1, ["times_used"] = 0, ["damage"] = 0 },
                };
                units.Add(unit);
            }
            return unit;
        }

        public static bool HasTag(JsonObject item, string category, string tag)
        {
            JsonArray tags = item["tags"] as JsonArray;
            if (tags == null)
            {
                return false;
            }
            return tags.Any(t => t != null && (string)t["category"] == category && string.Equals((string)t["tag"], tag, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A tag filter "Category:VehiclePart/PartType:Topper" holds when every pair is on the item.</summary>
        public static bool MatchesTags(JsonObject item, string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return true;
            }
            foreach (string pair in filter.Split('/'))
            {
                int colon = pair.IndexOf(':');
                if (colon < 0)
                {
                    continue;
                }
                if (!HasTag(item, pair.Substring(0, colon), pair.Substring(colon + 1)))
                {
                    return false;
                }
            }
            return true;
        }

        static JsonSerializerOptions s_fileOptions = new JsonSerializerOptions { WriteIndented = true };

        public void Save(string path)
        {
            File.WriteAllText(path, JsonSerializer.Serialize(this, s_fileOptions));
        }

        public static GameServerState Load(string path)
        {
            return JsonSerializer.Deserialize<GameServerState>(File.ReadAllText(path));
        }
    }
}
