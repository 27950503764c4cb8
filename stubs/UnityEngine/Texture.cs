// Stand-in for Unity's textures (UnityEngine.Texture, Texture2D, RenderTexture, Cubemap): they hold their size and
// pixels; nothing is drawn and no image format is decoded. Blank placeholders are 2x2 white.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width = 2;
        internal int m_Height = 2;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;
        byte[] m_Encoded;

        internal Texture2D() : this(2, 2)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            m_Width = Math.Max(1, width);
            m_Height = Math.Max(1, height);
            m_Pixels = new Color32[m_Width * m_Height];
            for (int i = 0; i < m_Pixels.Length; i++)
                m_Pixels[i] = new Color32(255, 255, 255, 255);
        }

        public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
                m_Pixels[y * m_Width + x] = color;
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])m_Pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length));
        }

        public void Apply()
        {
        }

        /// <summary>
        /// Nothing is copied in this stub, unlike Unity, which reads pixels from the active render
        /// target into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        // Keeps the received bytes (no image format is decoded; the size stays).
        internal void LoadImage(byte[] data)
        {
            m_Encoded = data;
        }

        /// <summary>
        /// The bytes last given to LoadImage are returned, not an encoding of the current pixels as
        /// in Unity. If none were given, the array is empty.
        /// </summary>
        public byte[] EncodeToJPG()
        {
            return m_Encoded ?? new byte[0];
        }
    }

    public class RenderTexture : Texture
    {
        internal RenderTexture()
        {
        }

        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture { m_Width = width, m_Height = height };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public sealed class Cubemap : Texture
    {
        internal Cubemap()
        {
        }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }
}
