// Stand-in for BulletSharp.PersistentManifold (Bullet physics, native underneath): the contact
// points between two collision objects in the last step of the stand-in world.
using System.Collections.Generic;

namespace BulletSharp
{
    public class PersistentManifold
    {
        readonly List<ManifoldPoint> m_points = new List<ManifoldPoint>();

        internal PersistentManifold(CollisionObject body0, CollisionObject body1)
        {
            Body0 = body0;
            Body1 = body1;
        }

        public CollisionObject Body0 { get; private set; }
        public CollisionObject Body1 { get; private set; }

        public int NumContacts
        {
            get { return m_points.Count; }
        }

        public ManifoldPoint GetContactPoint(int index)
        {
            return m_points[index];
        }

        internal void AddContactPoint(ManifoldPoint point)
        {
            m_points.Add(point);
        }
    }
}
