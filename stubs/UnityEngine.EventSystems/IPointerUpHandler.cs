// Stand-in for Unity's UnityEngine.EventSystems.IPointerUpHandler: a component that takes pointer up events.
namespace UnityEngine.EventSystems
{
    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
