// Stand-in for BulletUnity.BRigidBody (Bullet physics for Unity): the component whose rigid body the
// BPhysicsWorld moves; each stepped pose is written back to the transform. Velocities and gravity
// read and write the body in Unity's vector type.
using BulletSharp;

namespace BulletUnity
{
    public class BRigidBody : BCollisionObject
    {
        [UnityEngine.SerializeField]
        protected float _mass = 1f;
        [UnityEngine.SerializeField]
        protected float _friction = 0.5f;
        [UnityEngine.SerializeField]
        protected float _restitution;
        [UnityEngine.SerializeField]
        protected float _linearDamping;
        [UnityEngine.SerializeField]
        protected float _angularDamping;

        /// <summary>
        /// Called each time the body is put into the physics world.
        /// </summary>
        public System.Action AddInWorldCb { get; set; }

        public void SetAddInWorldCb(System.Action callback)
        {
            AddInWorldCb = callback;
        }

        RigidBody Body
        {
            get { return (RigidBody)GetCollisionObject(); }
        }

        public float mass
        {
            get { return _mass; }
            set
            {
                _mass = value;
                CollisionShape shape = Body.CollisionShape;
                Body.SetMassProps(value, value > 0f && shape != null ? shape.LocalInertia(value) : BulletSharp.Math.Vector3.Zero);
            }
        }

        public float friction
        {
            get { return _friction; }
            set
            {
                _friction = value;
                Body.Friction = value;
            }
        }

        public float restitution
        {
            get { return _restitution; }
            set
            {
                _restitution = value;
                Body.Restitution = value;
            }
        }

        public UnityEngine.Vector3 velocity
        {
            get { return Body.LinearVelocity.ToUnity(); }
            set { Body.LinearVelocity = value.ToBullet(); }
        }

        public UnityEngine.Vector3 angularVelocity
        {
            get { return Body.AngularVelocity.ToUnity(); }
            set { Body.AngularVelocity = value.ToBullet(); }
        }

        public float linearDamping
        {
            get { return _linearDamping; }
            set
            {
                _linearDamping = value;
                Body.LinearDamping = value;
            }
        }

        public float angularDamping
        {
            get { return _angularDamping; }
            set
            {
                _angularDamping = value;
                Body.AngularDamping = value;
            }
        }

        public UnityEngine.Vector3 GetGravity()
        {
            return Body.Gravity.ToUnity();
        }

        public void SetGravity(UnityEngine.Vector3 gravity)
        {
            Body.Gravity = gravity.ToBullet();
        }

        public void AddImpulse(UnityEngine.Vector3 impulse)
        {
            Body.ApplyCentralImpulse(impulse.ToBullet());
        }

        public void AddTorque(UnityEngine.Vector3 torque)
        {
            Body.ApplyTorque(torque.ToBullet());
        }

        public void AddTorqueImpulse(UnityEngine.Vector3 torque)
        {
            Body.ApplyTorqueImpulse(torque.ToBullet());
        }

        public void SetPosition(UnityEngine.Vector3 position)
        {
            BulletSharp.Math.Matrix pose = Body.WorldTransform;
            pose.Origin = position.ToBullet();
            Body.WorldTransform = pose;
            transform.position = position;
        }

        public void SetRotation(UnityEngine.Quaternion rotation)
        {
            BulletSharp.Math.Matrix pose = ToMatrix(transform.position, rotation);
            pose.Origin = Body.WorldTransform.Origin;
            Body.WorldTransform = pose;
            transform.rotation = rotation;
        }

        /// <summary>
        /// Makes rigidBody (when null) or sets it up with this component's mass, the shape's
        /// inertia, friction, restitution and damping; localInertia gets the inertia used.
        /// </summary>
        public bool CreateOrConfigureRigidBody(ref RigidBody rigidBody, ref BulletSharp.Math.Vector3 localInertia, CollisionShape shape)
        {
            localInertia = _mass > 0f && shape != null ? shape.LocalInertia(_mass) : BulletSharp.Math.Vector3.Zero;
            if (rigidBody == null)
            {
                using (RigidBodyConstructionInfo info = new RigidBodyConstructionInfo(_mass, null, shape, localInertia))
                {
                    rigidBody = new RigidBody(info);
                }
            }
            else
            {
                rigidBody.CollisionShape = shape;
                rigidBody.SetMassProps(_mass, localInertia);
            }
            rigidBody.Friction = _friction;
            rigidBody.Restitution = _restitution;
            rigidBody.SetDamping(_linearDamping, _angularDamping);
            rigidBody.UserObject = this;
            return true;
        }

        internal override void RefreshShape()
        {
            RigidBody rigidBody = Body;
            BulletSharp.Math.Vector3 localInertia = BulletSharp.Math.Vector3.Zero;
            CreateOrConfigureRigidBody(ref rigidBody, ref localInertia, GetShape());
        }

        internal override void _BuildCollisionObject()
        {
            RigidBody rigidBody = null;
            BulletSharp.Math.Vector3 localInertia = BulletSharp.Math.Vector3.Zero;
            CreateOrConfigureRigidBody(ref rigidBody, ref localInertia, GetShape());
            rigidBody.MotionState = new BGameObjectMotionState(transform);
            rigidBody.m_group = m_groupsIBelongTo;
            rigidBody.m_mask = m_collisionMask;
            m_collisionObject = rigidBody;
            SyncFromTransform();
        }
    }
}
