// Stand-in for Unity's UnityEngine.EventSystems.BaseInputModule: the base of the input modules on the event
// system's object. The stand-in reads no device, so a module holds nothing and sends no events.
namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
    }
}
