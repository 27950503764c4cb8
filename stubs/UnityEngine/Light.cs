// Stand-in for Unity's UnityEngine.Light and Projector: hold the values set on them; nothing is lit or projected.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public LightShadows shadows { get; set; }
    }

    public sealed class Projector : Behaviour
    {
        public float farClipPlane { get; set; } = 100f;
        public float fieldOfView { get; set; } = 30f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 10f;
        public Material material { get; set; }
    }

    public enum LightType
    {
        Point = 2
    }

    public enum LightShadows
    {
        None = 0,
        Hard = 1
    }
}
