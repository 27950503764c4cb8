// Stand-in for Unity's UnityEngine.EventSystems.IPointerDownHandler: a component that takes pointer down events.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
