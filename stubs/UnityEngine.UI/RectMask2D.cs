// Stand-in for Unity UI's RectMask2D: would clip its children to its rect; the game only turns it on and off, and
// nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
    }
}
