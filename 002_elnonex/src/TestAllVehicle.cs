using BulletUnity;
using ELNONEX;
using UnityEngine;

/// <summary>
/// Base of the test scenes that drive several cars at once: each car set in the inspector gets
/// its simulation data, as in the match, at the same index of m_aryVehicleSimulationData.
/// </summary>
public class TestAllVehicle : MonoBehaviour
{
    [SerializeField]
    protected BulletVehicle[] m_aryBulletVehicle;
    protected VehicleSimulationData[] m_aryVehicleSimulationData;

    private void Awake()
    {
        if (m_aryBulletVehicle == null)
        {
            return;
        }

        m_aryVehicleSimulationData = new VehicleSimulationData[m_aryBulletVehicle.Length];
        for (int i = 0; i < m_aryBulletVehicle.Length; i++)
        {
            if (m_aryBulletVehicle[i] == null)
            {
                continue;
            }

            m_aryVehicleSimulationData[i] = new VehicleSimulationData(m_aryBulletVehicle[i].GetComponent<BRigidBody>());
            m_aryBulletVehicle[i].SetData(m_aryVehicleSimulationData[i]);
        }
    }

    /// <summary>
    /// Puts every car back at its start, standing still.
    /// </summary>
    protected void ResetVehicle()
    {
        for (int i = 0; i < m_aryBulletVehicle.Length; i++)
        {
            if (m_aryBulletVehicle[i] != null)
            {
                m_aryBulletVehicle[i].Respawn(ERespawnType.RESPAWN);
            }
        }
    }
}
