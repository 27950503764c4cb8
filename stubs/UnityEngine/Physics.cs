// Stand-in for Unity's own physics (UnityEngine.Physics, RaycastHit, ForceMode, RigidbodyConstraints): nothing is
// simulated; a ray cast meets the objects of the Bullet stand-in's world that do not move by physics (the arena),
// and its collider is the hit object's Collider (added where it has none). (The game's cars run on its own physics library.)
namespace UnityEngine
{
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Raycast(origin, direction, out hitInfo, maxDistance, ~0); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 point, normal;
            float distance;
            BulletUnity.BCollisionObject hit = BulletUnity.BPhysicsWorld.Raycast(origin, direction, maxDistance, layerMask, out point, out normal, out distance);
            if (hit == null)
                return false;
            Collider collider = hit.GetComponent<Collider>();
            hitInfo = new RaycastHit { point = point, normal = normal, distance = distance, collider = collider != null ? collider : hit.gameObject.AddComponent<Collider>() };
            return true;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationZ = 64,
        FreezePosition = 14
    }
}
