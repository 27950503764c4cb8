// Stand-in for Unity's renderers (UnityEngine.Renderer, MeshRenderer, SpriteRenderer, TrailRenderer,
// LineRenderer): they hold the values set on them and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>
        /// These bounds are a box at the transform's position, sized by its lossy scale, whereas
        /// Unity computes renderer bounds from the rendered geometry.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                    m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        // A renderer with no material gets a blank one, as one wired to a material would have.
        void EnsureMaterial()
        {
            if (sharedMaterial == null)
                sharedMaterial = new Material((Shader)null) { name = "Default-Material" };
        }

        /// <summary>
        /// Unity's material getter gives the renderer its own copy of the shared material, while
        /// this one returns the shared material itself, so edits reach every renderer holding it.
        /// </summary>
        public Material material
        {
            get
            {
                EnsureMaterial();
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material[] materials
        {
            get
            {
                EnsureMaterial();
                return sharedMaterials;
            }
            set { sharedMaterials = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;

        public void Clear()
        {
        }
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool loop { get; set; }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }
    }
}
