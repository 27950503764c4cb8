using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drag source: carries the dragged item's data to the DropHandler it is dropped on, which ends
/// the drag once the drop event is sent.
/// </summary>
public class DragHandler : MonoBehaviour
{
    public object userData;

    /// <summary>
    /// Ends the drag: the pointer no longer carries this object.
    /// </summary>
    public void OnEndDrag(PointerEventData data)
    {
        if (data != null && data.pointerDrag == gameObject)
        {
            data.pointerDrag = null;
        }
    }
}
