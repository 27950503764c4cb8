/*
 * Holds one tunable maximum speed value, which is 7 unless set otherwise on the component.
 */
using UnityEngine;

public class VehicleSetting : MonoBehaviour
{
    public float MaxSpeed=7f;
}
