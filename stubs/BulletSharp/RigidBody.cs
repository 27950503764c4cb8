// Stand-in for BulletSharp.RigidBody (Bullet physics, native underneath): a body the stand-in world
// moves each step by its velocity, gravity and the forces and impulses applied to it. A body of
// zero mass stays where it is put.
using BulletSharp.Math;

namespace BulletSharp
{
    public class RigidBody : CollisionObject
    {
        float m_inverseMass;
        Vector3 m_inverseInertiaLocal;
        Vector3 m_totalForce;
        Vector3 m_totalTorque;

        public RigidBody(RigidBodyConstructionInfo constructionInfo)
        {
            CollisionShape = constructionInfo.CollisionShape;
            MotionState = constructionInfo.MotionState;
            Friction = constructionInfo.Friction;
            Restitution = constructionInfo.Restitution;
            LinearDamping = constructionInfo.LinearDamping;
            AngularDamping = constructionInfo.AngularDamping;
            SetMassProps(constructionInfo.Mass, constructionInfo.LocalInertia);
            if (MotionState != null)
            {
                m_worldTransform = MotionState.WorldTransform;
            }
        }

        public MotionState MotionState { get; set; }

        public Vector3 LinearVelocity { get; set; }

        public Vector3 AngularVelocity { get; set; }

        public Vector3 Gravity { get; set; }

        public float LinearDamping { get; set; }

        public float AngularDamping { get; set; }

        public float InvMass
        {
            get { return m_inverseMass; }
        }

        public Vector3 InvInertiaDiagLocal
        {
            get { return m_inverseInertiaLocal; }
        }

        /// <summary>
        /// Continuous collision settings; the stand-in steps are short enough to do without them.
        /// </summary>
        public float CcdMotionThreshold { get; set; }

        public float CcdSweptSphereRadius { get; set; }

        public Matrix CenterOfMassTransform
        {
            get { return m_worldTransform; }
            set { m_worldTransform = value; }
        }

        public Vector3 CenterOfMassPosition
        {
            get { return m_worldTransform.Origin; }
        }

        internal bool IsDynamic
        {
            get { return m_inverseMass > 0f; }
        }

        public void SetMassProps(float mass, Vector3 inertia)
        {
            m_inverseMass = mass > 0f ? 1f / mass : 0f;
            m_inverseInertiaLocal = new Vector3(
                inertia.X != 0f ? 1f / inertia.X : 0f,
                inertia.Y != 0f ? 1f / inertia.Y : 0f,
                inertia.Z != 0f ? 1f / inertia.Z : 0f);
        }

        public void SetDamping(float linearDamping, float angularDamping)
        {
            LinearDamping = linearDamping;
            AngularDamping = angularDamping;
        }

        /// <summary>
        /// How hard the body is to push at a point along a direction: its inverse mass plus the
        /// turning part.
        /// </summary>
        public float ComputeImpulseDenominator(Vector3 position, Vector3 normal)
        {
            Vector3 relativePosition = position - CenterOfMassPosition;
            Vector3 turning = ApplyInverseInertia(Vector3.Cross(relativePosition, normal));
            return m_inverseMass + Vector3.Dot(normal, Vector3.Cross(turning, relativePosition));
        }

        public Vector3 GetVelocityInLocalPoint(Vector3 relativePosition)
        {
            return LinearVelocity + Vector3.Cross(AngularVelocity, relativePosition);
        }

        public void ApplyCentralImpulse(Vector3 impulse)
        {
            LinearVelocity += impulse * m_inverseMass;
        }

        public void ApplyTorqueImpulse(Vector3 torque)
        {
            AngularVelocity += ApplyInverseInertia(torque);
        }

        public void ApplyImpulse(Vector3 impulse, Vector3 relativePosition)
        {
            ApplyCentralImpulse(impulse);
            ApplyTorqueImpulse(Vector3.Cross(relativePosition, impulse));
        }

        public void ApplyCentralForce(Vector3 force)
        {
            m_totalForce += force;
        }

        public void ApplyForce(Vector3 force, Vector3 relativePosition)
        {
            ApplyCentralForce(force);
            ApplyTorque(Vector3.Cross(relativePosition, force));
        }

        public void ApplyTorque(Vector3 torque)
        {
            m_totalTorque += torque;
        }

        public void ClearForces()
        {
            m_totalForce = Vector3.Zero;
            m_totalTorque = Vector3.Zero;
        }

        /// <summary>
        /// The world-space inverse inertia applied to a vector: into the body's axes, scaled, and
        /// back.
        /// </summary>
        Vector3 ApplyInverseInertia(Vector3 value)
        {
            Matrix basis = m_worldTransform.Basis;
            Vector3 local = Vector3.TransformCoordinate(value, Matrix.Transpose(basis));
            local = new Vector3(local.X * m_inverseInertiaLocal.X, local.Y * m_inverseInertiaLocal.Y, local.Z * m_inverseInertiaLocal.Z);
            return Vector3.TransformCoordinate(local, basis);
        }

        /// <summary>
        /// One step: forces and gravity into the velocities, damping, then the pose.
        /// </summary>
        internal void Integrate(float timeStep)
        {
            // Only DisableSimulation stops a dynamic body here, so a body set to IslandSleeping
            // still moves. Bullet integrates only active bodies and leaves sleeping ones where
            // they are.
            if (!IsDynamic || ActivationState == ActivationState.DisableSimulation)
            {
                ClearForces();
                return;
            }
            LinearVelocity += (Gravity + m_totalForce * m_inverseMass) * timeStep;
            AngularVelocity += ApplyInverseInertia(m_totalTorque) * timeStep;
            ClearForces();
            LinearVelocity *= (float)System.Math.Pow(1f - System.Math.Clamp(LinearDamping, 0f, 1f), timeStep);
            AngularVelocity *= (float)System.Math.Pow(1f - System.Math.Clamp(AngularDamping, 0f, 1f), timeStep);

            Matrix transform = m_worldTransform;
            Vector3 origin = transform.Origin + LinearVelocity * timeStep;
            Quaternion orientation = transform.GetOrientation();
            Vector3 w = AngularVelocity;
            float half = 0.5f * timeStep;
            // This is a first-order quaternion step with no cap on the turn, and its length drifts
            // from one. RotationQuaternion divides by the squared length, so the matrix is still a
            // pure rotation, and the next step reads the orientation back from that matrix. Bullet
            // instead turns by the exponential map and caps each step's turn at a quarter of pi
            // radians.
            Quaternion turned = new Quaternion(
                orientation.X + half * (w.X * orientation.W + w.Y * orientation.Z - w.Z * orientation.Y),
                orientation.Y + half * (w.Y * orientation.W + w.Z * orientation.X - w.X * orientation.Z),
                orientation.Z + half * (w.Z * orientation.W + w.X * orientation.Y - w.Y * orientation.X),
                orientation.W - half * (w.X * orientation.X + w.Y * orientation.Y + w.Z * orientation.Z));
            Matrix.RotationQuaternion(ref turned, out transform);
            transform.Origin = origin;
            m_worldTransform = transform;
        }

        internal void Translate(Vector3 offset)
        {
            m_worldTransform.Origin = m_worldTransform.Origin + offset;
        }
    }
}
