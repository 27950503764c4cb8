// Stand-in for BulletSharp.SoftBody.SoftBodyWorldInfo (Bullet physics, native underneath): soft-body
// settings of a world; the stand-in simulates no soft bodies.
using System;

namespace BulletSharp.SoftBody
{
    public class SoftBodyWorldInfo : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
