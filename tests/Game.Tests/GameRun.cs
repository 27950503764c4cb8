// Test helper: plays the game the way the launcher does. One game-server stand-in serves the whole test run, since
// the game keeps the bucket address for the life of the process (BundlesCommon); between tests the game is put back
// to nothing (the state left, the scenes destroyed, the loaded bundles dropped, the once-a-process flags cleared).
using System;
using ELNONEX;
using UnityEngine;

namespace Game.Tests
{
    internal static class GameRun
    {
        static GameServer.StandInServer s_server;

        // Each run keeps its saved data (player prefs, caches) in a folder of its own, as a fresh device would.
        static GameRun()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
        }

        public static GameServer.StandInServer Server
        {
            get
            {
                if (s_server == null)
                {
                    s_server = GameServer.StandInServer.Start();
                    s_server.LogToConsole = false;
                    s_server.ApplyClientSettings();
                }
                return s_server;
            }
        }

        public static void Reset()
        {
            if (RiEngine.Instance != null && RiEngine.Instance.StateMgr != null && RiEngine.Instance.StateMgr.CurrentState != null)
            {
                RiEngine.Instance.StateMgr.CurrentState.Destroy();
            }
            Host.Reset();
            AssetBundleRequest.ClearLoadedBundles();
            // The game starts once per process: these flags keep a second start from registering its services,
            // initialising the sign-in SDK and loading the bundles again.
            ClearStatic(typeof(RiEngine), "m_servicesInited");
            ClearStatic(typeof(ELNONEX.SDK.FaceBookManager), "m_initCalled");
            ClearStatic(typeof(ELNONEX.Init.AssetBundleStartupTask), "m_haveBundlesBeenLoaded");
            // The chat manager is made once and listens on the event manager of the start that made it.
            ELNONEX.Utils.Services.Reset<ChatManager>();
        }

        static void ClearStatic(Type type, string field)
        {
            type.GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        }

        /// <summary>Plays the client's first scene, as `launcher -- client` does, for the device given.</summary>
        public static void StartClient(string deviceId)
        {
            Reset();
            // Each start draws the same random numbers, so a match plays the same every run.
            UnityEngine.Random.InitState(1);
            Host.DeviceId = deviceId;
            GameServer.StandInServer server = Server;
            Launcher.Scenes.Register();
            Host.LoadScene("InitScene");
        }

        /// <summary>
        /// Plays the client's start for a guest who finished the tutorial until the lobby is entered (the launcher's
        /// scene plays what the art holds: the wipe's clip events, the wager screen's entries).
        /// </summary>
        public static ELNONEX.StateManagement.LobbyState StartInLobby(string deviceId)
        {
            Server.AddGuest(deviceId, 2);
            StartClient(deviceId);
            StepUntil(() => ClientState is ELNONEX.StateManagement.LobbyState, 900);
            return ClientState as ELNONEX.StateManagement.LobbyState;
        }

        public static bool StepUntil(Func<bool> done, int maxFrames)
        {
            for (int frame = 0; frame < maxFrames; ++frame)
            {
                if (done())
                {
                    return true;
                }
                Host.Step();
            }
            return done();
        }

        public static ELNONEX.StateManagement.GameState ClientState
        {
            get { return RiEngine.Instance == null || RiEngine.Instance.StateMgr == null ? null : RiEngine.Instance.StateMgr.CurrentState; }
        }
    }
}
