/*
 * Applies a grayscale strength to the screen through the _Strength property of its material.
 */
using System;
using UnityEngine;

namespace ELNONEX.ImageEffect
{
    public class GrayscaleImageEffect : BaseImageEffect
    {
        [SerializeField]
        [Range(0.0f, 1.0f)]
        float m_grayScale;

        int m_propertyIdStrength;
        string m_propertyNameStrength = "_Strength";

        /// <summary>
        /// Sends the inspector value to the material when it changes; otherwise the material gets
        /// the value only through SetGrayScale.
        /// </summary>
        private void OnValidate()
        {
            if (null == m_material)
            {
                return;
            }
            m_material.SetFloat(m_propertyIdStrength, m_grayScale);
        }

        public override string GetShaderName()
        {
            return "Hidden/GrayScaleImageEffect";
        }

        public override void UpdatePropertyId()
        {
            m_propertyIdStrength = Shader.PropertyToID(m_propertyNameStrength);
        }

        /// <summary>
        /// 设置灰度系数
        /// </summary>
        /// <param name="value">灰度系数，范围0-1</param>
        public void SetGrayScale(float value)
        {
            m_grayScale = value;
            // Unlike OnValidate, this call requires the material to already exist.
            m_material.SetFloat(m_propertyIdStrength, m_grayScale); 
        }
    }//class GrayscaleImageEffect
}//namespace RI.ImageEffect
