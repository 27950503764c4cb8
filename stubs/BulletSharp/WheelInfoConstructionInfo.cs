// Stand-in for BulletSharp.WheelInfoConstructionInfo (Bullet physics, native underneath): where a
// wheel sits on the chassis and its size, for a new WheelInfo.
using BulletSharp.Math;

namespace BulletSharp
{
    public class WheelInfoConstructionInfo
    {
        public Vector3 ChassisConnectionCS;
        public Vector3 WheelDirectionCS;
        public Vector3 WheelAxleCS;
        public float SuspensionRestLength;
        public float WheelRadius;
        public bool IsFrontWheel;
    }
}
