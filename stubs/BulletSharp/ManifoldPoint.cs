// Stand-in for BulletSharp.ManifoldPoint (Bullet physics, native underneath): one contact point
// between the two bodies of a PersistentManifold, found by the stand-in world's shape tests.
using BulletSharp.Math;

namespace BulletSharp
{
    public class ManifoldPoint
    {
        internal ManifoldPoint(Vector3 positionWorldOnA, Vector3 positionWorldOnB, Vector3 normalWorldOnB, float distance)
        {
            PositionWorldOnA = positionWorldOnA;
            PositionWorldOnB = positionWorldOnB;
            NormalWorldOnB = normalWorldOnB;
            Distance = distance;
        }

        public Vector3 PositionWorldOnA { get; private set; }
        public Vector3 PositionWorldOnB { get; private set; }
        /// <summary>Contact normal, pointing from body B towards body A.</summary>
        public Vector3 NormalWorldOnB { get; private set; }
        /// <summary>Negative while the shapes overlap.</summary>
        public float Distance { get; private set; }
        public float AppliedImpulse { get; internal set; }
    }
}
