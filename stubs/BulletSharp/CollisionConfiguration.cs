// Stand-in for BulletSharp.CollisionConfiguration (Bullet physics, native underneath): the collision algorithm settings of a world; the stand-in world needs none.
using System;

namespace BulletSharp
{
    public class CollisionConfiguration : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
