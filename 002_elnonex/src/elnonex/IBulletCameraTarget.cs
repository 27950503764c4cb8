using UnityEngine;

namespace ELNONEX
{
    /// <summary>
    /// What the match camera reads of the object it follows.
    /// </summary>
    public interface IBulletCameraTarget
    {
        Vector3 GetPosition();

        Quaternion GetRotation();

        Vector3 GetVelocity();

        float GetSteering();

        bool IsGround();

        bool IsDrift();

        VehicleCtrl.eFlipType GetFlipType();
    }
}
