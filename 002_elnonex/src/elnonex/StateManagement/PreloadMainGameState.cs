/*
 * Loads the arena and every car needed for a match before play starts. Init starts an asynchronous
 * load of the arena's "_Bullet" prefab; its callback builds a BattleData list of car, controller
 * type, spawn pose and user id, taken from the local player for most solo modes or from the battle
 * info player list otherwise, and asks GameVehicleManager to create each car. Each OnCarLoaded
 * call configures the car, registers it with the WorldSimulator that the constructor installs,
 * adds boost and cosmetic effects, and leaves it inactive. m_preloadCount tracks outstanding cars;
 * when it reaches zero the state moves to DedicatedServerGameState on a server, or
 * BulletPhysWorldState otherwise.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;
using BulletUnity;
using System.Collections.Generic;
using ri.MainGame;
using ELNONEX.Networking.Messages;
using ELNONEX.Res;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.StateManagement
{
    public class PreloadMainGameState : GameState
    {
        /// <summary>
        /// Spawn position and facing for one team slot.
        /// </summary>
        public struct VehicleStartInfo
        {
            public Vector3 pos;
            public Quaternion rotation;
        }

        /// <summary>
        /// Spawn height shared by every start slot.
        /// </summary>
        static float InitY = 0.04f;

        /// <summary>
        /// Red slot 0 sits at x 0, z -4; slots 1 and 2 flank it at x 2 and x -2, z -3.4. Blue
        /// mirrors these on positive z.
        /// </summary>
        private static readonly VehicleStartInfo[] RED_TEAM_START_INFOS = new VehicleStartInfo[] {
        new VehicleStartInfo(){ pos = new Vector3(0,InitY,-4),       rotation = Quaternion.identity },
        new VehicleStartInfo(){ pos = new Vector3(2,InitY,-3.4f),      rotation = Quaternion.identity },
        new VehicleStartInfo(){ pos = new Vector3(-2,InitY,-3.4f),     rotation = Quaternion.identity },
        };

        /// <summary>
        /// Blue cars face the other way from red.
        /// </summary>
        private static readonly VehicleStartInfo[] BLUE_TEAM_START_INFOS = new VehicleStartInfo[] {
        new VehicleStartInfo(){ pos = new Vector3(0, InitY, 4),      rotation = Quaternion.Euler(0, 180, 0) },
        new VehicleStartInfo(){ pos = new Vector3(2, InitY, 3.4f),     rotation = Quaternion.Euler(0, 180, 0) },
        new VehicleStartInfo(){ pos = new Vector3(-2, InitY, 3.4f),    rotation = Quaternion.Euler(0, 180, 0) },
        };

        /// <summary>
        /// One car load request; it is passed as user data through CreateVehicle and comes back in
        /// OnCarLoaded.
        /// </summary>
        public class BattleData
        {
            public long userId;
            public StartBattle.PlayerData battleData;
            public ControllerType controller;
            public Vector3 startingPosition;
            public Quaternion rotation;
        }

        /// <summary>
        /// Cars still loading; set to the full list size before any load starts and decremented
        /// once per OnCarLoaded.
        /// </summary>
        private int m_preloadCount;

        private List<BattleData> m_preloadCars = new List<BattleData>();

        public PreloadMainGameState(StateManager stateMgr) : base(stateMgr)
        {
            // Registered in the constructor so it exists before OnCarLoaded adds vehicles to it.
            ELNONEX.Utils.Services.Set(new WorldSimulator());
        }

        public override void Init()
        {
            PreloadArena();
        }

        private void PreloadArena()
        {
            string arenaPrefabFullAssetName = ELNONEX.Utils.Services.Get<MainGameDataManager>().GetArenaName();
            string arenaScriptAssetName = ELNONEX.Utils.Services.Get<MainGameDataManager>().GetArenaShortName();
            // If either arena name is empty, an error is logged and a fixed default arena is used.
            if (string.IsNullOrEmpty(arenaPrefabFullAssetName) || string.IsNullOrEmpty(arenaScriptAssetName))
            {
                RiDebug.LogError("No arena set!!! Help to set the default arena!!!");
                arenaPrefabFullAssetName = "Assets/Bundles/Arena/Arena2";
                arenaScriptAssetName = "arena2";
            }

            // For example, "Assets/Bundles/Arena/Arena2" with short name "arena2" loads
            // "Assets/Bundles/Arena/Arena2_Bullet.prefab" from bundle "arena2_bullet".
            string prefabPathAndName = arenaPrefabFullAssetName + "_Bullet.prefab";
            string assetBundleName = arenaScriptAssetName + "_bullet";

            ELNONEX.Utils.Services.Get<ResourceManager>().LoadBundleAssetAsync(prefabPathAndName, assetBundleName, OnArenaLoaded);
        }

        /// <summary>
        /// The loaded asset is not used here; the callback only chains into the vehicle preload.
        /// </summary>
        private void OnArenaLoaded(AssetbundleAssets res, string assetName, object userData)
        {
            PreloadVehicle();
        }

        private void PreloadVehicle()
        {
            NetworkDataManager networkDataManager = ELNONEX.Utils.Services.Get<NetworkDataManager>();
            MainGameDataManager mainGameDataManager = ELNONEX.Utils.Services.Get<MainGameDataManager>();

            if (networkDataManager.IsSinglePlayer())
            {
                // Single-player modes outside this list (free play with AI, FTUE and the three
                // coin games) get one car for the local player, built from local selections
                // instead of battle info.
                if (networkDataManager.GameMode != GameMode.Practice_FreePlayWithAI && networkDataManager.GameMode != GameMode.Ftue && networkDataManager.GameMode != GameMode.CoinGame_1 && networkDataManager.GameMode != GameMode.CoinGame_2 && networkDataManager.GameMode != GameMode.CoinGame_3)
                {
                    BattleData battleData = new BattleData();
                    StartBattle.PlayerData newBattleData = new StartBattle.PlayerData();
                    newBattleData.teamType = MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE;

                    // Records the local player's team, which is always the default team in this
                    // branch.
                    ELNONEX.Utils.Services.Get<MainGameDataManager>().m_RealPlayerTeamType = MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE;
                    newBattleData.selectedCarId = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedCarId();
                    newBattleData.selectedBoostId = mainGameDataManager.SelectedBoostItemId;
                    // This locally built entry has car level 0 and player id 0.
                    newBattleData.selectedCarLevel = 0;
                    newBattleData.id = 0;
                    newBattleData.name = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().Name;
                    newBattleData.selectedTrailSku = mainGameDataManager.SelectedTrailSku;
                    newBattleData.selectedTopperSku = mainGameDataManager.SelectedTopperSku;
                    newBattleData.selectedWheelSku = mainGameDataManager.SelectedWheelSku;
                    newBattleData.skillCards = mainGameDataManager.GetPlayerCurrentSkillCards().ToArray();
                    if (networkDataManager.GameMode == GameMode.Practice_HitBallWithBrake)
                    {
                        // Coin flip: a value above 0 in the range -10 to 10 puts the car on the
                        // blue side at z 10 with no rotation; otherwise it goes to z -10 rotated
                        // 180 degrees. The x position is random between -6 and 6.
                        bool blueTeam = Random.Range(-10f, 10f) > 0;
                        Vector3 pos = new Vector3(Random.Range(-6f, 6f), 0.04f, blueTeam ? 10 : -10);
                        Quaternion rotation = blueTeam ? Quaternion.Euler(Vector3.zero) : Quaternion.Euler(new Vector3(0, 180, 0));
                        battleData.battleData = newBattleData;
                        battleData.controller = ControllerType.Single;
                        battleData.startingPosition = pos;
                        battleData.rotation = rotation;
                    }
                    else
                    {
                        battleData.battleData = newBattleData;
                        battleData.controller = ControllerType.Single;
                        // Other modes use slot 0 of the default team.
                        if (MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE == TeamType.Blue)
                        {
                            battleData.startingPosition = BLUE_TEAM_START_INFOS[0].pos;
                            battleData.rotation = BLUE_TEAM_START_INFOS[0].rotation;
                        }
                        else
                        {
                            battleData.startingPosition = RED_TEAM_START_INFOS[0].pos;
                            battleData.rotation = RED_TEAM_START_INFOS[0].rotation;
                        }
                    }
                    battleData.userId = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayerUserID();
                    m_preloadCars.Add(battleData);
                }
                else
                {
                    // The listed modes take every car from BattleInfo.players, and each team fills
                    // its start slots in order.
                    int len = networkDataManager.BattleInfo.players.Length;
                    // Cleared and then refilled with each player's data in the loop below.
                    ELNONEX.Utils.Services.Get<MainGameDataManager>().m_SinglePlayBattleCarIds.Clear();
                    for (int i = 0, blueTeamPos = 0, redTeamPos = 0; i < len; i++)
                    {
                        if (networkDataManager.BattleInfo.players == null)
                        {
                            RiDebug.LogError("null battle info");
                            return;
                        }

                        BattleData battleData = new BattleData();
                        StartBattle.PlayerData newBattleData = networkDataManager.BattleInfo.players[i];
                        var ctlType = ControllerType.Ai;
                        {
                            // Players the network data marks as AI are driven by AI; everyone else
                            // gets SinglePlayer control.
                            ctlType = ((networkDataManager.IsAI(newBattleData.id) ? ControllerType.Ai : ControllerType.SinglePlayer));
                        }

                        battleData.battleData = newBattleData;
                        battleData.controller = ctlType;
                        battleData.userId = networkDataManager.BattleInfo.players[i].userId;
                        // Any team other than Blue takes a red slot. For example, players Red,
                        // Blue, Red get red slot 0, blue slot 0 and red slot 1; each team can hold
                        // at most three players, the length of its start array.
                        if (newBattleData.teamType == TeamType.Blue)
                        {
                            battleData.startingPosition = BLUE_TEAM_START_INFOS[blueTeamPos].pos;
                            battleData.rotation = BLUE_TEAM_START_INFOS[blueTeamPos].rotation;
                            blueTeamPos++;
                        }
                        else
                        {
                            battleData.startingPosition = RED_TEAM_START_INFOS[redTeamPos].pos;
                            battleData.rotation = RED_TEAM_START_INFOS[redTeamPos].rotation;
                            redTeamPos++;
                        }

                        m_preloadCars.Add(battleData);
                        ELNONEX.Utils.Services.Get<MainGameDataManager>().m_SinglePlayBattleCarIds.Add(newBattleData);
                    }
                }
            }
            else
            {
                {
                    // Networked play: every player in the battle info gets a car.
                    int len = networkDataManager.BattleInfo.players.Length;
                    for (int i = 0; i < len; i++)
                    {
                        BattleData battleData = new BattleData();
                        StartBattle.PlayerData newBattleData = networkDataManager.BattleInfo.players[i];

                        var ctlType = ControllerType.Ai;

                        // On the server, AI ids are driven by AI and others get Multi control; a
                        // connected client whose player session id equals "botsessionsid" is also
                        // treated as AI.
                        if (networkDataManager.roleType == NetworkDataManager.RoleType.Server)
                        {
                            ctlType = ((networkDataManager.IsAI(newBattleData.id) ? ControllerType.Ai : ControllerType.Multi));

                            Networking.Server.DedicatedServer server = ELNONEX.Utils.Services.Get<Networking.Server.DedicatedServer>();
                            if (server != null && server.NetLayerObj != null)
                            {
                                Networking.Server.ClientInfo client = server.NetLayerObj.GetClientForId(newBattleData.id);
                                if (client != null && client.GameLiftPlayerSessionId != null)
                                {
                                    if (client.GameLiftPlayerSessionId.Equals("botsessionsid"))
                                    {
                                        ctlType = ControllerType.Ai;
                                        
                                    }
                                }
                            }
                        }
                        else if (networkDataManager.roleType == NetworkDataManager.RoleType.Client)
                        {
                            // On a client, only the local player's car gets Single control; every
                            // other car is Uncontrol.
                            ctlType = newBattleData.id == networkDataManager.PlayerId ? ControllerType.Single : ControllerType.Uncontrol;
                        }

                        battleData.battleData = newBattleData;
                        battleData.controller = ctlType;
                        // Every networked car starts at red slot 0 with no rotation; no per-team
                        // placement is done here.
                        battleData.startingPosition = RED_TEAM_START_INFOS[0].pos;
                        battleData.rotation = Quaternion.identity;
                        battleData.userId = networkDataManager.BattleInfo.players[i].userId;

                        m_preloadCars.Add(battleData);
                    }
                }
            }

            // Set before any load starts, so the count cannot reach zero early if a callback runs
            // before the loop ends.
            m_preloadCount = m_preloadCars.Count;

            for (int i = 0; i < m_preloadCars.Count; ++i)
            {
                // The BattleData entry travels as user data, so OnCarLoaded knows which request
                // finished.
                ELNONEX.Utils.Services.Get<GameVehicleManager>().CreateVehicle(m_preloadCars[i].battleData.selectedCarId, OnCarLoaded, m_preloadCars[i]);
            }
        }

        private void OnCarLoaded(GameObject carObj, object data)
        {
            PreloadMainGameState.BattleData battleData = (PreloadMainGameState.BattleData)data;

            // Decremented first; the completion check is at the end of this method, after the car
            // is fully set up.
            --m_preloadCount;

            BulletVehicle vehicle = carObj.GetComponent<BulletVehicle>();

            vehicle.SetCarLightVisible(false);
            vehicle.SetPipeFramesVisible(false);
            vehicle.CarID = battleData.battleData.selectedCarId;

            vehicle.SetPosition(battleData.startingPosition);
            vehicle.SetRotation(battleData.rotation);
            vehicle.SetPlayerName(battleData.battleData.teamType, battleData.battleData.name, 1f, 0.55f, null, vehicle);
            // A positive user id gets a player name tag; zero or below, as with locally built
            // entries, gets the AI tag from the name.
            if (battleData.userId > 0)
            {
                vehicle.SetCarNameTag(battleData.userId, battleData.battleData.teamType);
            }
            else
            {
                vehicle.SetAiCarNameTag(battleData.battleData.name, battleData.battleData.teamType);
            }
            vehicle.SetCarNameTagSetting(0.1f, -0.15f, null, vehicle);

            #region skill card
            // Skill cards are optional; when present they are all copied onto the vehicle.
            if (battleData.battleData.skillCards != null)
            {
                for (int skillCardIndex = 0; skillCardIndex < battleData.battleData.skillCards.Length; skillCardIndex++)
                {
                    vehicle.SkillCards.Add(battleData.battleData.skillCards[skillCardIndex]);
                }
            }
            #endregion

            // Registers the car with the simulator using its team, controller type, start pose,
            // player id and user id.
            ELNONEX.Utils.Services.Get<WorldSimulator>().AddVehicle(vehicle, carObj.GetComponent<BRigidBody>(), battleData.battleData.teamType, battleData.controller, battleData.startingPosition, battleData.rotation, battleData.battleData.id, battleData.userId);

            //install boost trail
            QualityService.QualityType qt = ELNONEX.Utils.Services.Get<QualityService>().GameQualityType;
            BoostEffectInstaller boostEffectInstaller = carObj.AddComponent<BoostEffectInstaller>();

            if (null != boostEffectInstaller)
            {
                boostEffectInstaller.CatchPipeflames();
                // The boost effect is looked up by the selected boost item id, and shaders are
                // reassigned only when an effect was found and installed.
                BoostEffectData boostEffectData = ELNONEX.Utils.Services.Get<BoostTrailService>().GetBoostTrailByBoostItemId(battleData.battleData.selectedBoostId);
                if (boostEffectData != null)
                {
                    boostEffectInstaller.InstallBoostEffect(boostEffectData);
                    ApplyShader.ReassignShader(boostEffectInstaller.gameObject);
                }
            }

            //install wheel dust effect if hard arena
            if (ELNONEX.Utils.Services.Get<MainGameDataManager>().GetArenaShortName() == "arena2_hard")
            {
                // Wheel dust is added only when the arena short name is "arena2_hard".
                WheelDustEffectInstaller wheelDustEffectInstaller = carObj.AddComponent<WheelDustEffectInstaller>();
                if (null != wheelDustEffectInstaller)
                {
                    ApplyShader.ReassignShader(wheelDustEffectInstaller.gameObject);
                    wheelDustEffectInstaller.InstallDustEffect();
                }
            }

            // Applies the selected topper and wheel items to the vehicle.
            ELNONEX.Utils.Services.Get<GarageService>().InstallSelectedCarItem(vehicle, battleData.battleData.selectedTopperSku, battleData.battleData.selectedWheelSku);

            // Each car is left inactive after setup; this state never re-activates it.
            carObj.SetActive(false);


            // The last car to finish fades the background music and picks the next state; the
            // server returns right after its state change.
            if (m_preloadCount <= 0)
            {
                SoundManager.Instance.PlayBgmVolumeFade(false, 0.5f, 0, 1);
                if (ELNONEX.Utils.Services.Get<NetworkDataManager>().roleType == NetworkDataManager.RoleType.Server)
                {
                    StateManager.ChangeState(new DedicatedServerGameState(StateManager));
                    return;
                }
                StateManager.ChangeState(new BulletPhysWorldState(StateManager));
            }
        }
    }
}
