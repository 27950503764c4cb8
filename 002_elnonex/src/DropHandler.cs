/*
 * Turns a UI drop onto this object into a game event: when the dragged object carries a
 * DragHandler, it sends DropHandler_OnDrop with that handler's userData as the source and this
 * object's userData as the destination, then ends the drag itself.
 */
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

public class DropHandler : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Passed unchanged as DestData in every drop event raised here.
    /// </summary>
    public object userData;

    public void OnDrop(PointerEventData data)
    {
        DragHandler dragObj = GetDragObj(data);
        if (dragObj != null)
        {
            var eventData = new GameEventTypes.EventDropData();
            eventData.ScrData = dragObj.userData;
            eventData.DestData = userData;
            Services.Get<EventManager>().SendEvent(EGameEvents.DropHandler_OnDrop, eventData);
            // Runs after the event is sent, so listeners see the drop before the drag ends.
            dragObj.OnEndDrag(data);
        }
    }

    public void OnPointerEnter(PointerEventData data)
    {
    }

    public void OnPointerExit(PointerEventData data)
    {
    }

    private DragHandler GetDragObj(PointerEventData data)
    {
        var go = data.pointerDrag;
        if (go == null)
        {
            return null;
        }

        return go.GetComponent<DragHandler>();
    }
}
