// Stand-in for BulletUnity.BSphereShape (Bullet physics for Unity): a sphere shape component.
using BulletSharp;

namespace BulletUnity
{
    public class BSphereShape : BCollisionShape
    {
        [UnityEngine.SerializeField]
        protected float radius = 1f;

        public override CollisionShape CopyCollisionShape()
        {
            SphereShape shape = new SphereShape(radius);
            shape.LocalScaling = m_localScaling.ToBullet();
            return shape;
        }
    }
}
