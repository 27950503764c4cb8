// The start: does Unity's part and no more. Each scene the game loads is a short list of the game's own
// components that the launcher puts into the scene, one scene object each; then the host steps frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Launcher
{
    public static class Scenes
    {
        // scene name -> the game's components the scene holds (by the class name Unity's scene file names)
        public static readonly Dictionary<string, string[]> Content = new Dictionary<string, string[]>
        {
            { "InitScene", new[] { "InitScene" } },
            { "MainGame", new[] { "ELNONEX.RiEngine", "MainUiManager", "PopupManager", "BuildScenes" } },
            { "ServerPortBench", new[] { "ServerPortBench" } },
            { "DedicatedServer", new[] { "ELNONEX.ServerStartup" } },
        };

        public static void Register()
        {
            foreach (var scene in Content)
            {
                string[] components = scene.Value;
                Host.RegisterScene(scene.Key, () =>
                {
                    foreach (string name in components)
                    {
                        Type type = typeof(Scenes).Assembly.GetType(name) ?? FindGameType(name);
                        if (type == null)
                        {
                            Console.WriteLine("launcher: " + name + " is not in the build yet");
                            continue;
                        }
                        new GameObject(type.Name).AddComponent(type);
                    }
                });
            }
        }

        static Type FindGameType(string name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.GetName().Name == "Game")
                    return assembly.GetType(name);
            }
            return System.Reflection.Assembly.Load("Game").GetType(name);
        }

        // Plays the client's scenes (InitScene, which loads MainGame) or the server's (ServerPortBench, which loads
        // DedicatedServer) and steps frames until Application.Quit or maxFrames.
        public static int Play(string firstScene, int maxFrames)
        {
            Register();
            Host.LoadScene(firstScene);
            return Host.Run(maxFrames);
        }
    }
}
