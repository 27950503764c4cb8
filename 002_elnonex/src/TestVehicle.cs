using BulletUnity;
using ELNONEX;
using UnityEngine;

/// <summary>
/// Base of the keyboard-driven cars of the vehicle test scenes: it gives the car its simulation
/// data, as the match does, and hands the subclass the car, the data whose inputs the keys set and
/// the physics attributes.
/// </summary>
public class TestVehicle : MonoBehaviour
{
    protected BulletVehicle _bulletVehicle;
    protected VehicleSimulationData _vehicleSimulationData;
    protected VehiclePhysicAttr _vehiclePhysicsAttr;

    private void Awake()
    {
        _bulletVehicle = GetComponent<BulletVehicle>();
        if (_bulletVehicle == null)
        {
            return;
        }

        _vehicleSimulationData = new VehicleSimulationData(GetComponent<BRigidBody>());
        _bulletVehicle.SetData(_vehicleSimulationData);
        _vehiclePhysicsAttr = _vehicleSimulationData.PhysicAttr;
    }

    /// <summary>
    /// Puts the car back at its start, standing still.
    /// </summary>
    protected void ResetVehicle()
    {
        _bulletVehicle.Respawn(ERespawnType.RESPAWN);
    }
}
