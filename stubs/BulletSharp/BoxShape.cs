// Stand-in for BulletSharp.BoxShape (Bullet physics, native underneath): a box of half extents,
// scaled by LocalScaling, centred on its origin or off it.
using BulletSharp.Math;

namespace BulletSharp
{
    public class BoxShape : CollisionShape
    {
        readonly Vector3 m_halfExtents;

        /// <summary>Where the box's centre lies from the shape's origin, before scaling (a mesh's hull stands over
        /// its pivot).</summary>
        internal Vector3 m_centre;

        public BoxShape(Vector3 boxHalfExtents)
        {
            m_halfExtents = boxHalfExtents;
        }

        public Vector3 HalfExtentsWithMargin
        {
            get { return new Vector3(m_halfExtents.X * LocalScaling.X, m_halfExtents.Y * LocalScaling.Y, m_halfExtents.Z * LocalScaling.Z); }
        }

        internal Vector3 Centre
        {
            get { return new Vector3(m_centre.X * LocalScaling.X, m_centre.Y * LocalScaling.Y, m_centre.Z * LocalScaling.Z); }
        }

        internal override float BoundingRadius
        {
            get { return HalfExtentsWithMargin.Length; }
        }

        internal override Vector3 LocalInertia(float mass)
        {
            Vector3 size = HalfExtentsWithMargin * 2f;
            float x2 = size.X * size.X, y2 = size.Y * size.Y, z2 = size.Z * size.Z;
            return new Vector3(mass / 12f * (y2 + z2), mass / 12f * (x2 + z2), mass / 12f * (x2 + y2));
        }
    }
}
