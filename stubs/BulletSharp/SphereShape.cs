// Stand-in for BulletSharp.SphereShape (Bullet physics, native underneath): a ball of a radius,
// scaled by the x of LocalScaling.
using BulletSharp.Math;

namespace BulletSharp
{
    public class SphereShape : CollisionShape
    {
        readonly float m_radius;

        public SphereShape(float radius)
        {
            m_radius = radius;
        }

        public float Radius
        {
            get { return m_radius * LocalScaling.X; }
        }

        internal override float BoundingRadius
        {
            get { return Radius; }
        }

        internal override Vector3 LocalInertia(float mass)
        {
            float inertia = 0.4f * mass * Radius * Radius;
            return new Vector3(inertia, inertia, inertia);
        }
    }
}
