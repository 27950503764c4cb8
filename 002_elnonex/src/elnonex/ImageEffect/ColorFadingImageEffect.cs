/*
 * Fades the screen toward a color by pushing m_lerp and m_color into the material's _Lerp and
 * _FadingColor properties on every Update. It uses property ids that are cached whenever the base
 * class creates a material.
 */
using System;
using UnityEngine;

namespace ELNONEX.ImageEffect
{
    [ExecuteInEditMode]
    public class ColorFadingImageEffect : BaseImageEffect
    {
        /// <summary>
        /// Edited in the inspector within 0 to 1 and sent to the material every frame, in edit mode
        /// as well.
        /// </summary>
        [SerializeField]
        [Range(0.0f, 1.0f)]
        float m_lerp;
        [SerializeField]
        Color m_color = Color.white;

        int m_lerpPropertyId;
        int m_colorPropertyId;

        string m_lerpPropertyName = "_Lerp";
        string m_colorPropertyName = "_FadingColor";

        private void Update()
        {
            if (null == m_material)
            {
                return;
            }
            m_material.SetFloat(m_lerpPropertyId, m_lerp);
            m_material.SetColor(m_colorPropertyId, m_color);
        }

        public override string GetShaderName()
        {
            return "Hidden/ColorFadingImageEffect";
        }

        public override void UpdatePropertyId()
        {
            m_lerpPropertyId = Shader.PropertyToID(m_lerpPropertyName);
            m_colorPropertyId = Shader.PropertyToID(m_colorPropertyName);
        }
    }//class ColorFadingImageEffect
}//namespace RI.ImageEffect
