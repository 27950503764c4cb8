/*
 * Sets up and launches a career-mode match as a chain of event-driven steps.
 * Challenge_StartCareerMode looks up the match, then sets the stadium, round time and game mode.
 * It builds the player and three AI entries into BattleInfo and requests vehicle physics. The
 * vehicle-physics reply fills each entry's car settings and requests ball physics, and the
 * ball-physics reply stores those settings and changes to the physics-world state. The two wait
 * flags make each reply count only once, and only after this task has sent the matching request.
 */
using System.Collections.Generic;
using static GameEvents;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.Utils;

namespace ELNONEX.Tasks
{
    public class CareerModeTask : Task
    {
        private bool m_waitGetVehiclePhysics;
        private bool m_waitGetBallPhysics;

        private List<Networking.Messages.StartBattle.PlayerData> m_vehicleDatas = new List<Networking.Messages.StartBattle.PlayerData>();
        /// <summary>
        /// Vehicle physics settings keyed by car ID, replaced by each vehicle-physics reply that is
        /// accepted.
        /// </summary>
        private Dictionary<int, HTTPRequests.GetVehiclePhysics.VehiclePhysicsSettings> m_vehcilePhysics = new Dictionary<int, HTTPRequests.GetVehiclePhysics.VehiclePhysicsSettings>();


        public CareerModeTask()
        {
            ListenForEvent(EGameEvents.Challenge_StartCareerMode, OnStartCareerMode, true, 0);
            ListenForEvent(EGameEvents.Network_GotVehiclePhysics, OnGotVehiclePhysics, true, 0);
            ListenForEvent(EGameEvents.Network_GotBallPhysics, OnGotBallPhysics, true, 0);
        }

        private EventResult OnGotVehiclePhysics(object data)
        {
            if (!m_waitGetVehiclePhysics) return null;
            m_waitGetVehiclePhysics = false;

            // If the payload is null or not this dictionary type, no entry is updated, but the
            // ball request is still sent.
            m_vehcilePhysics = data as Dictionary<int, HTTPRequests.GetVehiclePhysics.VehiclePhysicsSettings>;

            for (int i = 0; i < m_vehicleDatas.Count; i++)
            {
                var plr = m_vehicleDatas[i];
                if (null != m_vehcilePhysics && m_vehcilePhysics.ContainsKey(plr.selectedCarId))
                {
                    plr.carPhysicsSettings = m_vehcilePhysics[plr.selectedCarId];
                    // The updated copy is written back into the list, which matters when
                    // PlayerData is a value type.
                    m_vehicleDatas[i] = plr;
                }
            }

            m_waitGetBallPhysics = true;
            HTTPRequests.GetBallPhysics.Send(null);

            return null;
        }

        private EventResult OnGotBallPhysics(object data)
        {
            if (!m_waitGetBallPhysics) return null;
            m_waitGetBallPhysics = false;

            Services.Get<NetworkDataManager>().BattleInfo.SetBallPhysicsSettings(data as HTTPRequests.GetBallPhysics.BallPhysicsSettings);

            StartGame();

            return null;
        }

        private EventResult OnStartCareerMode(object args)
        {
            GameEventTypes.StartCareerModeData sccd = (GameEventTypes.StartCareerModeData)args;
            RB.Data.CareerModeService.CareerMatchInfo matchInfo = Services.Get<RB.Data.CareerModeService>().GetMatchInfo(sccd.careerId, sccd.countryId);
            // Without match info it only logs an error, so no battle data is built and no requests
            // are sent.
            if (matchInfo == null)
            {
                RiDebug.LogErrorFormat("can't get match info , career id = {0}, country id = {1}", sccd.careerId, sccd.countryId);
                return null;
            }
            m_vehicleDatas.Clear();

            Services.Get<RB.Data.CareerModeService>().SelectCareerData = sccd;
            Services.Get<ri.StadiumDataService>().SelectStadium(GetStadiumId(matchInfo), -1);
            // match_time is in minutes; for example, 3 gives 180 seconds.
            Services.Get<MainGameDataManager>().RoundTimeInSec = matchInfo.match_time * 60;
            Services.Get<NetworkDataManager>().GameMode = GameMode.Practice_FreePlayWithAI;
            // Event 263 is sent with true here and sent again with false in StartGame.
            Services.Get<EventManager>().SendEvent(263, true);
            SetupBattleData();
            GetVehiclePhysicsFromDB();

            return null;
        }

