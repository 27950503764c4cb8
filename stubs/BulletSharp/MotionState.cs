// Stand-in for BulletSharp.MotionState (Bullet physics, native underneath): where a rigid body's pose
// is handed after each step of the stand-in world, and read from when the body is created.
using System;
using BulletSharp.Math;

namespace BulletSharp
{
    public abstract class MotionState : IDisposable
    {
        public abstract Matrix WorldTransform { get; set; }

        public void Dispose()
        {
        }
    }
}
