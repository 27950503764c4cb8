// Stand-in for BulletUnity.BSExtensionMethods2 (Bullet physics for Unity): copies vectors and
// rotations between Unity's types and BulletSharp.Math's, which use the same axes.
namespace BulletUnity
{
    public static class BSExtensionMethods2
    {
        public static UnityEngine.Vector3 ToUnity(this BulletSharp.Math.Vector3 v)
        {
            return new UnityEngine.Vector3(v.X, v.Y, v.Z);
        }

        public static BulletSharp.Math.Vector3 ToBullet(this UnityEngine.Vector3 v)
        {
            return new BulletSharp.Math.Vector3(v.x, v.y, v.z);
        }

        public static UnityEngine.Quaternion ToUnity(this BulletSharp.Math.Quaternion q)
        {
            return new UnityEngine.Quaternion(q.X, q.Y, q.Z, q.W);
        }

        public static BulletSharp.Math.Quaternion ToBullet(this UnityEngine.Quaternion q)
        {
            return new BulletSharp.Math.Quaternion(q.x, q.y, q.z, q.w);
        }
    }
}
