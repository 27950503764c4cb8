// Stand-in for BulletSharp.CollisionWorld (Bullet physics, native underneath): the collision objects
// of a world and, after each step, the contact manifolds between every pair whose filters match.
using System;
using System.Collections.Generic;
using BulletSharp.Math;

namespace BulletSharp
{
    public class CollisionWorld : IDisposable
    {
        internal readonly List<CollisionObject> m_objects = new List<CollisionObject>();
        internal readonly List<PersistentManifold> m_manifolds = new List<PersistentManifold>();

        public int NumCollisionObjects
        {
            get { return m_objects.Count; }
        }

        public IList<CollisionObject> CollisionObjectArray
        {
            get { return m_objects.AsReadOnly(); }
        }

        public void AddCollisionObject(CollisionObject collisionObject)
        {
            AddCollisionObject(collisionObject, CollisionFilterGroups.DefaultFilter, CollisionFilterGroups.AllFilter);
        }

        public void AddCollisionObject(CollisionObject collisionObject, CollisionFilterGroups collisionFilterGroup, CollisionFilterGroups collisionFilterMask)
        {
            // Adding an object already in this world does nothing here; Bullet only asserts
            // against that in debug builds.
            if (collisionObject.m_world == this)
            {
                return;
            }
            collisionObject.m_world = this;
            collisionObject.m_group = collisionFilterGroup;
            collisionObject.m_mask = collisionFilterMask;
            m_objects.Add(collisionObject);
        }

        public void RemoveCollisionObject(CollisionObject collisionObject)
        {
            if (m_objects.Remove(collisionObject))
            {
                collisionObject.m_world = null;
                m_manifolds.RemoveAll(m => m.Body0 == collisionObject || m.Body1 == collisionObject);
            }
        }

        static bool Moves(CollisionObject collisionObject)
        {
            RigidBody body = collisionObject as RigidBody;
            return body != null && body.IsDynamic;
        }

        /// <summary>
        /// Fills the manifolds anew: one for each touching pair that a moving body or a ghost takes
        /// part in.
        /// </summary>
        internal void DetectContacts()
        {
            m_manifolds.Clear();
            for (int i = 0; i < m_objects.Count; i++)
            {
                CollisionObject a = m_objects[i];
                for (int j = i + 1; j < m_objects.Count; j++)
                {
                    CollisionObject b = m_objects[j];
                    if ((a.m_group & b.m_mask) == 0 || (b.m_group & a.m_mask) == 0)
                    {
                        continue;
                    }
                    // Activation state plays no part here, while Bullet also skips pairs where
                    // neither object is active.
                    if (!Moves(a) && !Moves(b) && !a.m_noContactResponse && !b.m_noContactResponse)
                    {
                        continue;
                    }
                    Vector3 pointOnA, pointOnB, normalOnB;
                    float depth;
                    if (ShapeContact.Test(a, b, out pointOnA, out pointOnB, out normalOnB, out depth))
                    {
                        // One point per manifold, rebuilt each step; Bullet keeps up to four
                        // points across steps.
                        PersistentManifold manifold = new PersistentManifold(a, b);
                        manifold.AddContactPoint(new ManifoldPoint(pointOnA, pointOnB, normalOnB, -depth));
                        m_manifolds.Add(manifold);
                    }
                }
            }
        }

        public void Dispose()
        {
            m_objects.Clear();
            m_manifolds.Clear();
        }
    }
}
