// Stands in for EffectSettings, the root component of the bought particle-effect prefabs, which can't be had:
// a plain component whose visibility flag the effect's parts read; it plays nothing.
using UnityEngine;

public class EffectSettings : MonoBehaviour
{
    public bool IsVisible = true;
}
