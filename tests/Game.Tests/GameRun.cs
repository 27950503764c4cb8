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
        }

        static void ClearStatic(Type type, string field)
        {
            type.GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        }

        /// <summary>Plays the client's first scene, as `launcher -- client` does, for the device given.</summary>
        public static void StartClient(string deviceId)
        {
            Reset();
            Host.DeviceId = deviceId;
            GameServer.StandInServer server = Server;
            Launcher.Scenes.Register();
            Host.LoadScene("InitScene");
        }

        /// <summary>
        /// Plays the client's start for a guest who finished the tutorial until the lobby is entered. The art is not in
        /// the tree: the wager screen's prefab holds its three match entries, and the wipe's animation clip calls
        /// OnPlayWipeInTransition; here the test does both.
        /// </summary>
        public static ELNONEX.StateManagement.LobbyState StartInLobby(string deviceId)
        {
            Server.AddGuest(deviceId, 2);
            StartClient(deviceId);
            System.Reflection.FieldInfo playing = typeof(wipeScreen).GetField("m_isPlaying", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Func<wipeScreen> wiping = () => Array.Find(UnityEngine.Object.FindObjectsOfType<wipeScreen>(), w => (bool)playing.GetValue(w));
            if (!StepUntil(() => wiping() != null, 900))
            {
                return null;
            }
            var wager = MainUiManager.Instance.GetView<ELNONEX.UI.Views.WagerMatchSelectView>(ELNONEX.UI.Tasks.WagerMatchSelectUiTask.UI_PREFAB_PATH);
            wager.WagerMatchInfo = new[] { new GameObject("T1").AddComponent<WagerMatchInfo>(), new GameObject("T2").AddComponent<WagerMatchInfo>(), new GameObject("T3").AddComponent<WagerMatchInfo>() };
            wiping().OnPlayWipeInTransition();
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
