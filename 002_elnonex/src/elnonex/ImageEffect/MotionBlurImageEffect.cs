/*
 * Drives a blur around a screen center through the _Center, _SampleDist and _Strength properties
 * of its material. _Center is set once per material in UpdatePropertyId. Sample distance and
 * strength are sent on inspector edits and by the two setters.
 */
using UnityEngine;

namespace ELNONEX.ImageEffect
{
    public class MotionBlurImageEffect : BaseImageEffect
    {
        [SerializeField]
        Vector2 m_center = new Vector2(0.5f, 0.5f);
        [SerializeField]
        float m_sampleDistance;
        [SerializeField]
        float m_strength;

        int m_propertyIdCenter;
        int m_propertyIdSampleDist;
        int m_propertyIdStrength;

        string m_propertyNameCenter = "_Center";
        string m_propertyNameSampleDist = "_SampleDist";
        string m_propertyNameStrength = "_Strength";

        private void OnValidate()
        {
            if (null == m_material)
            {
                return;
            }
            // m_center is not sent here, so a center changed in the inspector reaches the shader
            // only when a new material is made.
            m_material.SetFloat(m_propertyIdSampleDist, m_sampleDistance);
            m_material.SetFloat(m_propertyIdStrength, m_strength);
        }

        public override string GetShaderName()
        {
            return "Hidden/MotionBlurImageEffect";
        }

        public override void UpdatePropertyId()
        {
            m_propertyIdCenter = Shader.PropertyToID(m_propertyNameCenter);
            m_propertyIdSampleDist = Shader.PropertyToID(m_propertyNameSampleDist);
            m_propertyIdStrength = Shader.PropertyToID(m_propertyNameStrength);
            // Runs from CreateMaterial after the material is assigned, so m_material is already
            // set here.
            m_material.SetVector(m_propertyIdCenter, new Vector4(m_center.x, m_center.y, 0.0f, 0.0f));
        }

        /// <summary>                                                              
        /// 改变模糊效果空间大小
        /// </summary>
        /// <param name="sampleDist">
        /// 模糊幅度，值越大模糊效果可见范围越大，取值范围0-1
        /// </param>
        public void SetSampleDistance(float sampleDist)
        {
            // Without a material the call is dropped, and m_sampleDistance keeps its old value.
            if (m_material == null)
                return;
            m_sampleDistance = sampleDist;
            m_material.SetFloat(m_propertyIdSampleDist, m_sampleDistance);
        }

        /// <summary>
        /// 改变模糊效果大小
        /// </summary>
        /// <param name="strength">
        /// 模糊效果系数，系数越大模糊效果可见越明显，取值范围0-1
        /// </param>
        public void SetStrength(float strength)
        {
            // As in SetSampleDistance, a call made before a material exists leaves m_strength
            // unchanged.
            if (m_material == null)
                return;
            m_strength = strength;
            m_material.SetFloat(m_propertyIdStrength, m_strength);
        }
    }//class MotionBlurImageEffect
}//namespace RI.ImageEffect
