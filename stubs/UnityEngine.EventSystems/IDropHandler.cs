// Stand-in for Unity's UnityEngine.EventSystems.IDropHandler: a component that takes the drop of a dragged object.
namespace UnityEngine.EventSystems
{
    public interface IDropHandler
    {
        void OnDrop(PointerEventData eventData);
    }
}