        /// <summary>
        /// Finds the stadium whose arenaShortName equals the match's stadium and returns its id. It
        /// logs an error and returns -1 if the stadium data is missing or no stadium matches.
        /// </summary>
        private int GetStadiumId(RB.Data.CareerModeService.CareerMatchInfo careerMatchInfo)
        {
            if (Services.Get<ri.StadiumDataService>().stadiumData == null)
            {
                RiDebug.LogError("stadiumData is null");
                return -1;
            }
            if (Services.Get<ri.StadiumDataService>().stadiumData.stadiums == null)
            {
                RiDebug.LogError("stadiums data is null");
                return -1;
            }
            for (int i = 0; i < Services.Get<ri.StadiumDataService>().stadiumData.stadiums.Length; i++)
            {
                if (Services.Get<ri.StadiumDataService>().stadiumData.stadiums[i].arenaShortName == careerMatchInfo.stadium)
                {
                    return Services.Get<ri.StadiumDataService>().stadiumData.stadiums[i].id;
                }
            }
            RiDebug.LogError("can't find any stadium");

            return -1;
        }

        /// <summary>
        /// Asks for physics for the selected car ID of every entry and arms the wait flag that
        /// OnGotVehiclePhysics checks.
        /// </summary>
        private void GetVehiclePhysicsFromDB()
        {
            var vehicleIds = new List<int>();
            for(int i = 0; i < m_vehicleDatas.Count; i++)
            {
                vehicleIds.Add(m_vehicleDatas[i].selectedCarId);
            }

            m_waitGetVehiclePhysics = true;
            HTTPRequests.GetVehiclePhysics.Send(vehicleIds, null);
        }

        private void SetupBattleData()
        {
            MainGameDataManager mgDataMgr = Services.Get<MainGameDataManager>();

            m_vehicleDatas.Add(mgDataMgr.CreatePlayerVehicleData());
            // The battle always has four entries: the player first, then three AI cars.
            m_vehicleDatas.AddRange(mgDataMgr.CreateAiVehicleData(3));

            Networking.Messages.StartBattle.Data battleData = Services.Get<NetworkDataManager>().BattleInfo;
            battleData.players = m_vehicleDatas.ToArray();
            // BattleInfo is read, changed and assigned back, which is needed when Data is a value
            // type.
            Services.Get<NetworkDataManager>().BattleInfo = battleData;
        }

        private void StartGame()
        {
            ManagerComponent<MainUiManager>.Instance.HideBottomBar();
            ManagerComponent<PopupManager>.Instance.DestroyAllBasePage();
            ManagerComponent<PopupManager>.Instance.CloseCurrentPopup();
            ManagerComponent<PopupManager>.Instance.OnLobby = false;
            Services.Get<EventManager>().SendEvent(263, false);
            ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.GetComponent<LobbyController>().DestroyArenaBG();
            // The logo loading window is shown only if it isn't already the current window.
            if(!ManagerComponent<PopupManager>.Instance.GetCurrentWindowName().Contains("LogoLoadingUi"))
            {
                ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<LogoLoadingUi>(
                    "Assets/Bundles/UIPrefabs/Popup/LogoLoadingUi.prefab",
                    (LogoLoadingUi p_popup) =>
                    {
                    }, false, "ui_prefabs", true, false, false
                );
            }
            // The state change is the last step, after the lobby UI has been torn down.
            StateManager.ChangeState(new BulletPhysWorldState(StateManager));
        }

        public override void Pause ()
        {
        }

        public override void Resume ()
        {
        }

        public override void Show(bool show)
        {
        }

        public override void Update(float deltaTime)
        {
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
