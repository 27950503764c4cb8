// Stand-in for Unity's UnityEngine.EventSystems.RaycastResult: one UI object found under a screen point.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
