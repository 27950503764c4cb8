/*
 * Serves as the base for full-screen effects that blit the camera image through a material built
 * from a shader named by the subclass. UpdateMaterial runs in Awake and again before every
 * OnRenderImage. Each time it finds the shader anew and rebuilds the material if the shader
 * changed. It disables the component when the shader or image effects are unavailable. Subclasses
 * override GetShaderName, and UpdatePropertyId runs after each new material is made.
 */
using UnityEngine;

namespace ELNONEX.ImageEffect
{
    [ExecuteInEditMode]
    public class BaseImageEffect : MonoBehaviour
    {
        protected Material m_material;
        private Shader m_shader;

        private void Awake()
        {
            UpdateMaterial();
        }

        protected void UpdateMaterial()
        {
            if (!IsSupported())
            {
                DestroyMaterial();
                enabled = false;
                return;
            }
            if (null == m_material)
            {
                CreateMaterial();
            }
            else if (m_material.shader != m_shader)
            {
                DestroyMaterial();
                CreateMaterial();
            }
            if (null == m_material)
            {
                enabled = false;
            }
        }

        public virtual string GetShaderName() { return string.Empty; }

        private bool IsSupported()
        {
            // The shader is stored so that CreateMaterial and the comparison in UpdateMaterial use
            // it.
            m_shader = Shader.Find(GetShaderName());
            return null != m_shader && SystemInfo.supportsImageEffects;
        }

        private void DestroyMaterial()
        {
            Destroy(m_material);
            m_material = null;
        }

        private void CreateMaterial()
        {
            m_material = new Material(m_shader);
            UpdatePropertyId();
        }

        public virtual void UpdatePropertyId() { }


        public virtual void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            UpdateMaterial();
            if (null == m_material)
            {
                // Without a material the image is copied unchanged.
                Graphics.Blit(source, destination);
                return;
            }
            Graphics.Blit(source, destination, m_material);
        }
    }//class BaseImageEffect
}//namespace RI.ImageEffect
