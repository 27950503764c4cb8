// Stand-in for BulletSharp.CollisionDispatcher (Bullet physics, native underneath): the contact
// manager of a world; the stand-in world keeps its contacts itself.
using System;

namespace BulletSharp
{
    public class CollisionDispatcher : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
