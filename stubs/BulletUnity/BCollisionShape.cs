// Stand-in for BulletUnity.BCollisionShape (Bullet physics for Unity): the component that gives the
// collision object on its GameObject its shape, scaled by LocalScaling.
using BulletSharp;

namespace BulletUnity
{
    public abstract class BCollisionShape : UnityEngine.MonoBehaviour
    {
        [System.NonSerialized]
        protected CollisionShape collisionShapePtr;
        [UnityEngine.SerializeField]
        protected UnityEngine.Vector3 m_localScaling = UnityEngine.Vector3.one;

        public UnityEngine.Vector3 LocalScaling
        {
            get { return m_localScaling; }
            set
            {
                m_localScaling = value;
                if (collisionShapePtr != null)
                {
                    collisionShapePtr.LocalScaling = value.ToBullet();
                }
            }
        }

        /// <summary>
        /// The shape the collision object uses, made on first use.
        /// </summary>
        public CollisionShape GetCollisionShape()
        {
            if (collisionShapePtr == null)
            {
                collisionShapePtr = CopyCollisionShape();
            }
            return collisionShapePtr;
        }

        /// <summary>
        /// A new shape of the same kind, size and scaling, for another world.
        /// </summary>
        public abstract CollisionShape CopyCollisionShape();
    }
}
