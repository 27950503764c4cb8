// Stand-in for Unity's UnityEngine.Gradient: colour and alpha keys, evaluated for real.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Evaluate always blends linearly between the neighbouring keys and ignores mode, whose enum
    /// here has no members, unlike Unity's, which also offers fixed stepping; colorKeys and
    /// alphaKeys return the stored arrays, so editing an element changes this gradient, whereas
    /// Unity's getters return copies.
    /// </summary>
    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys { get { return m_ColorKeys; } set { m_ColorKeys = value ?? new GradientColorKey[0]; } }
        public GradientAlphaKey[] alphaKeys { get { return m_AlphaKeys; } set { m_AlphaKeys = value ?? new GradientAlphaKey[0]; } }
        public GradientMode mode { get; set; }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (m_ColorKeys.Length > 0)
            {
                c = m_ColorKeys[0].color;
                for (int i = 0; i < m_ColorKeys.Length; i++)
                {
                    if (time <= m_ColorKeys[i].time)
                    {
                        if (i == 0)
                            c = m_ColorKeys[0].color;
                        else
                        {
                            GradientColorKey a = m_ColorKeys[i - 1], b = m_ColorKeys[i];
                            c = Color.Lerp(a.color, b.color, Mathf.InverseLerp(a.time, b.time, time));
                        }
                        break;
                    }
                    c = m_ColorKeys[i].color;
                }
            }
            float alpha = 1f;
            if (m_AlphaKeys.Length > 0)
            {
                alpha = m_AlphaKeys[0].alpha;
                for (int i = 0; i < m_AlphaKeys.Length; i++)
                {
                    if (time <= m_AlphaKeys[i].time)
                    {
                        if (i > 0)
                        {
                            GradientAlphaKey a = m_AlphaKeys[i - 1], b = m_AlphaKeys[i];
                            alpha = Mathf.Lerp(a.alpha, b.alpha, Mathf.InverseLerp(a.time, b.time, time));
                        }
                        else
                            alpha = m_AlphaKeys[0].alpha;
                        break;
                    }
                    alpha = m_AlphaKeys[i].alpha;
                }
            }
            c.a = alpha;
            return c;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public enum GradientMode
    {
    }
}
