// Stand-in for Unity's UnityEngine.Canvas and CanvasGroup: they hold the values set on them; nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public bool pixelPerfect { get; set; }
        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public enum RenderMode
    {
        /// <summary>
        /// Only ScreenSpaceCamera is named here, while Unity also names ScreenSpaceOverlay as 0 and
        /// WorldSpace as 2; 0 is the default renderMode here too.
        /// </summary>
        ScreenSpaceCamera = 1
    }

    [Flags]
    public enum AdditionalCanvasShaderChannels
    {
        TexCoord1 = 1,
        TexCoord2 = 2,
        Normal = 8,
        Tangent = 16
    }
}
