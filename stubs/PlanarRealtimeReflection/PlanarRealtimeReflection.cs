// Stands in for PlanarRealtimeReflection, the planar mirror-reflection rendering component, which can't be
// had: a plain component on the lobby podium that can be switched on and off; it renders nothing.
using UnityEngine;

public class PlanarRealtimeReflection : MonoBehaviour
{
}
