// Stand-in for Unity UI's CanvasScaler: holds how the canvas would scale with the screen; nothing is scaled.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        /// <summary>
        /// Unity's ScaleMode also has ConstantPhysicalSize, which this stub lacks.
        /// </summary>
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize
        }

        /// <summary>
        /// Unity's ScreenMatchMode also has Expand and Shrink, which this stub lacks.
        /// </summary>
        public enum ScreenMatchMode
        {
            MatchWidthOrHeight
        }

        ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        float m_MatchWidthOrHeight;
        float m_ReferencePixelsPerUnit = 100f;

        public ScaleMode uiScaleMode
        {
            get { return m_UiScaleMode; }
            set { m_UiScaleMode = value; }
        }

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }

        public ScreenMatchMode screenMatchMode
        {
            get { return m_ScreenMatchMode; }
            set { m_ScreenMatchMode = value; }
        }

        public float matchWidthOrHeight
        {
            get { return m_MatchWidthOrHeight; }
            set { m_MatchWidthOrHeight = value; }
        }

        public float referencePixelsPerUnit
        {
            get { return m_ReferencePixelsPerUnit; }
            set { m_ReferencePixelsPerUnit = value; }
        }
    }
}
