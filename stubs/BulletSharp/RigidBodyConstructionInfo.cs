// Stand-in for BulletSharp.RigidBodyConstructionInfo (Bullet physics, native underneath): mass, pose
// source, shape and inertia a RigidBody is made from.
using System;
using BulletSharp.Math;

namespace BulletSharp
{
    public class RigidBodyConstructionInfo : IDisposable
    {
        public RigidBodyConstructionInfo(float mass, MotionState motionState, CollisionShape collisionShape)
            : this(mass, motionState, collisionShape, Vector3.Zero)
        {
        }

        public RigidBodyConstructionInfo(float mass, MotionState motionState, CollisionShape collisionShape, Vector3 localInertia)
        {
            Mass = mass;
            MotionState = motionState;
            CollisionShape = collisionShape;
            LocalInertia = localInertia;
            Friction = 0.5f;
        }

        public float Mass { get; set; }
        public MotionState MotionState { get; set; }
        public CollisionShape CollisionShape { get; set; }
        public Vector3 LocalInertia { get; set; }
        public float Friction { get; set; }
        public float Restitution { get; set; }
        public float LinearDamping { get; set; }
        public float AngularDamping { get; set; }

        /// <summary>
        /// Nothing is freed in this stub. BulletSharp's Dispose releases the native construction
        /// info.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
