/*
 * Each frame applies the serialized collision-force settings to the bullet vehicle and rebuilds
 * its drive input from the keyboard. LateUpdate then places the main camera at a fixed offset from
 * the vehicle.
 */
using UnityEngine;
using ELNONEX.Utils;

public class CarCollisionVehicle : TestVehicle
{
    [SerializeField]
	private float m_force = 2f;
    [SerializeField]
    private float m_minUpRatio = 1f;
    [SerializeField]
    private float m_maxUpRatio = 0.5f;
    [SerializeField]
    private float m_maxSpeed = 10f;

    void Update()
    {
        if (_bulletVehicle == null) 
        {
            return;
        }

		// This call runs every frame, so changes made in the inspector take effect at once.
		_bulletVehicle.ModifyCollisionForce(m_force, m_minUpRatio, m_maxUpRatio, m_maxSpeed);

        // These fields are cleared each frame, so a released key stops acting. isJump is not
        // cleared here.
        _vehicleSimulationData.vehicleParams.throttle = 0f;
        _vehicleSimulationData.vehicleParams.isBoost = false;
        _vehicleSimulationData.vehicleParams.steering = new Vector2(0f, 0f);
        _vehicleSimulationData.vehicleParams.isBrake = false;

        if (Input.GetKey(KeyCode.J)) 
        {
            _vehicleSimulationData.vehicleParams.isBrake = true;
        }
        
        if (Input.GetKey(KeyCode.I)) 
        {
            _vehicleSimulationData.vehicleParams.isBoost = true;
            _vehicleSimulationData.vehicleParams.throttle = 1f;
        }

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

        // W and S are read after A and D and overwrite their steering, so W held with A steers
        // forward only.
        if (Input.GetKey(KeyCode.W))
        {
            _vehicleSimulationData.vehicleParams.steering = new Vector2(0f, 1f);
        }
        else if (Input.GetKey(KeyCode.S))
        {
            _vehicleSimulationData.vehicleParams.steering = new Vector2(0f, -1f);
        }

        // GetKey is already true on the frame a key goes down. K is checked first and wins over M.
        if (Input.GetKeyDown(KeyCode.K) || Input.GetKey(KeyCode.K)) 
        {
            _vehicleSimulationData.vehicleParams.throttle = 1f;
        }
        else if (Input.GetKeyDown(KeyCode.M) || Input.GetKey(KeyCode.M))
        {
            _vehicleSimulationData.vehicleParams.throttle = -1f;
        }

        // Holding M while turning with A or D also sets the brake.
        if (Input.GetKey(KeyCode.M))
        {
            if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.D))
            {
                _vehicleSimulationData.vehicleParams.isBrake = true;
            }
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            ResetVehicle();
        }

        // A set jump flag also turns on isBicycle. Neither flag is cleared in this method.
        if (_vehicleSimulationData.vehicleParams.isJump)
        {
            _vehicleSimulationData.vehicleParams.isBicycle = true;
        }
    }

    void LateUpdate()
    {
        if (_bulletVehicle == null)
        {
            return;
        }
        
        Vector3 v3 = _bulletVehicle.transform.position;
        // The camera sits at a fixed height of 4 and 6 units back along z, and its rotation is
        // left unchanged.
        v3.y = 4f; 
        v3.z -= 6f;
        
        Services.Get<CameraService>().MainCamera.transform.position = v3;
    }
}
