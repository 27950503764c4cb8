// Stand-in for Unity's UnityEngine.Rendering enums: values only.
namespace UnityEngine.Rendering
{
    public enum DefaultReflectionMode
    {
        Skybox = 0,
        Custom = 1
    }
}
