// Stand-in for TextMesh Pro's TMPro.TMP_TextEventHandler: the component that would report clicks on a text's links;
// the game only holds a reference to it.
using UnityEngine;

namespace TMPro
{
    public class TMP_TextEventHandler : MonoBehaviour
    {
    }
}
