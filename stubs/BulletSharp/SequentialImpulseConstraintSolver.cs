// Stand-in for BulletSharp.SequentialImpulseConstraintSolver (Bullet physics, native underneath): the constraint solver of a world; the stand-in world resolves contacts itself.
using System;

namespace BulletSharp
{
    public class SequentialImpulseConstraintSolver : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
