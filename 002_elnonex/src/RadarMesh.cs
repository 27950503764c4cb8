using UnityEngine;

/// <summary>
/// The radar chart mesh of the profile screen, wired on the prefab.
/// </summary>
public class RadarMesh : MonoBehaviour
{
}
