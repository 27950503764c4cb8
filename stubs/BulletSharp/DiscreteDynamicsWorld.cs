// Stand-in for BulletSharp.DiscreteDynamicsWorld (Bullet physics, native underneath): steps its
// rigid bodies in fixed sub-steps: velocities and poses from gravity and forces, then the contacts,
// which push overlapping bodies apart and bounce and rub their velocities (linear only), then the
// poses go to the bodies' motion states and the tick callback runs.
using System;
using System.Collections.Generic;
using BulletSharp.Math;

namespace BulletSharp
{
    public class DiscreteDynamicsWorld : CollisionWorld
    {
        readonly List<TypedConstraint> m_constraints = new List<TypedConstraint>();
        float m_localTime;

        public DiscreteDynamicsWorld(CollisionDispatcher dispatcher, BroadphaseInterface pairCache, SequentialImpulseConstraintSolver constraintSolver, CollisionConfiguration collisionConfiguration)
        {
            Gravity = new Vector3(0f, -10f, 0f);
        }

        public Vector3 Gravity { get; set; }

        /// <summary>
        /// Called after each sub-step with its length; the Unity wrapper hangs its collision
        /// callbacks here.
        /// </summary>
        internal Action<float> m_tickCallback;

        public int NumConstraints
        {
            get { return m_constraints.Count; }
        }

        public TypedConstraint GetConstraint(int index)
        {
            return m_constraints[index];
        }

        public void RemoveConstraint(TypedConstraint constraint)
        {
            m_constraints.Remove(constraint);
        }

        public void AddRigidBody(RigidBody body)
        {
            AddRigidBody(body, CollisionFilterGroups.DefaultFilter, CollisionFilterGroups.AllFilter);
        }

        public void AddRigidBody(RigidBody body, CollisionFilterGroups collisionFilterGroup, CollisionFilterGroups collisionFilterMask)
        {
            if (body.IsDynamic)
            {
                body.Gravity = Gravity;
            }
            AddCollisionObject(body, collisionFilterGroup, collisionFilterMask);
        }

        public void RemoveRigidBody(RigidBody body)
        {
            RemoveCollisionObject(body);
        }

        /// <summary>
        /// Runs as many whole fixedTimeStep sub-steps as the time gathered allows, at most
        /// maxSubSteps (with maxSubSteps 0, one step of timeStep); returns the sub-steps run.
        /// </summary>
        public int StepSimulation(float timeStep, int maxSubSteps = 1, float fixedTimeStep = 1f / 60f)
        {
            if (maxSubSteps <= 0 || fixedTimeStep <= 0f)
            {
                InternalStep(timeStep);
                return 1;
            }
            m_localTime += timeStep;
            int steps = 0;
            while (m_localTime >= fixedTimeStep * 0.999f && steps < maxSubSteps)
            {
                InternalStep(fixedTimeStep);
                m_localTime -= fixedTimeStep;
                steps++;
            }
            if (m_localTime >= fixedTimeStep)
            {
                // Time beyond maxSubSteps is dropped, so a slow frame does not pile up steps.
                m_localTime = 0f;
            }
            return steps;
        }

        void InternalStep(float timeStep)
        {
            for (int i = 0; i < m_objects.Count; i++)
            {
                RigidBody body = m_objects[i] as RigidBody;
                if (body != null)
                {
                    body.Integrate(timeStep);
                }
            }
            DetectContacts();
            for (int i = 0; i < m_manifolds.Count; i++)
            {
                Resolve(m_manifolds[i]);
            }
            for (int i = 0; i < m_objects.Count; i++)
            {
                RigidBody body = m_objects[i] as RigidBody;
                if (body != null && body.IsDynamic && body.MotionState != null)
                {
                    body.MotionState.WorldTransform = body.m_worldTransform;
                }
            }
            if (m_tickCallback != null)
            {
                m_tickCallback(timeStep);
            }
        }

        static void Resolve(PersistentManifold manifold)
        {
            CollisionObject a = manifold.Body0;
            CollisionObject b = manifold.Body1;
            if (a.m_noContactResponse || b.m_noContactResponse)
            {
                return;
            }
            RigidBody bodyA = a as RigidBody;
            RigidBody bodyB = b as RigidBody;
            float inverseMassA = bodyA != null ? bodyA.InvMass : 0f;
            float inverseMassB = bodyB != null ? bodyB.InvMass : 0f;
            float totalInverseMass = inverseMassA + inverseMassB;
            if (totalInverseMass <= 0f)
            {
                return;
            }
            ManifoldPoint point = manifold.GetContactPoint(0);
            Vector3 normal = point.NormalWorldOnB;
            float depth = -point.Distance;
            if (bodyA != null)
            {
                bodyA.Translate(normal * (depth * inverseMassA / totalInverseMass));
            }
            if (bodyB != null)
            {
                bodyB.Translate(-normal * (depth * inverseMassB / totalInverseMass));
            }

            Vector3 velocityA = bodyA != null ? bodyA.LinearVelocity : Vector3.Zero;
            Vector3 velocityB = bodyB != null ? bodyB.LinearVelocity : Vector3.Zero;
            Vector3 relative = velocityA - velocityB;
            float closing = Vector3.Dot(relative, normal);
            if (closing >= 0f)
            {
                return;
            }
            float impulse = -(1f + a.Restitution * b.Restitution) * closing / totalInverseMass;
            Vector3 tangent = relative - normal * closing;
            float sliding = tangent.Length;
            Vector3 change = normal * impulse;
            if (sliding > 1e-6f)
            {
                float friction = System.Math.Min(sliding / totalInverseMass, a.Friction * b.Friction * impulse);
                change -= tangent / sliding * friction;
            }
            if (bodyA != null)
            {
                bodyA.LinearVelocity += change * inverseMassA;
            }
            if (bodyB != null)
            {
                bodyB.LinearVelocity -= change * inverseMassB;
            }
            point.AppliedImpulse = impulse;
        }
    }
}
