// Stand-in for Unity's UnityEngine.EventSystems.IPointerEnterHandler: a component that takes pointer enter events.
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}
