// Stand-in for BulletUnity.BCollisionObject (Bullet physics for Unity): the component that puts a
// collision object, shaped by the BCollisionShape beside it and placed at its transform, into the
// BPhysicsWorld while it is enabled. The collision object's UserObject is this component.
using System.Collections.Generic;
using BulletSharp;
using BulletSharp.Math;

namespace BulletUnity
{
    public class BCollisionObject : UnityEngine.MonoBehaviour
    {
        [System.NonSerialized]
        protected CollisionObject m_collisionObject;
        [System.NonSerialized]
        internal bool isInWorld;
        internal readonly List<BCollisionCallbacksDefault> m_collisionCallbacks = new List<BCollisionCallbacksDefault>();

        [UnityEngine.SerializeField]
        protected CollisionFilterGroups m_groupsIBelongTo = CollisionFilterGroups.DefaultFilter;
        [UnityEngine.SerializeField]
        protected CollisionFilterGroups m_collisionMask = CollisionFilterGroups.AllFilter;

        public CollisionFilterGroups groupsIBelongTo
        {
            get { return m_groupsIBelongTo; }
            set
            {
                m_groupsIBelongTo = value;
                if (m_collisionObject != null)
                {
                    m_collisionObject.m_group = value;
                }
            }
        }

        public CollisionFilterGroups collisionMask
        {
            get { return m_collisionMask; }
            set
            {
                m_collisionMask = value;
                if (m_collisionObject != null)
                {
                    m_collisionObject.m_mask = value;
                }
            }
        }

        internal static Matrix ToMatrix(UnityEngine.Vector3 position, UnityEngine.Quaternion rotation)
        {
            BulletSharp.Math.Quaternion orientation = rotation.ToBullet();
            BulletSharp.Math.Vector3 origin = position.ToBullet();
            Matrix result;
            Matrix.AffineTransformation(1f, ref orientation, ref origin, out result);
            return result;
        }

        /// <summary>
        /// The collision object, made on first use.
        /// </summary>
        public CollisionObject GetCollisionObject()
        {
            if (m_collisionObject == null)
            {
                _BuildCollisionObject();
            }
            return m_collisionObject;
        }

        /// <summary>
        /// Stops the collision callbacks of this object.
        /// </summary>
        public void RemoveOnCollisionCallbackEventHandler()
        {
            m_collisionCallbacks.Clear();
        }

        internal CollisionShape GetShape()
        {
            BCollisionShape shape = GetComponent<BCollisionShape>();
            return shape != null ? shape.GetCollisionShape() : null;
        }

        internal virtual void _BuildCollisionObject()
        {
            m_collisionObject = new CollisionObject();
            m_collisionObject.CollisionShape = GetShape();
            m_collisionObject.UserObject = this;
            m_collisionObject.m_group = m_groupsIBelongTo;
            m_collisionObject.m_mask = m_collisionMask;
            SyncFromTransform();
        }

        /// <summary>
        /// Places the collision object where the GameObject is.
        /// </summary>
        internal void SyncFromTransform()
        {
            m_collisionObject.m_worldTransform = ToMatrix(transform.position, transform.rotation);
        }

        /// <summary>
        /// Takes the shape again when the collision object was made before its shape component
        /// was added.
        /// </summary>
        internal virtual void RefreshShape()
        {
            m_collisionObject.CollisionShape = GetShape();
        }

        internal virtual void Start()
        {
            if (GetCollisionObject().CollisionShape == null)
            {
                RefreshShape();
            }
            if (!isInWorld)
            {
                BPhysicsWorld.Add(this);
            }
        }

        protected virtual void OnEnable()
        {
            if (m_collisionObject != null && !isInWorld)
            {
                BPhysicsWorld.Add(this);
            }
        }

        protected virtual void OnDisable()
        {
            if (isInWorld)
            {
                BPhysicsWorld.Remove(this);
            }
        }

        protected virtual void OnDestroy()
        {
            if (isInWorld)
            {
                BPhysicsWorld.Remove(this);
            }
        }
    }
}
