/*
 * Turns emission on or off for every serialized particle system; particles already emitted keep
 * living.
 */
using UnityEngine;

public class CarDustEffectInstaller : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem[] m_particles;

    public void Show(bool p_show)
    {
        for (int i = 0; i < m_particles.Length; ++i)
        {
            // The module struct is a handle, so setting enabled on this local copy still changes
            // the system.
            ParticleSystem.EmissionModule emission = m_particles[i].emission;
            emission.enabled = p_show;
        }
    }
}
