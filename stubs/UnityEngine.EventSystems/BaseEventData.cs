// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData: the data handed with a UI event (select, deselect),
// made for the event system that sends it.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
