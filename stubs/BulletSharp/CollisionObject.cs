// Stand-in for BulletSharp.CollisionObject (Bullet physics, native underneath): a shape placed in the
// stand-in world, with its pose, filter groups and contact settings. One with no contact response
// (a ghost) only reports what overlaps it.
using System;
using BulletSharp.Math;

namespace BulletSharp
{
    public class CollisionObject : IDisposable
    {
        internal Matrix m_worldTransform = Matrix.Identity;
        internal CollisionWorld m_world;
        internal CollisionFilterGroups m_group = CollisionFilterGroups.DefaultFilter;
        internal CollisionFilterGroups m_mask = CollisionFilterGroups.AllFilter;
        internal bool m_noContactResponse;

        public CollisionObject()
        {
            ActivationState = ActivationState.ActiveTag;
            Friction = 0.5f;
        }

        public virtual Matrix WorldTransform
        {
            get { return m_worldTransform; }
            set { m_worldTransform = value; }
        }

        public CollisionShape CollisionShape { get; set; }

        /// <summary>
        /// The object the owner hangs on it; the Unity wrappers put themselves here.
        /// </summary>
        public object UserObject { get; set; }

        public ActivationState ActivationState { get; set; }

        public float Friction { get; set; }

        public float Restitution { get; set; }

        public void ForceActivationState(ActivationState newState)
        {
            ActivationState = newState;
        }

        /// <summary>
        /// Wakes the object; a forced call wakes it even when its state keeps it as it is.
        /// </summary>
        public void Activate(bool forceActivation = false)
        {
            if (forceActivation || (ActivationState != ActivationState.DisableDeactivation && ActivationState != ActivationState.DisableSimulation))
            {
                ActivationState = ActivationState.ActiveTag;
            }
        }

        public void Dispose()
        {
        }
    }
}
