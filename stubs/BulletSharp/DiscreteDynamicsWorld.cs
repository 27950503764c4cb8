// Stand-in for BulletSharp.DiscreteDynamicsWorld (Bullet physics, native underneath): steps its
// rigid bodies in fixed sub-steps: velocities and poses from gravity and forces, then the contacts,
// which push overlapping bodies apart and bounce and rub them at the contact point, then the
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

            // The impulses act at the contact point, so a contact off a body's centre also turns it (a car's corner
            // touching the ground tips it back onto its wheels).
            Vector3 offsetA = bodyA != null ? point.PositionWorldOnA - bodyA.CenterOfMassPosition : Vector3.Zero;
            Vector3 offsetB = bodyB != null ? point.PositionWorldOnB - bodyB.CenterOfMassPosition : Vector3.Zero;
            Vector3 velocityA = bodyA != null ? bodyA.GetVelocityInLocalPoint(offsetA) : Vector3.Zero;
            Vector3 velocityB = bodyB != null ? bodyB.GetVelocityInLocalPoint(offsetB) : Vector3.Zero;
            Vector3 relative = velocityA - velocityB;
            float closing = Vector3.Dot(relative, normal);
            if (closing >= 0f)
            {
                return;
            }
            float impulse = -(1f + a.Restitution * b.Restitution) * closing / Denominator(bodyA, point.PositionWorldOnA, bodyB, point.PositionWorldOnB, normal);
            Vector3 tangent = relative - normal * closing;
            float sliding = tangent.Length;
            Vector3 change = normal * impulse;
            if (sliding > 1e-6f)
            {
                tangent /= sliding;
                float friction = System.Math.Min(sliding / Denominator(bodyA, point.PositionWorldOnA, bodyB, point.PositionWorldOnB, tangent), a.Friction * b.Friction * impulse);
                change -= tangent * friction;
            }
            if (bodyA != null)
            {
                bodyA.ApplyImpulse(change, offsetA);
            }
            if (bodyB != null)
            {
                bodyB.ApplyImpulse(-change, offsetB);
            }
            point.AppliedImpulse = impulse;
        }

        // How hard the two bodies are to push apart at their contact points along a direction.
        static float Denominator(RigidBody bodyA, Vector3 pointA, RigidBody bodyB, Vector3 pointB, Vector3 direction)
        {
            return (bodyA != null ? bodyA.ComputeImpulseDenominator(pointA, direction) : 0f) + (bodyB != null ? bodyB.ComputeImpulseDenominator(pointB, direction) : 0f);
        }
    }
}
