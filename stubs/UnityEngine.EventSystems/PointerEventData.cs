// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData: a pointer's screen position and the object it
// drags, handed to raycasts and pointer handlers.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public GameObject pointerDrag { get; set; }
    }
}
