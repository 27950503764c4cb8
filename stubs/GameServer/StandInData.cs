// Stand-in for the game's servers (which can't be had): the data a fresh stand-in starts with, in its
// plainest working form: each app data section the client reads (empty lists where the game's own
// tables would be, a tutorial stadium named "FTUE" and one other), one local matchmaking location,
// the arenas, and one starter car and a default part of each type in the item catalogue. Tests and the launcher may change
// StandInServer.State before the client asks.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class StandInData
    {
        public static readonly Dictionary<string, string> AppDataSections = new Dictionary<string, string>
        {
            { "xp_levels_new", """{"levels": [{"xp": 0, "max_energy": 5}, {"xp": 100, "max_energy": 5}, {"xp": 300, "max_energy": 5}]}""" },
            { "xp_levels_reward_new", """{"levels": []}""" },
            { "achievement_settings", """{"datas": []}""" },
            { "group_match_cost_new", """{"costs": []}""" },
            { "daily_reward_settings", """{"duration": 86400, "hard_currency": 5, "bill_limit": 0}""" },
            { "analytics_event_whitelist", """{"events": []}""" },
            { "stadium_res_settings", """{"stadiums": [{"id": 1, "displayName": "FTUE", "arenaName": "Assets/Bundles/Arena/Arena2", "arenaShortName": "Arena2", "aiLevel": 1}, {"id": 2, "displayName": "Arena2", "arenaName": "Assets/Bundles/Arena/Arena2", "arenaShortName": "Arena2", "aiLevel": 1}]}""" },
            { "stadium_goal_celebrate", """{"goalCelebrates": []}""" },
            { "iap_settings", """{"datas": []}""" },
            { "car_res_boostTrail", """{"list": []}""" },
            { "car_flip_effect", """{"list": []}""" },
            { "bgm_setting", """{"datas": [{"Index": 1, "AudioName": "BGM 01", "AudioAuthorLocalization": 0, "AudioNameLocalization": 0, "Path": "Assets/Bundles/Music/SCC_BGM_01.ogg"}, {"Index": 2, "AudioName": "BGM 02", "AudioAuthorLocalization": 0, "AudioNameLocalization": 0, "Path": "Assets/Bundles/Music/SCC_BGM_02.ogg"}]}""" },
            { "sfx_setting", """{"datas": []}""" },
            { "car_res_settings", """{"datas": [{"id": 1}]}""" },
            { "car_res_classification", """{"datas": []}""" },
            { "car_res_vehicleType", """{"datas": []}""" },
            { "car_res_wheelType", """{"datas": []}""" },
            { "car_res_wheelMaterial", """{"datas": []}""" },
            { "car_res_lightType", """{"datas": []}""" },
            { "car_res_pipeFlame", """{"datas": []}""" },
            { "car_res_Images", """{"datas": []}""" },
            { "car_wheel_items", """{"data": []}""" },
            { "car_topper_items", """{"data": []}""" },
            { "cards_all_data", """{"card_turn_in": {"data": []}, "card_side_flip": {"data": []}, "card_forward_flip": {"data": []}, "card_recover": {"data": []}, "card_jump_height": {"data": []}, "card_do_damage": {"data": []}, "card_respawn": {"data": []}, "card_air_boost": {"data": []}, "card_acceleration": {"data": []}, "card_ground_boost": {"data": []}, "card_top_speed": {"data": []}}""" },
            { "card_deck_settings", """{}""" },
            { "shop_item_offer", """{"data": []}""" },
            { "shop_item_promotion", """{"data": []}""" },
            { "shop_refresh_setting", """{}""" },
            { "CareerModeSettings", """{"datas": []}""" },
            { "rate_me", """{"career_level": []}""" },
            { "achievements", """{"datas": [], "achievementGroups": {}, "currentAchievementData": {}}""" },
            { "tiers_new", """{"tiers": []}""" },
            { "share_replay_reward", """{}""" },
            { "invite_reward", """{}""" },
            { "referral_rewards", """{"referred": {}, "referrer": {}}""" },
            { "stadiumPhysics", """{"datas": []}""" },
            { "all_match_times", """{"play": [], "tournament": [], "free_practice": []}""" },
            { "BallPhysics", """{}""" },
            { "events_config", """{"unlock_playerLevel": 1, "max_tickets": 5, "refill_seconds": 3600}""" },
            { "pvp_server_setting", """{"DebugMode": false, "RetryCount": 3}""" },
            { "incent", """{"facebook": 0}""" },
            { "slot_coins", """{"coins_500": {"sets": []}, "coins_1000": {"sets": []}, "coins_2000": {"sets": []}, "coins_5000": {"sets": []}, "coins_10000": {"sets": []}, "coins_20000": {"sets": []}, "coins_50000": {"sets": []}, "coins_100000": {"sets": []}, "coins_200000": {"sets": []}}""" },
            { "announcement_check_frequency", """{"frequency": 300}""" },
            { "MiniGameSettings", """{"datas": []}""" },
            { "locked_chests_settings", """{}""" },
            { "vehicleModelPhysics", """{"datas": []}""" },
            { "garage_slot_prices_new", """{"prices": [{"count": 3, "price": 50, "currency": "hard_currency"}, {"count": 4, "price": 100, "currency": "hard_currency"}]}""" },
            { "economy_conversions", """{"soft_per_hard": 100}""" },
            { "economy_conversion_rules", """{}""" },
            { "ScoringPoints", """{}""" },
        };

        public static void Fill(GameServerState state)
        {
            foreach (var section in AppDataSections)
            {
                state.AppData[section.Key] = section.Value;
            }
            state.Locations.Add(new JsonObject { ["name"] = "local", ["label"] = "Local", ["ping"] = StandInServer.Host });
            state.Arenas.Add(Arena(1, "FTUE"));
            state.Arenas.Add(Arena(2, "Arena2"));
            state.Catalogue.Add(new JsonObject
            {
                ["id"] = 1,
                ["sku"] = "car_1",
                ["timestamp"] = "2017-01-01T00:00:00.000Z",
                ["language"] = "en",
                ["data"] = new JsonObject { ["car_id"] = 1, ["tier"] = 1, ["level"] = 1, ["soft_currency"] = 0, ["selling_price"] = 0 },
                ["translated"] = new JsonObject { ["display_name"] = "Car 1", ["sub_name"] = string.Empty },
                ["tags"] = new JsonArray { new JsonObject { ["category"] = "Category", ["tag"] = "Vehicle" } },
            });
            state.StarterSkus.Add("car_1");
            // The default trail, topper, wheel and explosion, one of each part type the garage loads.
            state.Catalogue.Add(Part(2, "trail_default", "Trail"));
            state.Catalogue.Add(Part(3, "None", "Topper"));
            state.Catalogue.Add(Part(4, "Default", "Wheel"));
            state.Catalogue.Add(Part(5, "explosion_default", "Explosion"));
        }

        private static JsonObject Part(int id, string sku, string partType)
        {
            return new JsonObject
            {
                ["id"] = id,
                ["sku"] = sku,
                ["timestamp"] = "2017-01-01T00:00:00.000Z",
                ["language"] = "en",
                ["data"] = new JsonObject { ["soft_currency"] = 0, ["selling_price"] = 0 },
                ["translated"] = new JsonObject { ["display_name"] = sku, ["sub_name"] = string.Empty },
                ["tags"] = new JsonArray
                {
                    new JsonObject { ["category"] = "Category", ["tag"] = "VehiclePart" },
                    new JsonObject { ["category"] = "PartType", ["tag"] = partType },
                },
            };
        }

        private static JsonObject Arena(int id, string name)
        {
            return new JsonObject
            {
                ["id"] = id,
                ["name"] = name,
                ["category"] = "arena",
                ["permissions"] = new JsonArray { "play" },
                ["data"] = new JsonObject { ["entry_fee"] = 0, ["hard_currency_fee"] = 0, ["winning_cut_percent"] = 0, ["humans_only"] = 0 },
                ["translated"] = new JsonObject(),
            };
        }
    }
}
