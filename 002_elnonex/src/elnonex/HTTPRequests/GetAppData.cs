/*
 * Loads the game's server-side configuration with one GET request, turns each named section of the
 * reply into a typed object and hands each object to the service that owns it. Send asks for a
 * comma-separated list of section names and registers OnGetAppDataCompleted as the callback. The
 * reply's ResponseData carries every section as raw JSON text, so the callback parses each one a
 * second time into ParsedData and then applies the sections one by one in a fixed order. The first
 * section that is missing logs an error, raises GetAppDataComplete with false and ends the run,
 * while services updated before it keep their new data. GetAppDataComplete with true is raised
 * only after every section has been applied, and request errors reach OnErrorHandled, which raises
 * the same event with false.
 */
using System.Collections.Generic;
using UnityEngine;
using ELNONEX.SDK;
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using ELNONEX.Countly;
namespace ELNONEX.HTTPRequests
{
    /// <summary>
    /// Only static members are used, and nothing ties a reply to the call that sent it, so two
    /// overlapping Send calls would each apply their reply to the same services, the later reply
    /// overwriting the earlier one.
    /// </summary>
    public class GetAppData
    {
        /// <summary>
        /// Returns as soon as the request is queued on the shared HttpRequestManager for the
        /// General backend; the outcome is reported only through the GetAppDataComplete event,
        /// raised either by OnGetAppDataCompleted or by OnErrorHandled, so callers have to wait for
        /// that event rather than check anything here.
        /// </summary>
        public static void Send()
        {
            HttpRequestManager tInstance = Services.Get<HttpRequestManager>();
            // Adding a section takes matching edits in several places: its key in this list, a
            // string field with the same key in ResponseData, a typed field in ParsedData, a parse
            // line and an apply step in OnGetAppDataCompleted.
            string list = "xp_levels_new,xp_levels_reward_new,achievement_settings,player_xp_settings,group_match_cost_new,daily_reward_settings,stadium_res_settings,stadium_goal_celebrate,iap_settings,car_res_boostTrail,car_flip_effect,bgm_setting,sfx_setting,car_res_settings,car_res_classification,car_res_vehicleType,car_res_wheelType,car_res_wheelMaterial,car_res_lightType,car_res_pipeFlame,car_res_Images,CareerModeSettings,rate_me,analytics_event_whitelist,tiers_new,achievements,share_replay_reward,invite_reward,referral_rewards,stadiumPhysics,all_match_times,BallPhysics,events_config,pvp_server_setting,incent,slot_coins,announcement_check_frequency,car_wheel_items,car_topper_items,MiniGameSettings,cards_all_data,locked_chests_settings,vehicleModelPhysics,card_deck_settings,shop_item_offer,shop_item_promotion,shop_refresh_setting";
            // The names are sent as one comma-separated query value, as in
            // names=xp_levels_new,xp_levels_reward_new and so on, so a section name can never
            // contain a comma.
            tInstance.SendGet(HttpRequestManager.ServerBackend.General, "appdata/data?names="+ list , OnGetAppDataCompleted, null, true);
        }
        /// <summary>
        /// Top-level shape of the reply: a status code plus a data block whose values are
        /// themselves JSON strings, which is why a second parse is needed.
        /// </summary>
        [System.Serializable]
        public class Response
        {
            public int code;
            public ResponseData data;
            /// <summary>
            /// Created together with the response, so the callback can assign every parsed section
            /// into it without creating or null-checking the container first.
            /// </summary>
            public ParsedData parsedData = new ParsedData();
        }
        /// <summary>
        /// Typed result of each section. Several names differ from the server keys: xp_levels comes
        /// from xp_levels_new, Tiers from tiers_new, stadium_physic_datas from stadiumPhysics,
        /// ball_physics_data from BallPhysics and incent_data from incent, so the parse lines in
        /// the callback are the only record of which key feeds which field.
        /// </summary>
        public class ParsedData
        {
            public XpLevelDataBaseRoot xp_levels;
            public XpLevelRewardDataRoot xp_levels_reward;
            public AchievementSettings.DataObject achievement_settings;
            public GroupMatchCostDataRoot group_match_cost;
            public DailyBonusData daily_reward_settings;
            public CountlyNative.WhitelistData analytics_event_whitelist;
            public StadiumResDataRoot stadium_res_settings;
            public StadiumGoalCelebrateDataRoot stadium_goal_celebrate;
            public IAPSettings.DataObject iap_settings;
            public BoostEffectTable car_res_boostTrail;
            public FlipTrailTable car_flip_effect;
            public BGMSettings.BGMDataRoot bgm_setting;
            public SFXSettings.SFXDataRoot sfx_setting;
            public CarSettingRoot car_res_settings;
            public CarClassificationRoot car_res_classification;
            public CarTypeRoot car_res_vehicleType;
            public WheelTypeRoot car_res_wheelType;
            public WheelMaterialRoot car_res_wheelMaterial;
            public LightTypeRoot car_res_lightType;
            public pipeFlameRoot car_res_pipeFlame;
            public ImageRoot car_res_Images;
            public TopperItemsRoot car_topper_items;
            public WheelItemsRoot car_wheel_items;
            public SkillCardDataRoot cards_all_data;
            public CardDeckSettingData card_deck_settings;       
            public DailyDealOfferItemsRoot shop_item_offer;
            public DailyDealPromoItemsRoot shop_item_promotion;
            public DailyDealRefreshSettingData shop_refresh_setting;
            public CareerModeService.CareerDataRoot CareerModeSettings;
            public RateMeService.RateMeDataRoot rate_me;
            public AchievementRewardDataRoot achievements;
            public CarLevelUpDataRoot Tiers;
            public ShareRewardData share_replay_reward;
            public InviteRewardDataRoot invite_reward;
            public ReferralRewardDataRoot referral_rewards;
            public StadiumPhysicDataRoot stadium_physic_datas;
            public AllMatchsTimesDataRoot all_match_times_datas;
            public BallPhysicsSettings ball_physics_data;
            public ri.Data.TournamentResponseData.EventsConfigData events_config;
            public PvpServerSetting pvp_server_setting;
            public IncentData incent_data;
            public SlotCoinsData slot_coins;
            public AnnouncementCheckFrequency announcement_check_frequency;
            public MiniGameSettings MiniGameSettings;
            public Chest.LockedChestsSettingsData locked_chests_settings;
            public VehicleModelPhysics vehicleModelPhysics;
        }
        /// <summary>
        /// Each field holds the raw JSON text of one section under its server key; the apply steps
        /// treat a null parse result as a missing section.
        /// </summary>
        [System.Serializable]
        public class ResponseData
        {
           public string xp_levels_new;
           public string xp_levels_reward_new;
           public string achievement_settings;
           public string group_match_cost_new;
           public string daily_reward_settings;
           public string analytics_event_whitelist;
           public string stadium_res_settings;
           public string stadium_goal_celebrate;
           public string iap_settings;
           public string car_res_boostTrail;
           public string car_flip_effect;
           public string bgm_setting;
           public string sfx_setting;
           public string car_res_settings;
           public string car_res_classification;
           public string car_res_vehicleType;
           public string car_res_wheelType;
           public string car_res_wheelMaterial;
           public string car_res_lightType;
           public string car_res_pipeFlame;
           public string car_res_Images;
            public string car_wheel_items;
            public string car_topper_items;
            public string cards_all_data;
            public string card_deck_settings;
            public string shop_item_offer;
            public string shop_item_promotion;
            public string shop_refresh_setting;
            public string CareerModeSettings;
            public string rate_me;
            public string achievements;
            public string tiers_new;
            public string share_replay_reward;
            public string invite_reward;
            public string referral_rewards;
            public string stadiumPhysics;
            public string all_match_times;
            public string VehiclePhysics;
            public string BallPhysics;
            public string events_config;
            public string pvp_server_setting;
            public string incent;
            public string slot_coins;
            public string item_textid;
            public string announcement_check_frequency;
            public string MiniGameSettings;
            public string locked_chests_settings;
            public string vehicleModelPhysics;
        }
        /// <summary>
        /// Shape of the daily_reward_settings section. The callback does not store it anywhere; the
        /// whole object becomes the payload of the DailyBonusSettingsUpdated event for its
        /// listeners.
        /// </summary>
        [System.Serializable]
        public class DailyBonusData
        {
            public int duration;
            public int hard_currency;
            public int bill_limit;
        }

