/*
 * Spins the attached object steadily about the world vertical axis, once per frame.
 */
using System;
using UnityEngine;

[Serializable]
public partial class RotateParticles1 : MonoBehaviour
{
    public float magicParticlesRotation;
    public float mprSpeed;

    public RotateParticles1()
    {
        magicParticlesRotation = 10f;
        mprSpeed = 1.75f;
    }

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
        // Scaling by deltaTime makes mprSpeed a rate in degrees per second, independent of frame
        // rate; the default 1.75 turns 1.75 degrees each second.
        this.transform.Rotate(new Vector3(0, 1, 0) * Time.deltaTime * mprSpeed, Space.World);
    }

    public virtual void Main()
    {
    }
}
