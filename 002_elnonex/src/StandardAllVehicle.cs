/*
 * Applies the same keyboard input each frame to every vehicle in m_aryBulletVehicle. Each
 * vehicle's parameters are written into the entry at the same index in m_aryVehicleSimulationData,
 * so the two arrays must line up index by index. The key mapping steers, throttles, boosts,
 * brakes, jumps and resets the vehicles.
 */
using UnityEngine;

public class StandardAllVehicle : TestAllVehicle
{
    void Update()
    {
        // With a null or empty array, no input is processed at all, including the Space reset.
        if (m_aryBulletVehicle == null || m_aryBulletVehicle.Length == 0)
        {
            return;
        }

        for (int i = 0; i < m_aryBulletVehicle.Length; i++)
        {
            // A null vehicle is skipped, and its simulation entry keeps the values it had before.
            if (m_aryBulletVehicle[i] == null)
            {
                continue;
            }

            // This index needs m_aryVehicleSimulationData to be at least as long as
            // m_aryBulletVehicle.
            m_aryVehicleSimulationData[i].vehicleParams.throttle = 0f;
            m_aryVehicleSimulationData[i].vehicleParams.isBoost = false;
            m_aryVehicleSimulationData[i].vehicleParams.steering = new Vector2(0f, 0f);
            m_aryVehicleSimulationData[i].vehicleParams.isBrake = false;
            
            if (Input.GetKey(KeyCode.J)) 
            {
                m_aryVehicleSimulationData[i].vehicleParams.isBrake = true;
            }
            
            if (Input.GetKey(KeyCode.I)) 
            {
                m_aryVehicleSimulationData[i].vehicleParams.isBoost = true;
                m_aryVehicleSimulationData[i].vehicleParams.throttle = 1f;
            }

            if (Input.GetKeyDown(KeyCode.L))
            {
                m_aryVehicleSimulationData[i].vehicleParams.isJump = true;
            }
            
            if (Input.GetKey(KeyCode.A))
            {
                m_aryVehicleSimulationData[i].vehicleParams.steering = new Vector2(-1f, 0f);
            }
            else if (Input.GetKey(KeyCode.D))
            {
                m_aryVehicleSimulationData[i].vehicleParams.steering = new Vector2(1f, 0f);
            }
            
            // W and S overwrite A or D steering for this vehicle.
            if (Input.GetKey(KeyCode.W))
            {
                m_aryVehicleSimulationData[i].vehicleParams.steering = new Vector2(0f, 1f);
            }
            else if (Input.GetKey(KeyCode.S))
            {
                m_aryVehicleSimulationData[i].vehicleParams.steering = new Vector2(0f, -1f);
            }
            
            // K takes priority over M when both are held.
            if (Input.GetKeyDown(KeyCode.K) || Input.GetKey(KeyCode.K)) 
            {
                m_aryVehicleSimulationData[i].vehicleParams.throttle = 1f;
            }
            else if (Input.GetKeyDown(KeyCode.M) || Input.GetKey(KeyCode.M))
            {
                m_aryVehicleSimulationData[i].vehicleParams.throttle = -1f;
            }
            
            if (Input.GetKey(KeyCode.M))
            {
                if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.D))
                {
                    m_aryVehicleSimulationData[i].vehicleParams.isBrake = true;
                }
            }

            // The call sits inside the loop, so one Space press calls ResetVehicle once for each
            // non-null vehicle.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                ResetVehicle();
            }

            // Jumping also sets isBicycle, and neither flag is cleared here.
            if (m_aryVehicleSimulationData[i].vehicleParams.isJump)
            {
                m_aryVehicleSimulationData[i].vehicleParams.isBicycle = true;
            }
        }
    }
}
