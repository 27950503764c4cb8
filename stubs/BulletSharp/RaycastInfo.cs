// Stand-in for BulletSharp.RaycastInfo (Bullet physics, native underneath) as this game's vehicle
// code uses it: the suspension ray of one wheel and what it found, filled in by the game's own wheel
// simulation. ColliderObj and isWall are the game's additions: the Unity collider hit and whether it
// is a wall.
using BulletSharp.Math;

namespace BulletSharp
{
    public struct RaycastInfo
    {
        public Vector3 ContactNormalWS;
        public Vector3 ContactPointWS;
        public float SuspensionLength;
        public Vector3 HardPointWS;
        public Vector3 WheelDirectionWS;
        public Vector3 WheelAxleWS;
        public bool IsInContact;
        public object GroundObject;
        public UnityEngine.Component ColliderObj;
        public bool isWall;
    }
}
