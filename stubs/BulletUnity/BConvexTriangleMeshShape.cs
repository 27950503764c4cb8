// Stand-in for BulletUnity.BConvexTriangleMeshShape (Bullet physics for Unity): the convex hull of a
// mesh (the cars' hit boxes). The stand-in has no meshes, so the hull is a unit cube (half extents
// 0.5) standing on the mesh's pivot (a car's body over its centre of mass), scaled by LocalScaling.
using BulletSharp;

namespace BulletUnity
{
    public class BConvexTriangleMeshShape : BCollisionShape
    {
        public override CollisionShape CopyCollisionShape()
        {
            BoxShape shape = new BoxShape(new BulletSharp.Math.Vector3(0.5f, 0.5f, 0.5f));
            shape.m_centre = new BulletSharp.Math.Vector3(0f, 0.5f, 0f);
            shape.LocalScaling = m_localScaling.ToBullet();
            return shape;
        }
    }
}
