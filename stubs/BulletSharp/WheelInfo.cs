// Stand-in for BulletSharp.WheelInfo (Bullet physics, native underneath): the state and tuning of one
// wheel, read and written by the game's own vehicle simulation (VehicleWheelSimulate).
using BulletSharp.Math;

namespace BulletSharp
{
    public class WheelInfo
    {
        public RaycastInfo RaycastInfo;
        public Matrix WorldTransform = Matrix.Identity;
        public Vector3 ChassisConnectionPointCS;
        public Vector3 WheelDirectionCS;
        public Vector3 WheelAxleCS;
        public float SuspensionRestLength;
        public float MaxSuspensionTravelCm;
        public float WheelsRadius;
        public float SuspensionStiffness;
        public float WheelsDampingCompression;
        public float WheelsDampingRelaxation;
        public float FrictionSlip;
        public float MaxSuspensionForce;
        public float Steering;
        public float Rotation;
        public float DeltaRotation;
        public float RollInfluence;
        public float EngineForce;
        public float Brake;
        public bool IsFrontWheel;
        public float ClippedInvContactDotSuspension;
        public float SuspensionRelativeVelocity;
        public float WheelsSuspensionForce;
        public float SkidInfo;

        /// <summary>
        /// Tuning values are not copied and stay zero here, RollInfluence included; Bullet's own
        /// wheel constructor also takes stiffness, damping, friction slip and travel from the
        /// construction info and sets roll influence to 0.1.
        /// </summary>
        public WheelInfo(WheelInfoConstructionInfo constructionInfo)
        {
            ChassisConnectionPointCS = constructionInfo.ChassisConnectionCS;
            WheelDirectionCS = constructionInfo.WheelDirectionCS;
            WheelAxleCS = constructionInfo.WheelAxleCS;
            SuspensionRestLength = constructionInfo.SuspensionRestLength;
            WheelsRadius = constructionInfo.WheelRadius;
            IsFrontWheel = constructionInfo.IsFrontWheel;
        }
    }
}
