// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: LoadScene runs, at the end of the frame, what the
// launcher registered with Host for that scene name.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            EngineRuntime.s_PendingScene = sceneName;
        }
    }
}
