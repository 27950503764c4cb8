// Stand-in for BulletUnity.BBoxShape (Bullet physics for Unity): a box shape component of half
// extents.
using BulletSharp;

namespace BulletUnity
{
    public class BBoxShape : BCollisionShape
    {
        [UnityEngine.SerializeField]
        protected UnityEngine.Vector3 extents = new UnityEngine.Vector3(0.5f, 0.5f, 0.5f);

        public override CollisionShape CopyCollisionShape()
        {
            BoxShape shape = new BoxShape(extents.ToBullet());
            shape.LocalScaling = m_localScaling.ToBullet();
            return shape;
        }
    }
}
