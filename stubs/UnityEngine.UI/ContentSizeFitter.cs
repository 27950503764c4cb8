// Stand-in for Unity UI's ContentSizeFitter: would size its rect to its content; the game only turns it on and off,
// and no layout is done.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
    }
}
