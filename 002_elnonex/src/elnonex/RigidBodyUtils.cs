/*
 * Reads a Bullet rigid body's world transform from its collision object and converts its origin
 * and orientation into Unity position and rotation values.
 */
using BulletUnity;
using UnityEngine;


namespace ELNONEX
{
    public class RigidBodyUtils
    {
        public RigidBodyUtils()
        {
        }

        public static Vector3 GetPosition(BRigidBody rigidBody)
        {
            return rigidBody.GetCollisionObject().WorldTransform.Origin.ToUnity();
        }

        public static Quaternion GetRotation(BRigidBody rigidBody)
        {
            return rigidBody.GetCollisionObject().WorldTransform.GetOrientation().ToUnity();
        }
    }
}
