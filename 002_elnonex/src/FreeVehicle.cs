/*
 * Maps keyboard input each frame onto the simulation parameters of one bullet vehicle and copies
 * the inspector's auto-balance flag into the simulation. LateUpdate keeps the main camera at a
 * fixed offset from the vehicle. In the scene view, the world X and Z axes are drawn as gizmo
 * lines.
 */
using UnityEngine;
using ELNONEX.Utils;

public class FreeVehicle : TestVehicle
{
    public bool m_bAutoBalance;
	
    void Update()
    {
        if (_bulletVehicle == null) 
        {
            return;
        }
        
        _vehicleSimulationData.vehicleParams.throttle = 0f;
        _vehicleSimulationData.vehicleParams.isBoost = false;
        _vehicleSimulationData.vehicleParams.steering = new Vector2(0f, 0f);
        _vehicleSimulationData.vehicleParams.isBrake = false;
        // The flag is copied every frame, so toggling it while playing takes effect at once.
        _vehicleSimulationData.vehicleSimulate.m_bAutoBalance = m_bAutoBalance;
        
        if (Input.GetKey(KeyCode.J)) 
        {
            _vehicleSimulationData.vehicleParams.isBrake = true;
        }
        
        if (Input.GetKey(KeyCode.I)) 
        {
            _vehicleSimulationData.vehicleParams.isBoost = true;
            _vehicleSimulationData.vehicleParams.throttle = 1f;
        }

        // isJump is set here but never cleared in this class.
        if (Input.GetKeyDown(KeyCode.L))
        {
            _vehicleSimulationData.vehicleParams.isJump = true;
        }
        
        if (Input.GetKey(KeyCode.A))
        {
            _vehicleSimulationData.vehicleParams.steering = new Vector2(-1f, 0f);
        }
        else if (Input.GetKey(KeyCode.D))
        {
            _vehicleSimulationData.vehicleParams.steering = new Vector2(1f, 0f);
        }
        
        // W and S overwrite any A or D steering, so only one axis is ever nonzero.
        if (Input.GetKey(KeyCode.W))
        {
            _vehicleSimulationData.vehicleParams.steering = new Vector2(0f, 1f);
        }
        else if (Input.GetKey(KeyCode.S))
        {
            _vehicleSimulationData.vehicleParams.steering = new Vector2(0f, -1f);
        }
        
        // If K and M are both held, K wins with throttle 1.
        if (Input.GetKeyDown(KeyCode.K) || Input.GetKey(KeyCode.K)) 
        {
            _vehicleSimulationData.vehicleParams.throttle = 1f;
        }
        else if (Input.GetKeyDown(KeyCode.M) || Input.GetKey(KeyCode.M))
        {
            _vehicleSimulationData.vehicleParams.throttle = -1f;
        }
        
        // Holding M while turning with A or D also brakes.
        if (Input.GetKey(KeyCode.M))
        {
            if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.D))
            {
                _vehicleSimulationData.vehicleParams.isBrake = true;
            }
        }
    }
    
    void LateUpdate()
    {
        if (_bulletVehicle == null)
        {
            return;
        }
        
        Vector3 v3 = _bulletVehicle.transform.position;
        // The camera uses height 4 and sits 6 units back on z; its rotation is not touched.
        v3.y = 4f; 
        v3.z -= 6f;
        
        Services.Get<CameraService>().MainCamera.transform.position = v3;
    }
    
    void OnDrawGizmos() 
    {
        // The two translucent green lines pass through the origin along X and Z, each 200 units
        // long.
        Gizmos.color = new Color(0, 1, 0, 0.3f);
        Gizmos.DrawLine(new Vector3(-100, 0, 0), new Vector3(100, 0, 0));
        Gizmos.DrawLine(new Vector3(0, 0, -100), new Vector3(0, 0, 100));
    }
}
