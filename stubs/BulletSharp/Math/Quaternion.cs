// Stand-in for BulletSharp.Math.Quaternion (Bullet physics, native underneath): a rotation as
// x, y, z, w, the same layout as UnityEngine.Quaternion.
namespace BulletSharp.Math
{
    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public static readonly Quaternion Identity = new Quaternion(0f, 0f, 0f, 1f);

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2}, {3})", X, Y, Z, W);
        }
    }
}
