// Stand-in for Unity's UnityEngine.RectOffset: left, right, top and bottom offsets (layout padding).
namespace UnityEngine
{
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }
}
