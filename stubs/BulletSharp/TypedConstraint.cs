// Stand-in for BulletSharp.TypedConstraint (Bullet physics, native underneath): a joint between two bodies; the stand-in world holds none the game adds.
using System;

namespace BulletSharp
{
    public class TypedConstraint : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
