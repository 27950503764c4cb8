// Stand-in for Unity's UnityEngine.Material and Shader: hold their named properties; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();

        internal Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            CopyPropertiesFromMaterial(source);
            shader = source.shader;
            name = source.name;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        T Get<T>(string name, T fallback)
        {
            return name != null && m_Properties.TryGetValue(name, out object value) && value is T t ? t : fallback;
        }

        /// <summary>
        /// Always true in this stub, unlike Unity, which is true only when the shader has that
        /// property.
        /// </summary>
        public bool HasProperty(int nameID) { return true; }
        public void SetColor(string name, Color value) { m_Properties[name] = value; }
        public void SetColor(int nameID, Color value) { m_Properties["#" + nameID] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public Color GetColor(int nameID) { return Get("#" + nameID, Color.white); }
        public void SetFloat(string name, float value) { m_Properties[name] = value; }
        public void SetFloat(int nameID, float value) { m_Properties["#" + nameID] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public float GetFloat(int nameID) { return Get("#" + nameID, 0f); }
        public int GetInt(string name) { return (int)Get(name, 0f); }
        public void SetVector(int nameID, Vector4 value) { m_Properties["#" + nameID] = value; }
        public void SetTexture(string name, Texture value) { m_Properties[name] = value; }
        public void SetTexture(int nameID, Texture value) { m_Properties["#" + nameID] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public Texture GetTexture(int nameID) { return Get<Texture>("#" + nameID, null); }
        public void SetTextureOffset(string name, Vector2 value) { m_Properties[name + "_ST_offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return Get(name + "_ST_offset", Vector2.zero); }
        public void SetTextureScale(string name, Vector2 value) { m_Properties[name + "_ST_scale"] = value; }
        public Vector2 GetTextureScale(string name) { return Get(name + "_ST_scale", Vector2.one); }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (KeyValuePair<string, object> p in mat.m_Properties)
                m_Properties[p.Key] = p.Value;
            foreach (string k in mat.m_Keywords)
                m_Keywords.Add(k);
        }

        /// <summary>
        /// Empty in this stub, unlike Unity, which blends the colors and floats of start and end by
        /// t.
        /// </summary>
        public void Lerp(Material start, Material end, float t)
        {
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();

        /// <summary>
        /// Any name gives a new shader in this stub, where Unity gives null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }

        public static int PropertyToID(string name)
        {
            lock (s_PropertyIds)
            {
                if (!s_PropertyIds.TryGetValue(name, out int id))
                    s_PropertyIds[name] = id = s_PropertyIds.Count + 1;
                return id;
            }
        }
    }
}
