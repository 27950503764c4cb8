// Stand-in for Unity's colliders (UnityEngine.Collider, PhysicMaterial, WheelCollider and its WheelHit and
// WheelFrictionCurve): they hold their settings only.
namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public PhysicMaterial material { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        /// <summary>
        /// This is always a zero-size box at the transform's position, so ClosestPoint gives that
        /// position, while Unity's bounds enclose the collider's shape in world space and its
        /// ClosestPoint finds a point on that shape.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Vector3 ClosestPoint(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }
    }

    public sealed class PhysicMaterial : Object
    {
    }

    public class WheelCollider : Collider
    {
        public Vector3 center { get; set; }
        public float mass { get; set; } = 20f;
        public WheelFrictionCurve forwardFriction { get; set; }
        public WheelFrictionCurve sidewaysFriction { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
    }

    public struct WheelHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float force { get; set; }
    }

    public struct WheelFrictionCurve
    {
        public float stiffness { get; set; }
    }
}
