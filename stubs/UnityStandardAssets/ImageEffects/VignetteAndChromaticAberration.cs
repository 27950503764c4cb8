// Stand-in for Unity's standard-assets image effect UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration:
// a camera component that holds its settings; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
    }
}
