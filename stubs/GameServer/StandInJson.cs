// Stand-in for the game's servers (which can't be had): small JSON helpers the stand-in's routes
// share (reading request values, building arrays, applying reward changes to an account).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class StandInJson
    {
        /// <summary>Writes JSON without escaping quotes and non-ASCII text as \uXXXX.</summary>
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static JsonArray Array(IEnumerable<JsonNode> nodes)
        {
            var array = new JsonArray();
            foreach (var node in nodes)
            {
                array.Add(node == null ? null : (node.Parent == null ? node : node.DeepClone()));
            }
            return array;
        }

        public static int Int(JsonNode node, int defaultValue = 0)
        {
            long value = Long(node, defaultValue);
            return (int)value;
        }

        public static long Long(JsonNode node, long defaultValue = 0)
        {
            var value = node as JsonValue;
            if (value == null)
            {
                return defaultValue;
            }
            long whole;
            if (value.TryGetValue(out whole))
            {
                return whole;
            }
            int small;
            if (value.TryGetValue(out small))
            {
                return small;
            }
            switch (value.GetValueKind())
            {
                case JsonValueKind.Number:
                    double number;
                    return double.TryParse(value.ToJsonString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (long)number : defaultValue;
                case JsonValueKind.String:
                    long parsed;
                    return long.TryParse(value.GetValue<string>(), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) ? parsed : defaultValue;
            }
            return defaultValue;
        }

        public static string Str(JsonNode node, string defaultValue = null)
        {
            var value = node as JsonValue;
            if (value == null)
            {
                return defaultValue;
            }
            if (value.GetValueKind() == JsonValueKind.String)
            {
                return value.GetValue<string>();
            }
            return value.ToJsonString(Options);
        }

        public static bool Bool(JsonNode node, bool defaultValue = false)
        {
            var value = node as JsonValue;
            if (value == null)
            {
                return defaultValue;
            }
            switch (value.GetValueKind())
            {
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.String:
                    bool parsed;
                    return bool.TryParse(value.GetValue<string>(), out parsed) ? parsed : defaultValue;
                case JsonValueKind.Number:
                    return Long(value) != 0;
            }
            return defaultValue;
        }

        public static List<long> Longs(JsonNode node)
        {
            var array = node as JsonArray;
            if (array == null)
            {
                return new List<long>();
            }
            return array.Select(n => Long(n)).ToList();
        }

        public static List<long> IdList(string text)
        {
            var ids = new List<long>();
            if (string.IsNullOrEmpty(text))
            {
                return ids;
            }
            foreach (string part in text.Split(','))
            {
                long id;
                if (long.TryParse(part.Trim(), out id))
                {
                    ids.Add(id);
                }
            }
            return ids;
        }

        /// <summary>
        /// Applies a reward change {kind, target, data} to an account: a currency or profile counter
        /// target ("soft_currency", "hard_currency", "parts_currency", "xp") is increased by data, any
        /// other target is an item sku of which data units are added. Returns the change with its
        /// result (the new total) filled in.
        /// </summary>
        public static JsonObject ApplyChange(GameServerState state, Account account, JsonObject change)
        {
            var applied = (JsonObject)change.DeepClone();
            string target = Str(change["target"], string.Empty);
            int amount = Int(change["data"], 0);
            JsonObject item = state.FindItem(target);
            if (item == null)
            {
                int total = Int(account.Data[target]) + amount;
                account.Data[target] = total;
                applied["result"] = total.ToString(CultureInfo.InvariantCulture);
                if (target == "xp")
                {
                    RaiseLevel(state, account);
                }
            }
            else
            {
                state.AddUnits(account, item, Math.Max(1, amount));
                int total = 0;
                List<JsonObject> units;
                if (account.Inventory.TryGetValue(StandInJson.Int(item["id"]), out units))
                {
                    total = units.Sum(u => Int(u["amount"]));
                }
                applied["result"] = total.ToString(CultureInfo.InvariantCulture);
            }
            if (applied["data"] != null && ((JsonValue)applied["data"]).GetValueKind() == JsonValueKind.Number)
            {
                applied["data"] = amount.ToString(CultureInfo.InvariantCulture);
            }
            return applied;
        }

        /// <summary>
        /// Raises the account's level while its xp reaches the xp of its level's xp_levels_new entry (entry level-1
        /// holds the xp that leaves a level, as the game reads it), crediting the coins and bills of each level
        /// reached from xp_levels_reward_new (entry level-2 pays for reaching a level).
        /// </summary>
        public static void RaiseLevel(GameServerState state, Account account)
        {
            string text;
            var levels = state.AppData.TryGetValue("xp_levels_new", out text) ? JsonNode.Parse(text)["levels"] as JsonArray : null;
            var rewards = state.AppData.TryGetValue("xp_levels_reward_new", out text) ? JsonNode.Parse(text)["levels"] as JsonArray : null;
            int level = Int(account.Data["level"], 1);
            while (levels != null && level >= 1 && level <= levels.Count && Int(account.Data["xp"]) >= Int(levels[level - 1]["xp"]))
            {
                level++;
                if (rewards != null && level - 2 < rewards.Count)
                {
                    account.Data["soft_currency"] = Int(account.Data["soft_currency"]) + Int(rewards[level - 2]["coins"]);
                    account.Data["hard_currency"] = Int(account.Data["hard_currency"]) + Int(rewards[level - 2]["bills"]);
                }
            }
            if (level != Int(account.Data["level"], 1) && state.LevelRaised != null)
            {
                state.LevelRaised(account, level);
            }
            account.Data["level"] = level;
        }

        /// <summary>Takes an amount of a currency from the account, or refuses with not_enough_currency.</summary>
        public static int Pay(Account account, string currency, int cost)
        {
            int balance = Int(account.Data[currency]);
            if (balance < cost)
            {
                throw ApiError.BadRequest("not_enough_currency", "not enough " + currency);
            }
            balance -= cost;
            account.Data[currency] = balance;
            return balance;
        }
    }
}
