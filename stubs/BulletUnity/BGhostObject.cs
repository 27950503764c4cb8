// Stand-in for BulletUnity.BGhostObject (Bullet physics for Unity): a trigger volume. It pushes
// nothing; after each step of the BPhysicsWorld it is told which objects began to overlap it
// (BOnTriggerEnter) and which stopped (BOnTriggerExit).
using System.Collections.Generic;
using BulletSharp;

namespace BulletUnity
{
    public class BGhostObject : BCollisionObject
    {
        [System.NonSerialized]
        HashSet<CollisionObject> m_overlapping = new HashSet<CollisionObject>();

        internal override void _BuildCollisionObject()
        {
            base._BuildCollisionObject();
            m_collisionObject.m_noContactResponse = true;
        }

        public virtual void BOnTriggerEnter(CollisionObject other, AlignedManifoldArray details)
        {
        }

        public virtual void BOnTriggerExit(CollisionObject other)
        {
        }

        internal void DispatchTriggers(Dictionary<CollisionObject, AlignedManifoldArray> overlapping)
        {
            HashSet<CollisionObject> before = m_overlapping;
            m_overlapping = new HashSet<CollisionObject>(overlapping.Keys);
            foreach (KeyValuePair<CollisionObject, AlignedManifoldArray> pair in overlapping)
            {
                if (!before.Contains(pair.Key))
                {
                    BOnTriggerEnter(pair.Key, pair.Value);
                }
            }
            foreach (CollisionObject other in before)
            {
                if (!m_overlapping.Contains(other))
                {
                    BOnTriggerExit(other);
                }
            }
        }
    }
}
