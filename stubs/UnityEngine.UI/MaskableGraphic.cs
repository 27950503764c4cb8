// Stand-in for Unity UI's MaskableGraphic: a Graphic that a mask can clip; nothing is clipped here.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
