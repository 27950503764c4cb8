// Stand-in for BulletSharp.AlignedManifoldArray (Bullet physics, native underneath): a list of
// contact manifolds, as handed to trigger callbacks.
using System.Collections.Generic;

namespace BulletSharp
{
    public class AlignedManifoldArray
    {
        readonly List<PersistentManifold> m_manifolds = new List<PersistentManifold>();

        public int Count
        {
            get { return m_manifolds.Count; }
        }

        public PersistentManifold this[int index]
        {
            get { return m_manifolds[index]; }
        }

        internal void Add(PersistentManifold manifold)
        {
            m_manifolds.Add(manifold);
        }
    }
}
