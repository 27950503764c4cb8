// Stand-in for the game's servers (which can't be had): the data a fresh stand-in starts with, in its
// plainest working form: each app data section the client reads (a sound-effect entry for each sound the
// game plays, one car with its body, wheels and handling, a career of one country, the three coin games, empty lists
// where the game's own tables would be, a tutorial stadium named "FTUE", one other and a free practice one),
// one local matchmaking location, the arenas (the play menu's three wager arenas with their fees), a match time for
// each arena, the training medals, and one starter car and a default part of
// each type in the item catalogue.
// Tests and the launcher may change StandInServer.State before the client asks.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class StandInData
    {
        public static readonly Dictionary<string, string> AppDataSections = new Dictionary<string, string>
        {
            { "xp_levels_new", """{"levels": [{"xp": 100, "max_energy": 5}, {"xp": 300, "max_energy": 5}, {"xp": 600, "max_energy": 5}]}""" },
            // Level 2 pays a referrer 5 gold (the referral_levelup gift of the friend-bonus tab).
            { "xp_levels_reward_new", """{"levels": [{"level": 2, "referrer_bills": 5}]}""" },
            { "achievement_settings", """{"datas": []}""" },
            { "group_match_cost_new", """{"costs": [{"player_num_red": 1, "player_num_blue": 1, "cost": 0}, {"player_num_red": 2, "player_num_blue": 2, "cost": 0}, {"player_num_red": 3, "player_num_blue": 3, "cost": 0}]}""" },
            { "daily_reward_settings", """{"duration": 1440, "hard_currency": 5, "bill_limit": 0}""" },
            { "analytics_event_whitelist", """{"events": []}""" },
            { "stadium_res_settings", """{"stadiums": [{"id": 1, "displayName": "FTUE", "arenaName": "Assets/Bundles/Arena/Arena2", "arenaShortName": "arena2", "skybox": "skybox_arena2", "aiLevel": 1}, {"id": 2, "displayName": "Arena2", "arenaName": "Assets/Bundles/Arena/Arena2", "arenaShortName": "arena2", "skybox": "skybox_arena2", "aiLevel": 1}, {"id": 3, "displayName": "Practice", "arenaName": "Assets/Bundles/Arena/Arena2", "arenaShortName": "arena2", "skybox": "skybox_arena2", "aiLevel": 1}, {"id": 29, "displayName": "Wager29", "arenaName": "Assets/Bundles/Arena/Arena2", "arenaShortName": "arena2", "skybox": "skybox_arena2", "aiLevel": 1}, {"id": 30, "displayName": "Wager30", "arenaName": "Assets/Bundles/Arena/Arena2", "arenaShortName": "arena2", "skybox": "skybox_arena2", "aiLevel": 1}, {"id": 31, "displayName": "Wager31", "arenaName": "Assets/Bundles/Arena/Arena2", "arenaShortName": "arena2", "skybox": "skybox_arena2", "aiLevel": 1}]}""" },
            { "stadium_goal_celebrate", """{"goalCelebrates": [{"sku": "arena2", "assetPath": "Assets/Bundles/GoalCelebrate/GoalCelebrate_arena2.prefab", "assetBundle": "goal_celebrate"}]}""" },
            // The shop's daily deals page shows the starter pack (setting 25) as its promotion.
            { "iap_settings", """{"datas": [{"id": 25, "type": "DailyDeal", "productId": "starter_pack", "androidProductId": "starter_pack", "iosProductId": "starter_pack", "amount": 1, "price": 4.99, "info": "StarterPack", "purchaseType": "Bills", "costType": "Bills", "hard_currency": 100, "soft_currency": 1000, "start_date": "2017-01-01", "end_date": "2099-12-31"}]}""" },
            { "car_res_boostTrail", """{"list": [{"boost_item_id": 2, "id": "trail_default", "sku": "trail_default", "bundleName": "boosttrail", "resPath": "Assets/Bundles/BoostTrail/trail_default.prefab"}, {"boost_item_id": 1000, "id": "Default", "sku": "Default", "bundleName": "boosttrail", "resPath": "Assets/Bundles/BoostTrail/Default.prefab"}, {"boost_item_id": 1003, "id": "Energy", "sku": "Energy", "bundleName": "boosttrail", "resPath": "Assets/Bundles/BoostTrail/Energy.prefab"}]}""" },
            { "car_flip_effect", """{"list": []}""" },
            { "bgm_setting", """{"datas": [{"Index": 1, "AudioName": "BGM 01", "AudioAuthorLocalization": 0, "AudioNameLocalization": 0, "Path": "Assets/Bundles/Music/SCC_BGM_01.ogg"}, {"Index": 2, "AudioName": "BGM 02", "AudioAuthorLocalization": 0, "AudioNameLocalization": 0, "Path": "Assets/Bundles/Music/SCC_BGM_02.ogg"}]}""" },
            { "sfx_setting", """{"datas": [{"Index": 2, "AudioName": "SFX_CLICK", "Path": "Assets/Bundles/Music/SFX_CLICK.ogg"}, {"Index": 3, "AudioName": "SFX_COLLISION", "Path": "Assets/Bundles/Music/SFX_COLLISION.ogg"}, {"Index": 5, "AudioName": "SFX_CHEERING", "Path": "Assets/Bundles/Music/SFX_CHEERING.ogg"}, {"Index": 9, "AudioName": "SFX_ACTIVATE_CAR", "Path": "Assets/Bundles/Music/SFX_ACTIVATE_CAR.ogg"}, {"Index": 11, "AudioName": "SFX_BOOST_2", "Path": "Assets/Bundles/Music/SFX_BOOST_2.ogg"}, {"Index": 12, "AudioName": "SFX_BOOST_FULL", "Path": "Assets/Bundles/Music/SFX_BOOST_FULL.ogg"}, {"Index": 13, "AudioName": "SFX_BOOST_PARTIAL", "Path": "Assets/Bundles/Music/SFX_BOOST_PARTIAL.ogg"}, {"Index": 14, "AudioName": "SFX_BRAKES", "Path": "Assets/Bundles/Music/SFX_BRAKES.ogg"}, {"Index": 15, "AudioName": "SFX_CAMERA_SWITCH", "Path": "Assets/Bundles/Music/SFX_CAMERA_SWITCH.ogg"}, {"Index": 16, "AudioName": "SFX_CAR_CHOICE", "Path": "Assets/Bundles/Music/SFX_CAR_CHOICE.ogg"}, {"Index": 17, "AudioName": "SFX_CAR_COLLISION", "Path": "Assets/Bundles/Music/SFX_CAR_COLLISION.ogg"}, {"Index": 20, "AudioName": "SFX_COINS", "Path": "Assets/Bundles/Music/SFX_COINS.ogg"}, {"Index": 25, "AudioName": "SFX_CROWD", "Path": "Assets/Bundles/Music/SFX_CROWD.ogg"}, {"Index": 26, "AudioName": "SFX_CROWD_REACT", "Path": "Assets/Bundles/Music/SFX_CROWD_REACT.ogg"}, {"Index": 27, "AudioName": "SFX_DEFEATED", "Path": "Assets/Bundles/Music/SFX_DEFEATED.ogg"}, {"Index": 28, "AudioName": "SFX_DOUBLE_JUMP", "Path": "Assets/Bundles/Music/SFX_DOUBLE_JUMP.ogg"}, {"Index": 30, "AudioName": "SFX_GAME_EDN", "Path": "Assets/Bundles/Music/SFX_GAME_EDN.ogg"}, {"Index": 32, "AudioName": "SFX_GOAL_WITH_CROWD", "Path": "Assets/Bundles/Music/SFX_GOAL_WITH_CROWD.ogg"}, {"Index": 34, "AudioName": "SFX_IDLING_ENGINE", "Path": "Assets/Bundles/Music/SFX_IDLING_ENGINE.ogg"}, {"Index": 37, "AudioName": "SFX_NO_BOOST", "Path": "Assets/Bundles/Music/SFX_NO_BOOST.ogg"}, {"Index": 38, "AudioName": "SFX_OPPONENTS_JOINGING", "Path": "Assets/Bundles/Music/SFX_OPPONENTS_JOINGING.ogg"}, {"Index": 39, "AudioName": "SFX_POINTS_RECEIVED", "Path": "Assets/Bundles/Music/SFX_POINTS_RECEIVED.ogg"}, {"Index": 42, "AudioName": "SFX_TIRE_SQUEEL_LOOP", "Path": "Assets/Bundles/Music/SFX_TIRE_SQUEEL_LOOP.ogg"}, {"Index": 43, "AudioName": "SFX_UI_1", "Path": "Assets/Bundles/Music/SFX_UI_1.ogg"}, {"Index": 44, "AudioName": "SFX_UI_2", "Path": "Assets/Bundles/Music/SFX_UI_2.ogg"}, {"Index": 45, "AudioName": "SFX_UI_3", "Path": "Assets/Bundles/Music/SFX_UI_3.ogg"}, {"Index": 46, "AudioName": "SFX_UI_4", "Path": "Assets/Bundles/Music/SFX_UI_4.ogg"}, {"Index": 47, "AudioName": "SFX_UI_5", "Path": "Assets/Bundles/Music/SFX_UI_5.ogg"}, {"Index": 48, "AudioName": "SFX_VICTORY_STRINGER", "Path": "Assets/Bundles/Music/SFX_VICTORY_STRINGER.ogg"}, {"Index": 49, "AudioName": "SFX_COUNTDOWN_START", "Path": "Assets/Bundles/Music/SFX_COUNTDOWN_START.ogg"}, {"Index": 50, "AudioName": "SFX_BALL_HIT_2", "Path": "Assets/Bundles/Music/SFX_BALL_HIT_2.ogg"}, {"Index": 51, "AudioName": "SFX_GAS_2", "Path": "Assets/Bundles/Music/SFX_GAS_2.ogg"}, {"Index": 52, "AudioName": "SFX_JUMP", "Path": "Assets/Bundles/Music/SFX_JUMP.ogg"}, {"Index": 53, "AudioName": "SFX_JUMP_LAND_2", "Path": "Assets/Bundles/Music/SFX_JUMP_LAND_2.ogg"}, {"Index": 54, "AudioName": "SCC_COUNT_DOWN_CROWD", "Path": "Assets/Bundles/Music/SCC_COUNT_DOWN_CROWD.ogg"}, {"Index": 55, "AudioName": "SCC_CROWD_AWW", "Path": "Assets/Bundles/Music/SCC_CROWD_AWW.ogg"}, {"Index": 56, "AudioName": "SCC_CROWD_INTENSIFYING", "Path": "Assets/Bundles/Music/SCC_CROWD_INTENSIFYING.ogg"}, {"Index": 57, "AudioName": "SFX_COUNTDOWN_1SEC", "Path": "Assets/Bundles/Music/SFX_COUNTDOWN_1SEC.ogg"}, {"Index": 58, "AudioName": "SFX_HORN1_1A", "Path": "Assets/Bundles/Music/SFX_HORN1_1A.ogg"}, {"Index": 60, "AudioName": "SFX_GARAGE_EXPAND", "Path": "Assets/Bundles/Music/SFX_GARAGE_EXPAND.ogg"}, {"Index": 61, "AudioName": "SFX_DAILY_BONUS", "Path": "Assets/Bundles/Music/SFX_DAILY_BONUS.ogg"}, {"Index": 62, "AudioName": "SFX_DAILY_BONUS_TIME_NOT_OVER", "Path": "Assets/Bundles/Music/SFX_DAILY_BONUS_TIME_NOT_OVER.ogg"}, {"Index": 63, "AudioName": "SFX_GACHA_INTO", "Path": "Assets/Bundles/Music/SFX_GACHA_INTO.ogg"}, {"Index": 64, "AudioName": "SFX_GACHA_START_SPIN", "Path": "Assets/Bundles/Music/SFX_GACHA_START_SPIN.ogg"}, {"Index": 65, "AudioName": "SFX_GACHA_SPINNING", "Path": "Assets/Bundles/Music/SFX_GACHA_SPINNING.ogg"}, {"Index": 66, "AudioName": "SFX_GACHA_STOP_SPINNING_1", "Path": "Assets/Bundles/Music/SFX_GACHA_STOP_SPINNING_1.ogg"}, {"Index": 67, "AudioName": "SFX_GACHA_STOP_SPINNING_2", "Path": "Assets/Bundles/Music/SFX_GACHA_STOP_SPINNING_2.ogg"}, {"Index": 68, "AudioName": "SFX_GACHA_STOP_SPINNING_3", "Path": "Assets/Bundles/Music/SFX_GACHA_STOP_SPINNING_3.ogg"}, {"Index": 69, "AudioName": "SFX_GACHA_WIN_COIN", "Path": "Assets/Bundles/Music/SFX_GACHA_WIN_COIN.ogg"}, {"Index": 70, "AudioName": "SFX_GACHA_WIN_CAR", "Path": "Assets/Bundles/Music/SFX_GACHA_WIN_CAR.ogg"}, {"Index": 71, "AudioName": "SFX_COINS_AWARDED", "Path": "Assets/Bundles/Music/SFX_COINS_AWARDED.ogg"}]}""" },
            { "car_res_settings", """{"datas": [{"id": 1, "classification": "Sedan", "wheelType": "Sedan"}, {"id": 62, "classification": "Sedan", "wheelType": "Sedan"}]}""" },
            { "car_res_classification", """{"datas": [{"id": "Sedan", "bodyResPath": "Sedan/Sedan", "wheelFrontRadius": 0.2, "wheelRearRadius": 0.2, "suspensionRestLength": 0.1, "jumpForce": 3.5, "jumpForceDecrease": 0.6, "jumpForceBoost": 1.3, "jumpForceTurnBack": 5, "doubleJumpForce": 1.3, "revertForce": 1.6, "revertTorque": 0.35, "revertSideForce": 1.3, "revertSideTorque": 0.1, "LinearDamping": 0.02, "AngularDamping": 0.7, "JumpLinearDamping": 0.02, "JumpAngularDamping": 0.8, "BoostLinearDamping": 0.7, "BoostAngularDamping": 0.999, "airMoveRightTorque": 0.5, "airMoveForwardTorque": 0.5, "bicycleMoveForwardTurnForce": 0.65, "bicycleMoveForwardForce": 7, "bicycleMoveRightTurnForce": 0.51, "bicycleMoveRightForce": 6, "bicycleMoveRightAddForce": 50, "suspensionStiffness": 150, "suspensionDamping": 5, "suspensionCompression": 6, "rollInfluence": 0.8, "maxSuspensionTravelCm": 5, "frictionSlip": 1000, "maxSuspensionForce": 8000, "sideFriction": 0.5, "forceDirection": 1.7, "flyRatio": 0.4, "driftFrontSlip": 0.3, "driftRearSlip": 0.2, "gasForce": 1.5, "groundBoostForce": 20, "airBoostForce": 20, "shootAssistAngle": 20, "shootAssistLerp": 0.6, "crashMultiplier": 1, "ballForceMaxValue1": 4, "flyRatioFactor1": 0.8, "forceDirectionFactor1": 0.8, "ballForceMaxValue2": 6, "flyRatioFactor2": 0.8, "forceDirectionFactor2": 0.8, "flyRatioFactor3": 0.5, "forceDirectionFactor3": 1}]}""" },
            { "car_res_vehicleType", """{"datas": []}""" },
            { "car_res_wheelType", """{"datas": [{"id": "Sedan", "wheelResourcePath": "Sedan/Sedan_Wheel"}]}""" },
            { "car_res_wheelMaterial", """{"datas": []}""" },
            { "car_res_lightType", """{"datas": []}""" },
            { "car_res_pipeFlame", """{"datas": []}""" },
            { "car_res_Images", """{"datas": [{"id": 1, "car2Dimage": "car_icon_1", "car2DimagesAtlas": "CarIconAtlas"}, {"id": 62, "car2Dimage": "car_icon_62", "car2DimagesAtlas": "CarIconAtlas"}]}""" },
            { "car_wheel_items", """{"data": []}""" },
            { "car_topper_items", """{"data": []}""" },
            { "cards_all_data", """{"card_turn_in": {"data": []}, "card_side_flip": {"data": []}, "card_forward_flip": {"data": []}, "card_recover": {"data": []}, "card_jump_height": {"data": []}, "card_do_damage": {"data": []}, "card_respawn": {"data": []}, "card_air_boost": {"data": []}, "card_acceleration": {"data": []}, "card_ground_boost": {"data": []}, "card_top_speed": {"data": []}}""" },
            { "card_deck_settings", """{}""" },
            { "shop_item_offer", """{"data": []}""" },
            { "shop_item_promotion", """{"data": []}""" },
            { "shop_refresh_setting", """{"cost": 10, "time": 86400}""" },
            { "CareerModeSettings", """{"xp": 50, "datas": [{"titleID": 1, "subTitleID": 1, "countries": [1], "cities": [1], "matchInfo": [{"stadium": "arena2", "match_time": 1, "roundtimeinsecs": 60, "win_amount_coins": 100, "opponent_can_boost": false, "opponent_max_throttle": 1, "overtime": false, "AI": "default"}]}]}""" },
            { "rate_me", """{"career_level": []}""" },
            { "achievements", """{"datas": [], "achievementGroups": {}, "currentAchievementData": {}}""" },
            { "tiers_new", """{"tiers": [{"tier": 0, "repair": {"time": 3600, "cost": 0, "instant_cost": 0}, "levels": []}, {"tier": 1, "repair": {"time": 3600, "cost": 0, "instant_cost": 0}, "levels": []}]}""" },
            { "share_replay_reward", """{}""" },
            { "invite_reward", """{}""" },
            { "referral_rewards", """{"referred": {}, "referrer": {"bills": 10}}""" },
            { "stadiumPhysics", """{"datas": []}""" },
            { "all_match_times", """{"play": [{"id": 1, "gameTime": 180, "matchMakingTime": 8}, {"id": 2, "gameTime": 180, "matchMakingTime": 8}, {"id": 3, "gameTime": 180, "matchMakingTime": 8}, {"id": 29, "gameTime": 180, "matchMakingTime": 8}, {"id": 30, "gameTime": 180, "matchMakingTime": 8}, {"id": 31, "gameTime": 180, "matchMakingTime": 8}], "tournament": [], "free_practice": []}""" },
            { "BallPhysics", """{}""" },
            { "events_config", """{"unlock_playerLevel": 1, "max_tickets": 5, "refill_seconds": 3600}""" },
            { "pvp_server_setting", """{"DebugMode": false, "RetryCount": 3}""" },
            { "incent", """{"facebook": 0}""" },
            { "slot_coins", """{"coins_500": {"sets": []}, "coins_1000": {"sets": []}, "coins_2000": {"sets": []}, "coins_5000": {"sets": []}, "coins_10000": {"sets": []}, "coins_20000": {"sets": []}, "coins_50000": {"sets": []}, "coins_100000": {"sets": []}, "coins_200000": {"sets": []}}""" },
            { "announcement_check_frequency", """{"frequency": 300}""" },
            { "MiniGameSettings", """{"datas": [{"ID": "CoinGame_1", "GameNameLocalID": 0, "EntryFee": 50, "SystemFeePercent": 10, "GameTime": 30, "HitBallScore": 100, "HitNodeScore": 10, "ResetBoostNodeTime": 5, "ResetBallTime": 10, "AI_minLevel": 0, "AI_maxLevel": 0, "BonusResetBallTime": 5, "BonusTime": 10, "BonusScore": 200}, {"ID": "CoinGame_2", "GameNameLocalID": 0, "EntryFee": 0, "SystemFeePercent": 10, "GameTime": 30, "HitBallScore": 100, "HitNodeScore": 10, "ResetBoostNodeTime": 5, "ResetBallTime": 10, "AI_minLevel": 0, "AI_maxLevel": 0, "BonusResetBallTime": 5, "BonusTime": 10, "BonusScore": 200}, {"ID": "CoinGame_3", "GameNameLocalID": 0, "EntryFee": 0, "SystemFeePercent": 10, "GameTime": 30, "HitBallScore": 100, "HitNodeScore": 10, "ResetBoostNodeTime": 5, "ResetBallTime": 10, "AI_minLevel": 0, "AI_maxLevel": 0, "BonusResetBallTime": 5, "BonusTime": 10, "BonusScore": 200}]}""" },
            { "locked_chests_settings", """{"min_size": 4, "max_size": 4, "expand_cost": 0, "expand_cost_currency": "hard_currency", "instant_unlock_cost_per_minute": 0.6}""" },
            // The server's handling of the cars' model (their car_model tag), as their classification has it.
            { "vehicleModelPhysics", """{"datas": [{"name": "sports_A", "forceDirection": 1.7, "flyRatio": 0.4, "driftFrontSlip": 0.3, "driftRearSlip": 0.2, "gasForce": 1.5, "groundBoost": 20, "airBoost": 20, "shootAssistAngle": 20, "shootAssistLerp": 0.6, "bicycleMoveForwardForce": 7, "bicycleMoveRightForce": 6, "bicycleMoveRightTurnForce": 0.51, "crashMultiplier": 1, "ballForceMaxValue1": 4, "flyRatioFactor1": 0.8, "forceDirectionFactor1": 0.8, "ballForceMaxValue2": 6, "flyRatioFactor2": 0.8, "forceDirectionFactor2": 0.8, "flyRatioFactor3": 0.5, "forceDirectionFactor3": 1, "respawnTime": 3}]}""" },
            { "garage_slot_prices_new", """{"prices": [{"count": 3, "price": 50, "currency": "hard_currency"}, {"count": 4, "price": 100, "currency": "hard_currency"}]}""" },
            { "economy_conversions", """{"hard_currency": {"soft_currency": [{"startAmount": 0, "multiplyBy": 1, "divideBy": 100}], "energy": [{"startAmount": 0, "multiplyBy": 1, "divideBy": 1}]}, "soft_currency": {"hard_currency": [{"startAmount": 0, "multiplyBy": 100, "divideBy": 1}]}}""" },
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
            state.Arenas.Add(Arena(3, "Practice", "practice"));
            // The play menu's three wager matches (WagerMatchSelectUiTask's 29, 30 and 31), each with its soft-currency entry fee.
            state.Arenas.Add(Arena(29, "Wager29", "wager", 100));
            state.Arenas.Add(Arena(30, "Wager30", "wager", 500));
            state.Arenas.Add(Arena(31, "Wager31", "wager", 1000));
            // The starter car, and the robot's and the AI's other car (62).
            foreach (int carId in new[] { 1, 62 })
            {
                state.Catalogue.Add(new JsonObject
                {
                    ["id"] = carId,
                    ["sku"] = "car_" + carId,
                    ["timestamp"] = "2017-01-01T00:00:00.000Z",
                    ["language"] = "en",
                    ["data"] = new JsonObject { ["car_id"] = carId, ["tier"] = 1, ["level"] = 1, ["soft_currency"] = 0, ["selling_price"] = 0 },
                    ["translated"] = new JsonObject { ["display_name"] = "Car " + carId, ["sub_name"] = string.Empty },
                    ["tags"] = new JsonArray { new JsonObject { ["category"] = "Category", ["tag"] = "Vehicle" }, new JsonObject { ["category"] = "car_model", ["tag"] = "sports_A" } },
                });
            }
            state.StarterSkus.Add("car_1");
            // The default trail, topper, wheel and explosion, one of each part type the garage loads.
            state.Catalogue.Add(Part(2, "trail_default", "Trail"));
            state.Catalogue.Add(Part(3, "None", "Topper"));
            state.Catalogue.Add(Part(4, "Default", "Wheel"));
            state.Catalogue.Add(Part(5, "explosion_default", "Explosion"));
            // The medals of the eight trainings (the hit-ball drills, then the training screen's cards), each paying coins.
            int achievementId = 1;
            for (int training = 1; training <= 8; ++training)
            {
                foreach (string medal in new[] { "Bronze", "Silver", "Gold" })
                {
                    state.Achievements.Add(new JsonObject
                    {
                        ["id"] = achievementId++,
                        ["name"] = "Training" + training + "_" + medal,
                        ["changes"] = new JsonArray { new JsonObject { ["kind"] = "add", ["target"] = "soft_currency", ["data"] = "10" } },
                    });
                }
            }
            // The tutorial match's award, paying gold.
            state.Achievements.Add(new JsonObject
            {
                ["id"] = achievementId++,
                ["name"] = "hidden_ftue_award_1",
                ["changes"] = new JsonArray { new JsonObject { ["kind"] = "add", ["target"] = "hard_currency", ["data"] = "10" } },
            });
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

        private static JsonObject Arena(int id, string name, string category = "arena", int entryFee = 0)
        {
            return new JsonObject
            {
                ["id"] = id,
                ["name"] = name,
                ["category"] = category,
                ["permissions"] = new JsonArray { "play" },
                ["data"] = new JsonObject { ["entry_fee"] = entryFee, ["hard_currency_fee"] = 0, ["winning_cut_percent"] = entryFee > 0 ? 10 : 0, ["humans_only"] = 0 },
                ["translated"] = new JsonObject(),
            };
        }
    }
}
