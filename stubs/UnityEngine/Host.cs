// Part of the Unity stand-in: the host that the launcher and the tests call in the engine's place. It registers
// the scenes (what building a scene does), loads them and steps frames; Application.Quit ends Run's loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static bool s_QuitRequested;

        public static float FrameDeltaTime = 1f / 30f;

        // What a prefab holds beyond blank references, by component type (the art, which no file holds): the launcher
        // says it, and a blank placeholder's component of that type is filled with it as it is added.
        public static readonly Dictionary<Type, Action<Component>> PrefabContent = new Dictionary<Type, Action<Component>>();

        // What a prefab holds by its name, where the code reads its content before it asks the prefab for a component:
        // a loaded blank prefab of that name is filled with it.
        public static readonly Dictionary<string, Action<GameObject>> NamedPrefabContent = new Dictionary<string, Action<GameObject>>();

        // The device's id (Android's android_id): UNITY_DEVICE_ID, else one fixed for this machine and user, so the
        // next run is the same device. A test may set another.
        public static string DeviceId = Environment.GetEnvironmentVariable("UNITY_DEVICE_ID")
            ?? Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).Substring(0, 16).ToLowerInvariant();

        // What SceneManager.LoadScene(name) runs after destroying every root object not marked DontDestroyOnLoad.
        public static void RegisterScene(string name, Action build)
        {
            s_Scenes[name] = build;
        }

        public static void LoadScene(string name)
        {
            if (name == null || !s_Scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered with the Host.");
                return;
            }
            EngineRuntime.DestroyAll(true);
            s_Scenes[name]();
        }

        // One frame: fixed step(s), Start, Update, Invokes, coroutines, LateUpdate, end of frame, destroys.
        public static void Step()
        {
            EngineRuntime.Step();
        }

        // Steps frames until Application.Quit or maxFrames; returns the frames run.
        public static int Run(int maxFrames)
        {
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            int frames = 0;
            while (frames < maxFrames && !s_QuitRequested)
            {
                Step();
                frames++;
                if (PaceToRealTime)
                {
                    double ahead = frames * FrameDeltaTime - clock.Elapsed.TotalSeconds;
                    if (ahead > 0)
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
                }
            }
            return frames;
        }

        // When set (or UNITY_REALTIME=1), Run keeps the frames to the wall clock, as a device would; otherwise frames
        // are stepped as fast as they run.
        public static bool PaceToRealTime = Environment.GetEnvironmentVariable("UNITY_REALTIME") == "1";

        public static bool QuitRequested
        {
            get { return s_QuitRequested; }
        }

        internal static void RequestQuit()
        {
            if (s_QuitRequested)
                return;
            s_QuitRequested = true;
            EngineRuntime.BroadcastToScripts(m => m.OnApplicationQuit);
            PlayerPrefs.Save();
        }

        // Sends OnApplicationPause(paused) to the scripts, as the device does when the app goes to the background.
        public static void SetPaused(bool paused)
        {
            EngineRuntime.BroadcastToScripts(m => m.OnApplicationPause, paused);
            EngineRuntime.BroadcastToScripts(m => m.OnApplicationFocus, !paused);
        }

        // For tests: destroys every object, resets the clock, forgets the registered scenes, clears the quit flag
        // (PlayerPrefs are read again from the file, and test input is cleared).
        public static void Reset()
        {
            EngineRuntime.ResetAll();
            Resources.ClearCache();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
            s_Scenes.Clear();
            EngineRuntime.s_PendingScene = null;
            s_QuitRequested = false;
        }
    }
}
