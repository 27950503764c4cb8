// Stand-in for BulletSharp.BroadphaseInterface (Bullet physics, native underneath): the pair search of a world; the stand-in world tests every pair.
using System;

namespace BulletSharp
{
    public class BroadphaseInterface : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
