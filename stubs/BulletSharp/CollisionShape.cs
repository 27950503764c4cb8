// Stand-in for BulletSharp.CollisionShape (Bullet physics, native underneath): the volume of a
// collision object. The stand-in world knows two: spheres and boxes (SphereShape, BoxShape).
using System;
using BulletSharp.Math;

namespace BulletSharp
{
    public abstract class CollisionShape : IDisposable
    {
        Vector3 m_localScaling = new Vector3(1f, 1f, 1f);

        public Vector3 LocalScaling
        {
            get { return m_localScaling; }
            set { m_localScaling = value; }
        }

        /// <summary>
        /// Radius of a sphere around the shape's centre that holds all of it.
        /// </summary>
        internal abstract float BoundingRadius { get; }

        /// <summary>
        /// Diagonal of the inertia tensor of a solid shape of this mass.
        /// </summary>
        internal abstract Vector3 LocalInertia(float mass);

        public void Dispose()
        {
        }
    }
}
