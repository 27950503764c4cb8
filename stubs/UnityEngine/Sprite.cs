// Stand-in for Unity's UnityEngine.Sprite: a texture region; blank placeholders cover a 2x2 white texture.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        internal Sprite()
        {
        }

        public Texture2D texture { get; } = new Texture2D(2, 2);
        public Rect rect { get; } = new Rect(0f, 0f, 2f, 2f);
    }
}
