// The start: does Unity's part and no more. Each scene the game loads is a short list of the game's own
// components that the launcher puts on the scene's objects; then the host steps frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Launcher
{
    public static class Scenes
    {
        // scene name -> its objects: "name[#tag]: the components on it" (the game's classes, and the engine's where the
        // code finds a scene object by name), as Unity's scene file names them. ManagerComponent<T>.Instance finds the
        // managers on the object tagged "Manager". "Art" plays what the art holds (Art.cs), as does a scene component's
        // prefab content (the load-test panel's entries).
        public static readonly Dictionary<string, string[]> Content = new Dictionary<string, string[]>
        {
            { "InitScene", new[] { "InitScene: InitScene" } },
            { "MainGame", new[] { "RiEngine: ELNONEX.RiEngine", "Manager#Manager: ELNONEX.MainUiManager PopupManager SoundManager BuildScenes VoiceManager",
                "Directional Light: UnityEngine.Light", "CameraCanvas: UnityEngine.Camera", "SDK: ELNONEX.SDK.FaceBookManager ELNONEX.SDK.TenjinSDKManager GameSettingsService", "Art: Launcher.Art" } },
            { "ServerPortBench", new[] { "ServerPortBench: ServerPortBench" } },
            { "DedicatedServer", new[] { "ServerStartup: ELNONEX.ServerStartup", "Manager#Manager: BuildScenes PopupManager SoundManager", "SDK: GameSettingsService" } },
            { "Robots", new[] { "RobotClientContoller: RobotClientContoller", "Manager#Manager: ELNONEX.MainUiManager", "SC_DebugUI: ELNONEX.SCDebugUI", "RobotClientControlPanel: RobotClientControlPanelUI" } },
        };

        public static void Register()
        {
            MatchArt.RegisterPrefabs();
            Art.RegisterPrefabs();
            foreach (var scene in Content)
            {
                string[] objects = scene.Value;
                Host.RegisterScene(scene.Key, () =>
                {
                    foreach (string line in objects)
                    {
                        string[] nameAndComponents = line.Split(':');
                        string[] nameAndTag = nameAndComponents[0].Split('#');
                        var sceneObject = new GameObject(nameAndTag[0]);
                        if (nameAndTag.Length > 1)
                            sceneObject.tag = nameAndTag[1];
                        foreach (string name in nameAndComponents[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
                        {
                            Type type = FindGameType(name);
                            if (type == null)
                                Console.WriteLine("launcher: " + name + " is not in the build yet");
                            else if (Host.PrefabContent.TryGetValue(type, out Action<Component> fillAsPrefab))
                                fillAsPrefab(sceneObject.AddComponent(type));
                            else
                                sceneObject.AddComponent(type);
                        }
                    }
                });
            }
        }

        static Type FindGameType(string name)
        {
            return System.Reflection.Assembly.Load("Game").GetType(name) ?? typeof(GameObject).Assembly.GetType(name) ?? Type.GetType(name);
        }

        // Plays the client's scenes (InitScene, which loads MainGame), the server's (ServerPortBench, which loads
        // DedicatedServer) or the load test's (Robots) and steps frames until Application.Quit or maxFrames; eachFrame, when given, is the host's
        // part before each frame.
        public static int Play(string firstScene, int maxFrames, Action eachFrame = null)
        {
            Register();
            Host.LoadScene(firstScene);
            int frames = 0;
            while (frames < maxFrames && !Host.QuitRequested)
            {
                eachFrame?.Invoke();
                frames += Host.Run(1);
            }
            return frames;
        }
    }
}