        static WebRequest.OnComplete listener;
	    static HttpRequestError.ErrorCallback error;
	    /// <summary>
	    /// Runs once per reply. Parsing and applying happen in two separate passes, and any section
	    /// whose parse result is null stops the second pass at that section's step.
	    /// </summary>
	    private static void OnGetAppDataCompleted (int id, string json, object userData)
	    {
		    Response response;
		    // HandleError is handed OnErrorHandled as its error callback; a true result ends the
		    // method here, and otherwise response holds the deserialized reply.
		    if (HttpRequestError.HandleError (id, json, out response, OnErrorHandled))
			    return;
            // Xp Levels.
            response.parsedData.xp_levels = Tools.Json.FromJson<XpLevelDataBaseRoot>(response.data.xp_levels_new);
            // XP Levels reward.
            response.parsedData.xp_levels_reward = Tools.Json.FromJson<XpLevelRewardDataRoot>(response.data.xp_levels_reward_new);
            // Every section is parsed before any is applied, so a section that fails to parse
            // matters only when its apply step is reached, and the apply order below decides which
            // services already hold new data when a failure ends the run.
            response.parsedData.achievement_settings = Tools.Json.FromJson<AchievementSettings.DataObject>(response.data.achievement_settings);
            response.parsedData.group_match_cost = Tools.Json.FromJson<GroupMatchCostDataRoot>(response.data.group_match_cost_new);
            response.parsedData.daily_reward_settings = Tools.Json.FromJson<DailyBonusData>(response.data.daily_reward_settings);
            response.parsedData.analytics_event_whitelist = Tools.Json.FromJson<CountlyNative.WhitelistData>(response.data.analytics_event_whitelist);
            response.parsedData.stadium_res_settings = Tools.Json.FromJson<StadiumResDataRoot>(response.data.stadium_res_settings);
            response.parsedData.stadium_goal_celebrate = Tools.Json.FromJson<StadiumGoalCelebrateDataRoot>(response.data.stadium_goal_celebrate);
            response.parsedData.iap_settings = Tools.Json.FromJson<IAPSettings.DataObject>(response.data.iap_settings);
            response.parsedData.car_res_boostTrail = Tools.Json.FromJson<BoostEffectTable>(response.data.car_res_boostTrail);
            response.parsedData.car_flip_effect = Tools.Json.FromJson<FlipTrailTable>(response.data.car_flip_effect);
            response.parsedData.bgm_setting = Tools.Json.FromJson<BGMSettings.BGMDataRoot>(response.data.bgm_setting);
            response.parsedData.sfx_setting = Tools.Json.FromJson<SFXSettings.SFXDataRoot>(response.data.sfx_setting);
            response.parsedData.car_res_settings = Tools.Json.FromJson<CarSettingRoot>(response.data.car_res_settings);
            response.parsedData.car_res_classification = Tools.Json.FromJson<CarClassificationRoot>(response.data.car_res_classification);
            response.parsedData.car_res_vehicleType = Tools.Json.FromJson<CarTypeRoot>(response.data.car_res_vehicleType);
            response.parsedData.car_res_wheelType = Tools.Json.FromJson<WheelTypeRoot>(response.data.car_res_wheelType);
            response.parsedData.car_res_wheelMaterial = Tools.Json.FromJson<WheelMaterialRoot>(response.data.car_res_wheelMaterial);
            response.parsedData.car_res_lightType = Tools.Json.FromJson<LightTypeRoot>(response.data.car_res_lightType);
            response.parsedData.car_res_pipeFlame = Tools.Json.FromJson<pipeFlameRoot>(response.data.car_res_pipeFlame);
            response.parsedData.car_res_Images = Tools.Json.FromJson<ImageRoot>(response.data.car_res_Images); 
            response.parsedData.car_wheel_items = Tools.Json.FromJson<WheelItemsRoot>(response.data.car_wheel_items);  
            response.parsedData.car_topper_items = Tools.Json.FromJson<TopperItemsRoot>(response.data.car_topper_items);
            response.parsedData.cards_all_data = Tools.Json.FromJson<SkillCardDataRoot>(response.data.cards_all_data);
            response.parsedData.card_deck_settings = Tools.Json.FromJson<CardDeckSettingData>(response.data.card_deck_settings);
            response.parsedData.shop_item_offer = Tools.Json.FromJson<DailyDealOfferItemsRoot>(response.data.shop_item_offer);
            response.parsedData.shop_item_promotion = Tools.Json.FromJson<DailyDealPromoItemsRoot>(response.data.shop_item_promotion);
            response.parsedData.shop_refresh_setting = Tools.Json.FromJson<DailyDealRefreshSettingData>(response.data.shop_refresh_setting);
            response.parsedData.CareerModeSettings = Tools.Json.FromJson<CareerModeService.CareerDataRoot>(response.data.CareerModeSettings);
            response.parsedData.rate_me = Tools.Json.FromJson<RateMeService.RateMeDataRoot>(response.data.rate_me);
            response.parsedData.achievements = Tools.Json.FromJson<AchievementRewardDataRoot>(response.data.achievements);
            // The garage tier data comes from the tiers_new key, not from a key called Tiers.
            response.parsedData.Tiers = Tools.Json.FromJson<CarLevelUpDataRoot>(response.data.tiers_new);
            response.parsedData.share_replay_reward = Tools.Json.FromJson<ShareRewardData>(response.data.share_replay_reward);
            response.parsedData.invite_reward = Tools.Json.FromJson<InviteRewardDataRoot>(response.data.invite_reward);
            response.parsedData.referral_rewards = Tools.Json.FromJson<ReferralRewardDataRoot>(response.data.referral_rewards);
            // The server keys stadiumPhysics, all_match_times and BallPhysics map to fields named
            // stadium_physic_datas, all_match_times_datas and ball_physics_data.
            response.parsedData.stadium_physic_datas = Tools.Json.FromJson<StadiumPhysicDataRoot>(response.data.stadiumPhysics);
            response.parsedData.all_match_times_datas = Tools.Json.FromJson<AllMatchsTimesDataRoot>(response.data.all_match_times);
            response.parsedData.ball_physics_data = Tools.Json.FromJson<BallPhysicsSettings>(response.data.BallPhysics);
            response.parsedData.events_config = Tools.Json.FromJson<ri.Data.TournamentResponseData.EventsConfigData>(response.data.events_config);
            response.parsedData.pvp_server_setting = Tools.Json.FromJson<PvpServerSetting>(response.data.pvp_server_setting);
            response.parsedData.incent_data = Tools.Json.FromJson<IncentData>(response.data.incent);
            response.parsedData.slot_coins = Tools.Json.FromJson<SlotCoinsData>(response.data.slot_coins);
            response.parsedData.announcement_check_frequency = Tools.Json.FromJson<AnnouncementCheckFrequency>(response.data.announcement_check_frequency);
            response.parsedData.MiniGameSettings = Tools.Json.FromJson<MiniGameSettings>(response.data.MiniGameSettings);
            response.parsedData.locked_chests_settings = Tools.Json.FromJson<Chest.LockedChestsSettingsData>(response.data.locked_chests_settings);
            response.parsedData.vehicleModelPhysics = Tools.Json.FromJson<VehicleModelPhysics>(response.data.vehicleModelPhysics);

            // Process and insert data into their services.
            if (response.parsedData.xp_levels != null)
            {
                // A single list built from the levels array is passed both as the event payload
                // and to PlayerManager, so both receive the same list instance.
                List<XpLevelDataBase> xpLevels = new List<XpLevelDataBase>(response.parsedData.xp_levels.levels);
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.XPLevelDataUpdated, xpLevels);
                Services.Get<PlayerManager>().InitXpLevelData(xpLevels);
            }
            else
            {
                // Failure pattern shared by every later section: log, raise GetAppDataComplete
                // with false and return, leaving the services set up before this point with their
                // new values.
                RiDebug.LogError("Missing xp levels data.");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.xp_levels_reward != null)
                Services.Get<PlayerManager>().InitXpLevelRewardData(response.parsedData.xp_levels_reward.levels);
            else
            {
                RiDebug.LogError("Missing XpLevelReward data.");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            // Checked the other way round from the sections around it, so the success path simply
            // continues to the SetAchievementSettings call below.
            if (response.parsedData.achievement_settings == null)
            {
                RiDebug.LogError("Deserialize achievement settings data failed.");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
		    // The parsed data object is wrapped in a new AchievementSettings before
		    // MainGameDataManager stores it.
		    Services.Get<MainGameDataManager>().SetAchievementSettings (new AchievementSettings (response.parsedData.achievement_settings));
            if (response.parsedData.group_match_cost != null)
            {
                // Only the costs array is kept: it is copied into a new GroupMatchCostDataArray
                // that replaces MainGameDataManager's previous value as a whole.
                GroupMatchCostDataArray gm_data = new GroupMatchCostDataArray();
                gm_data.group_match_cost = response.parsedData.group_match_cost.costs;
                Services.Get<MainGameDataManager>().m_GroupMatchCostData = gm_data;
            }
            else
            {
                RiDebug.LogError("Missing group_match_data from server");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.daily_reward_settings != null)
            {
                // Nothing is stored here; the settings reach their consumers only through this
                // event.
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.DailyBonusSettingsUpdated, response.parsedData.daily_reward_settings);
            }
            else
            {
                RiDebug.LogError("Missing daily_reward_settings from server");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            // Only the events list of the whitelist is passed on to CountlyNative; the rest of the
            // parsed object is not used.
            if (response.parsedData.analytics_event_whitelist != null)
                CountlyNative.SetWhiteListData(response.parsedData.analytics_event_whitelist.events);
            else
            {
                RiDebug.LogError("Missing analytics_event_whitelist from server");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.stadium_res_settings != null)
                Services.Get<ri.StadiumDataService>().SetStadiumData(response.parsedData.stadium_res_settings);
            else
            {
                RiDebug.LogError("Missing stadium res settings data from server");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.stadium_goal_celebrate != null)
                Services.Get<ri.StadiumDataService>().SetStadiumGoalCelebrateData(response.parsedData.stadium_goal_celebrate);
            else
            {
                RiDebug.LogError("Missing stadium goal celebrate data from server");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            // Needs both the parsed section and a registered IAPManager; if the manager is not
            // registered, the run fails with the same missing-data message even when the section
            // arrived.
            if (response.parsedData.iap_settings != null && Services.Has<IAPManager>())
                Services.Get<IAPManager>().SetIapSettingsData(response.parsedData.iap_settings);
            else
            {
                RiDebug.LogError("Missing iap_settings appdata");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.car_res_boostTrail != null)
                Services.Get<BoostTrailService>().SetData(response.parsedData.car_res_boostTrail);
            else
            {
                RiDebug.LogError("Missing car_res_boostTrail appdata");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.car_flip_effect != null)
                Services.Get<FlipTrailService>().SetData(response.parsedData.car_flip_effect);
            else
            {
                RiDebug.LogError("Missing car_flip_effect appdata");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            // Needs SoundManager.Instance as well as the data, so a null sound manager ends the
            // run with the bgm_setting error; the sfx step below has the same condition.
            if (response.parsedData.bgm_setting != null && SoundManager.Instance != null)
                SoundManager.Instance.SetBgmSettings(response.parsedData.bgm_setting);
            else
            {
                RiDebug.LogError("Missing bgm_setting appdata");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.sfx_setting != null && SoundManager.Instance != null)
                SoundManager.Instance.SetSfxSettings(response.parsedData.sfx_setting);
            else
            {
                RiDebug.LogError("Missing sfx_setting appdata");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            // The eight car resource sections are applied together in a single
            // AddServerSettingData call; if any one of them is null none of the eight is applied,
            // and the error names only car_res_settings.
            if (response.parsedData.car_res_settings != null && response.parsedData.car_res_classification != null && response.parsedData.car_res_vehicleType != null
                && response.parsedData.car_res_wheelType != null && response.parsedData.car_res_wheelMaterial != null && response.parsedData.car_res_lightType != null
                && response.parsedData.car_res_pipeFlame != null && response.parsedData.car_res_Images != null)
                Services.Get<CarResSettings>().AddServerSettingData(response.parsedData.car_res_settings, response.parsedData.car_res_classification, response.parsedData.car_res_vehicleType
                        ,response.parsedData.car_res_wheelType, response.parsedData.car_res_wheelMaterial, response.parsedData.car_res_lightType,response.parsedData.car_res_pipeFlame,response.parsedData.car_res_Images);
            else
            {
                RiDebug.LogError("Missing car_res_settings appdata");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.CareerModeSettings != null)
                Services.Get<CareerModeService>().SetData(response.parsedData.CareerModeSettings);
            else
            {
                RiDebug.LogError("Missing CareerModeSettings appdata");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.rate_me != null)
                Services.Get<RateMeService>().SetData(response.parsedData.rate_me);
            else
            {
                RiDebug.LogError("Missing rate_me appdata");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            // Assigned straight to a GarageService property, replacing whatever tier data it held
            // before.
            if (response.parsedData.Tiers != null)
                Services.Get<GarageService>().CarLevelUpInfo = response.parsedData.Tiers;
            else
            {
                RiDebug.LogError("Missing Tiers appdata");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.achievements != null)
                Services.Get<AchievementService>().SetData (response.parsedData.achievements);
            else
            {
                RiDebug.LogError ("Missing achievements appdata");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.share_replay_reward != null)
                Services.Get<MainGameDataManager>().SetShareRewardData(response.parsedData.share_replay_reward);
            else
            {
                // This log text and the next three give only the section name.
                RiDebug.LogError("share_replay_reward");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }

            // InviteRewardService receives invite_reward and referral_rewards in two separate
            // calls; if the referral data is missing, the invite data stays applied.
            if (response.parsedData.invite_reward != null)
                Services.Get<InviteRewardService>().SetInviteRewardData(response.parsedData.invite_reward);
            else
            {
                RiDebug.LogError("invite_reward");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }

            if (response.parsedData.referral_rewards != null)
                Services.Get<InviteRewardService>().SetReferralRewardData(response.parsedData.referral_rewards);
            else
            {
                RiDebug.LogError("referral_rewards");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.stadium_physic_datas != null)
                Services.Get<ri.StadiumDataService>().SetStadiumPhysicData(response.parsedData.stadium_physic_datas);
            else
            {
                RiDebug.LogError("stadium_physic_datas");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            // Unlike the other sections, a missing all_match_times or BallPhysics section ends the
            // run without an error log, so only the false event shows that something went wrong.
            if (response.parsedData.all_match_times_datas != null)
                Services.Get<ri.StadiumDataService>().SetAllMatchTimesData(response.parsedData.all_match_times_datas);
            else
            {
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.ball_physics_data != null)
                Services.Get<NetworkDataManager>().BallPhysicsData = response.parsedData.ball_physics_data;
            else
            {
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.events_config != null)
                Services.Get<TournamentService>().ConfigData = response.parsedData.events_config;
            else
            {
                RiDebug.LogError("events_config data missing");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            // The section is required, but applying it is optional: when no FaceBookManager
            // instance exists, the facebook bonus is dropped and the run carries on. Only the
            // facebook field of the section is read.
            if (response.parsedData.incent_data != null)
            {
                if (ServiceLocator<FaceBookManager>.Instance != null)
                {
                    ServiceLocator<FaceBookManager>.Instance.LoginFBBonus = response.parsedData.incent_data.facebook;
                }
            }
            else
            {
                RiDebug.LogError("incent data missing");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.slot_coins != null)
            {
                // Each numeric field maps to a fixed slot key with a k suffix, e.g. coins_1000
                // goes to "coins_1k" and coins_200000 to "coins_200k", while coins_500 keeps its
                // number. After all nine slots are set, SlotSettingsUpdated is raised with true.
                SlotSettingService slots = Services.Get<RB.Data.SlotSettingService>();
                slots.SetSlots("coins_500", response.parsedData.slot_coins.coins_500);
                slots.SetSlots("coins_1k", response.parsedData.slot_coins.coins_1000);
                slots.SetSlots("coins_2k", response.parsedData.slot_coins.coins_2000);
                slots.SetSlots("coins_5k", response.parsedData.slot_coins.coins_5000);
                slots.SetSlots("coins_10k", response.parsedData.slot_coins.coins_10000);
                slots.SetSlots("coins_20k", response.parsedData.slot_coins.coins_20000);
                slots.SetSlots("coins_50k", response.parsedData.slot_coins.coins_50000);
                slots.SetSlots("coins_100k", response.parsedData.slot_coins.coins_100000);
                slots.SetSlots("coins_200k", response.parsedData.slot_coins.coins_200000);
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.SlotSettingsUpdated, true);
            }
            else
            {
                RiDebug.LogError("slot_coins data missing");
                // The only failure that raises two events: SlotSettingsUpdated with false for its
                // own listeners, then the usual GetAppDataComplete with false.
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.SlotSettingsUpdated, false);
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.announcement_check_frequency != null)
            {
                // A zero or negative frequency is logged but does not end the run; the existing
                // value of the static LobbyUITask.ANNOUNCEMENT_TIMER is kept and the next section
                // is applied. For example, a frequency of 0 logs the error and leaves the timer
                // unchanged.
                if (response.parsedData.announcement_check_frequency.frequency > 0)
                {
                    ELNONEX.Tasks.LobbyUITask.ANNOUNCEMENT_TIMER = response.parsedData.announcement_check_frequency.frequency;
                }
                else
                {
                    RiDebug.LogError("announcement_check_frequency should be larger than 0");
                }
            }
            else
            {
                RiDebug.LogError("announcement_check_frequency data missing");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            // Wheel items and, further down, topper items go to the same CarResSettings as the
            // eight-section group but are applied separately, after AddServerSettingData has
            // already run.
            if (response.parsedData.car_wheel_items != null)
                Services.Get<CarResSettings>().SetWheelData(response.parsedData.car_wheel_items);
            else
            {
                RiDebug.LogError("Missing car_wheel_items appdata");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            // SkillCardService receives three sections at different points in the run: card data
            // here, deck settings next and vehicle model physics near the end.
            if (response.parsedData.cards_all_data != null)
                Services.Get<SkillCardService>().SetData(response.parsedData.cards_all_data);
            else
            {
                RiDebug.LogError("Missing cards_all_data appdata");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.card_deck_settings != null)
                Services.Get<SkillCardService>().SetCardDeckSettingData(response.parsedData.card_deck_settings);
            else
            {
                RiDebug.LogError("Missing card_deck_settings appdata");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            // DailyDealService receives offers, promotions and refresh settings in three separate
            // calls, so a failure part-way through leaves the earlier ones applied.
            if (response.parsedData.shop_item_offer != null)
                Services.Get<DailyDealService>().SetDailyDealOfferData(response.parsedData.shop_item_offer);
            else
            {
                RiDebug.LogError("Missing shop_item_offer appdata");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.shop_item_promotion != null)
                Services.Get<DailyDealService>().SetDailyDealPromoItemsData(response.parsedData.shop_item_promotion);
            else
            {
                RiDebug.LogError("Missing shop_item_promotion appdata");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.shop_refresh_setting != null)
                Services.Get<DailyDealService>().SetDailyDealRefreshSettingData(response.parsedData.shop_refresh_setting);
            else
            {
                RiDebug.LogError("Missing shop_refresh_setting appdata");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.car_topper_items != null)
                Services.Get<CarResSettings>().SetTopperData(response.parsedData.car_topper_items);
            else
            {
                RiDebug.LogError("Missing car_topper_items appdata");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            // The parsed settings are passed to MiniGameService.SetupSettings.
            if (response.parsedData.MiniGameSettings != null)
                Services.Get<MiniGameService>().SetupSettings(response.parsedData.MiniGameSettings);
            else
            {
                RiDebug.LogError("MiniGameSettings data missing");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            // ChestService stores the locked chests settings parsed from locked_chests_settings.
            if (response.parsedData.locked_chests_settings != null)
                Services.Get<Chest.ChestService>().SetLockedChestsSettingsData(response.parsedData.locked_chests_settings);
            else
            {
                RiDebug.LogError("locked_chests_settings data missing");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            if (response.parsedData.vehicleModelPhysics != null)
            {
                // The same parsed object is handed to SkillCardService and stored on
                // NetworkDataManager, so both hold one shared instance.
                Services.Get<SkillCardService>().SetVehicleModelPhysicValue(response.parsedData.vehicleModelPhysics);
                Services.Get<NetworkDataManager>().VehiclePhysicsData = response.parsedData.vehicleModelPhysics;
            }
            else
            {
                RiDebug.LogError("vehicleModelPhysics data missing");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            // Parsed with the others but checked last. Its RetryCount becomes NetworkDataManager's
            // connect retry count.
            if (response.parsedData.pvp_server_setting == null)
            {
                RiDebug.LogError("pvp_server_setting data missing");
                Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
                return;
            }
            Services.Get<NetworkDataManager>().RetryConnectCount = response.parsedData.pvp_server_setting.RetryCount;
            // The dedicated server takes its settings (the debug switch) from the same section.
            if (Services.Has<Networking.Server.DedicatedServer>())
            {
                // Services.Has guards this step, so a process without a registered DedicatedServer
                // skips it and still succeeds.
                Services.Get<Networking.Server.DedicatedServer>().ServerSetting = response.parsedData.pvp_server_setting;
            }
            // The only place that reports success; it is reached only after every section above
            // has been applied.
            Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, true);
        }
        /// <summary>
        /// Raises the same failure event as a missing section, so listeners handle a request error
        /// and bad data in one path; userData is ignored.
        /// </summary>
        static void OnErrorHandled (object userData)
	    {
            Services.Get<Event.EventManager>().SendEvent(EGameEvents.GetAppDataComplete, false);
	    }   
    }
}
