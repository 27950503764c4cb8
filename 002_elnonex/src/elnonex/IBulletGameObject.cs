using UnityEngine;

namespace ELNONEX
{
    /// <summary>
    /// An object of the Bullet world whose state is read and set through its rigid body.
    /// </summary>
    public interface IBulletGameObject
    {
        Vector3 GetPosition();

        Quaternion GetRotation();

        Vector3 GetVelocity();

        Vector3 GetAngularVelocity();

        void SetPosition(Vector3 newValue);

        void SetRotation(Quaternion newValue);

        void SetVelocity(Vector3 newValue);

        void SetAngularVelocity(Vector3 newValue);

        System.Guid GetUniqueID();

        Transform GetTransform();
    }
}
