// Stand-in for Unity's UnityEngine.TextAnchor: where text sits in its rectangle.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5
    }
}
