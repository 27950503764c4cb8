// Stand-in for Unity's UnityEngine.CanvasRenderer: holds the colour and alpha set on it; draws nothing.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        public void SetColor(Color color) { m_Color = color; }
        public Color GetColor() { return m_Color; }
        public void SetAlpha(float alpha) { m_Color.a = alpha; }
        public float GetAlpha() { return m_Color.a; }
        public void SetTexture(Texture texture) { }
        public void Clear() { }
    }
}
