// Stand-in for Unity's UnityEngine.EventSystems.TouchInputModule: the touch input module; the game only adds and removes it.
namespace UnityEngine.EventSystems
{
    public class TouchInputModule : BaseInputModule
    {
    }
}
