// Stand-in for Unity's UnityEngine.Font: a named font; no glyphs are made.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

        public Material material { get; set; }
        public int fontSize { get { return 14; } }
    }

    public enum FontStyle
    {
        Normal = 0
    }
}
