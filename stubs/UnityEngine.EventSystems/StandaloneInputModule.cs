// Stand-in for Unity's UnityEngine.EventSystems.StandaloneInputModule: the mouse and keyboard input module; the game only adds and removes it.
namespace UnityEngine.EventSystems
{
    public class StandaloneInputModule : BaseInputModule
    {
    }
}
