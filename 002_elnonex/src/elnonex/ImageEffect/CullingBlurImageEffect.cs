/*
 * Blurs the screen in several shader passes, setting _CullingY from m_cullingY each frame before
 * the passes run.
 */
using System;
using UnityEngine;

namespace ELNONEX.ImageEffect
{
    public class CullingBlurImageEffect : BaseImageEffect
    {
        [Range(0f, 1f)]
        [SerializeField]
        private float m_cullingY = 0.5f;

        private int m_propertyIdCullingY;

        string m_propertyNameCullingY = "_CullingY";

        /// <summary>
        /// Each entry is a pass index into the material's shader, run in order, so 0, 1, 2, 2, 3
        /// gives five blits with pass 2 used twice.
        /// </summary>
        int[] m_kawaseKernel = new int[]
        {
        0, 1, 2, 2, 3
        };


        public override string GetShaderName()
        {
            return "Hidden/CullingBlurImageEffect";
        }

        public override void UpdatePropertyId()
        {
            m_propertyIdCullingY = Shader.PropertyToID(m_propertyNameCullingY);
        }

        public override void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            UpdateMaterial();
            if (null == m_material || m_kawaseKernel.Length == 0)
            {
                Graphics.Blit(source, destination);
                return;
            }
            m_material.SetFloat(m_propertyIdCullingY, m_cullingY);
            // Temporaries match the source size, and each one is released as soon as the next one
            // holds the result, so at most two are held at once.
            RenderTexture rt = RenderTexture.GetTemporary(source.width, source.height, 0);
            Graphics.Blit(source, rt);
            for (int i = 0; i < m_kawaseKernel.Length; i++)
            {
                RenderTexture rt1 = RenderTexture.GetTemporary(rt.width, rt.height, 0);
                Graphics.Blit(rt, rt1, m_material, m_kawaseKernel[i]);
                RenderTexture.ReleaseTemporary(rt);
                rt = rt1;
            }
            Graphics.Blit(rt, destination);
            RenderTexture.ReleaseTemporary(rt);
        }
    }
}
