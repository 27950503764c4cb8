// Stand-in for BulletUnity.BCollisionCallbacksDefault (Bullet physics for Unity): a component beside a
// BCollisionObject that, after each step of the BPhysicsWorld, is told which bodies began touching
// it (BOnCollisionEnter), still touch it (BOnCollisionStay) and stopped (BOnCollisionExit).
using System.Collections.Generic;
using BulletSharp;

namespace BulletUnity
{
    public class BCollisionCallbacksDefault : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// The contact manifolds between this object and one other in the last step.
        /// </summary>
        public class PersistentManifoldList
        {
            public List<PersistentManifold> manifolds = new List<PersistentManifold>();
        }

        [System.NonSerialized]
        BCollisionObject m_collisionObject;
        [System.NonSerialized]
        HashSet<CollisionObject> m_touching = new HashSet<CollisionObject>();

        public virtual void Start()
        {
            m_collisionObject = GetComponent<BCollisionObject>();
            if (m_collisionObject != null)
            {
                m_collisionObject.m_collisionCallbacks.Add(this);
            }
        }

        void OnDestroy()
        {
            if (m_collisionObject != null)
            {
                m_collisionObject.m_collisionCallbacks.Remove(this);
            }
        }

        public virtual void BOnCollisionEnter(CollisionObject other, PersistentManifoldList manifoldList)
        {
        }

        public virtual void BOnCollisionStay(CollisionObject other, PersistentManifoldList manifoldList)
        {
        }

        public virtual void BOnCollisionExit(CollisionObject other)
        {
        }

        internal void DispatchCollisions(Dictionary<CollisionObject, PersistentManifoldList> touching)
        {
            HashSet<CollisionObject> before = m_touching;
            m_touching = new HashSet<CollisionObject>(touching.Keys);
            if (!isActiveAndEnabled)
            {
                return;
            }
            foreach (KeyValuePair<CollisionObject, PersistentManifoldList> pair in touching)
            {
                if (before.Contains(pair.Key))
                {
                    BOnCollisionStay(pair.Key, pair.Value);
                }
                else
                {
                    BOnCollisionEnter(pair.Key, pair.Value);
                }
            }
            foreach (CollisionObject other in before)
            {
                if (!m_touching.Contains(other))
                {
                    BOnCollisionExit(other);
                }
            }
        }
    }
}
