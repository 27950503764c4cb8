// Stand-in for Bullet's narrow phase (Bullet physics, native underneath): the plain shape tests of
// the stand-in world. Sphere against sphere and against box are exact; box against box checks the
// corners of each box against the other.
using BulletSharp.Math;

namespace BulletSharp
{
    internal static class ShapeContact
    {
        /// <summary>
        /// True when the shapes of a and b touch. normalOnB points from b towards a; depth is how
        /// far they overlap.
        /// </summary>
        public static bool Test(CollisionObject a, CollisionObject b, out Vector3 pointOnA, out Vector3 pointOnB, out Vector3 normalOnB, out float depth)
        {
            pointOnA = pointOnB = normalOnB = Vector3.Zero;
            depth = 0f;
            CollisionShape shapeA = a.CollisionShape;
            CollisionShape shapeB = b.CollisionShape;
            if (shapeA == null || shapeB == null)
            {
                return false;
            }
            Matrix transformA = Placed(a);
            Matrix transformB = Placed(b);
            if ((transformA.Origin - transformB.Origin).Length > shapeA.BoundingRadius + shapeB.BoundingRadius)
            {
                return false;
            }
            SphereShape sphereA = shapeA as SphereShape;
            SphereShape sphereB = shapeB as SphereShape;
            BoxShape boxA = shapeA as BoxShape;
            BoxShape boxB = shapeB as BoxShape;
            if (sphereA != null && sphereB != null)
            {
                return SphereSphere(transformA.Origin, sphereA.Radius, transformB.Origin, sphereB.Radius, out pointOnA, out pointOnB, out normalOnB, out depth);
            }
            if (sphereA != null && boxB != null)
            {
                return SphereBox(transformA.Origin, sphereA.Radius, transformB, boxB.HalfExtentsWithMargin, out pointOnA, out pointOnB, out normalOnB, out depth);
            }
            if (boxA != null && sphereB != null)
            {
                bool touching = SphereBox(transformB.Origin, sphereB.Radius, transformA, boxA.HalfExtentsWithMargin, out pointOnB, out pointOnA, out normalOnB, out depth);
                normalOnB = -normalOnB;
                return touching;
            }
            if (boxA != null && boxB != null)
            {
                return BoxBox(transformA, boxA.HalfExtentsWithMargin, transformB, boxB.HalfExtentsWithMargin, out pointOnA, out pointOnB, out normalOnB, out depth);
            }
            // A pair with any other shape, such as a capsule, cylinder, convex hull or triangle
            // mesh, gives no contact here. Bullet's narrow phase has tests for those shapes.
            return false;
        }

        // The object's pose, moved to its box's centre.
        static Matrix Placed(CollisionObject target)
        {
            Matrix transform = target.m_worldTransform;
            BoxShape box = target.CollisionShape as BoxShape;
            if (box != null)
            {
                transform.Origin = transform.Origin + Vector3.TransformCoordinate(box.Centre, transform.Basis);
            }
            return transform;
        }

        static bool SphereSphere(Vector3 centreA, float radiusA, Vector3 centreB, float radiusB, out Vector3 pointOnA, out Vector3 pointOnB, out Vector3 normalOnB, out float depth)
        {
            Vector3 between = centreA - centreB;
            float distance = between.Length;
            depth = radiusA + radiusB - distance;
            // When the centres coincide, the y axis is taken as the normal here. Bullet's
            // sphere-sphere test falls back to the x axis instead.
            normalOnB = distance > 1e-6f ? between / distance : Vector3.UnitY;
            pointOnA = centreA - normalOnB * radiusA;
            pointOnB = centreB + normalOnB * radiusB;
            // Only overlap counts as contact, meaning depth of zero or more. Bullet also keeps
            // contact points with a positive distance while the shapes are still slightly apart,
            // within its contact breaking threshold.
            return depth >= 0f;
        }

        /// <summary>
        /// normalOnBox points from the box towards the sphere.
        /// </summary>
        static bool SphereBox(Vector3 centre, float radius, Matrix box, Vector3 halfExtents, out Vector3 pointOnSphere, out Vector3 pointOnBox, out Vector3 normalOnBox, out float depth)
        {
            Matrix basis = box.Basis;
            Vector3 local = Vector3.TransformCoordinate(centre - box.Origin, Matrix.Transpose(basis));
            Vector3 closest = new Vector3(
                System.Math.Clamp(local.X, -halfExtents.X, halfExtents.X),
                System.Math.Clamp(local.Y, -halfExtents.Y, halfExtents.Y),
                System.Math.Clamp(local.Z, -halfExtents.Z, halfExtents.Z));
            Vector3 localNormal;
            if (closest == local)
            {
                // The centre is inside the box: out through the nearest face.
                float[] room = { halfExtents.X - System.Math.Abs(local.X), halfExtents.Y - System.Math.Abs(local.Y), halfExtents.Z - System.Math.Abs(local.Z) };
                int axis = room[0] <= room[1] && room[0] <= room[2] ? 0 : (room[1] <= room[2] ? 1 : 2);
                float sign = (axis == 0 ? local.X : axis == 1 ? local.Y : local.Z) >= 0f ? 1f : -1f;
                localNormal = axis == 0 ? new Vector3(sign, 0f, 0f) : axis == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign);
                if (axis == 0) closest.X = sign * halfExtents.X;
                else if (axis == 1) closest.Y = sign * halfExtents.Y;
                else closest.Z = sign * halfExtents.Z;
                depth = radius + room[axis];
            }
            else
            {
                Vector3 outside = local - closest;
                float distance = outside.Length;
                depth = radius - distance;
                localNormal = outside / distance;
            }
            normalOnBox = Vector3.TransformCoordinate(localNormal, basis);
            pointOnBox = Vector3.TransformCoordinate(closest, box);
            pointOnSphere = centre - normalOnBox * radius;
            return depth >= 0f;
        }

        static bool BoxBox(Matrix boxA, Vector3 halfA, Matrix boxB, Vector3 halfB, out Vector3 pointOnA, out Vector3 pointOnB, out Vector3 normalOnB, out float depth)
        {
            pointOnA = pointOnB = normalOnB = Vector3.Zero;
            depth = -1f;
            Vector3 corner, faceNormal;
            float cornerDepth;
            // Each call gives at most one point. Two boxes that cross edge to edge, with no corner
            // of either inside the other, give no point at all. Bullet's box-box detector finds
            // edge-to-edge contacts and can add up to four points for one pair.
            if (DeepestCornerInside(boxA, halfA, boxB, halfB, out corner, out faceNormal, out cornerDepth))
            {
                depth = cornerDepth;
                normalOnB = faceNormal;
                pointOnA = corner;
                pointOnB = corner + faceNormal * cornerDepth;
            }
            if (DeepestCornerInside(boxB, halfB, boxA, halfA, out corner, out faceNormal, out cornerDepth) && cornerDepth > depth)
            {
                depth = cornerDepth;
                normalOnB = -faceNormal;
                pointOnB = corner;
                pointOnA = corner + faceNormal * cornerDepth;
            }
            return depth >= 0f;
        }

        /// <summary>
        /// The corner of box "corners" that reaches deepest into box "into", with the outward
        /// normal of the face of "into" it is nearest to.
        /// </summary>
        static bool DeepestCornerInside(Matrix corners, Vector3 cornerHalf, Matrix into, Vector3 intoHalf, out Vector3 deepest, out Vector3 faceNormal, out float depth)
        {
            deepest = faceNormal = Vector3.Zero;
            depth = -1f;
            Matrix intoBasis = into.Basis;
            Matrix toInto = Matrix.Transpose(intoBasis);
            for (int i = 0; i < 8; i++)
            {
                Vector3 localCorner = new Vector3((i & 1) == 0 ? -cornerHalf.X : cornerHalf.X, (i & 2) == 0 ? -cornerHalf.Y : cornerHalf.Y, (i & 4) == 0 ? -cornerHalf.Z : cornerHalf.Z);
                Vector3 world = Vector3.TransformCoordinate(localCorner, corners);
                Vector3 local = Vector3.TransformCoordinate(world - into.Origin, toInto);
                float roomX = intoHalf.X - System.Math.Abs(local.X);
                float roomY = intoHalf.Y - System.Math.Abs(local.Y);
                float roomZ = intoHalf.Z - System.Math.Abs(local.Z);
                if (roomX < 0f || roomY < 0f || roomZ < 0f)
                {
                    continue;
                }
                float room = System.Math.Min(roomX, System.Math.Min(roomY, roomZ));
                if (room <= depth)
                {
                    continue;
                }
                depth = room;
                deepest = world;
                Vector3 localNormal = room == roomX ? new Vector3(local.X >= 0f ? 1f : -1f, 0f, 0f)
                    : room == roomY ? new Vector3(0f, local.Y >= 0f ? 1f : -1f, 0f)
                    : new Vector3(0f, 0f, local.Z >= 0f ? 1f : -1f);
                faceNormal = Vector3.TransformCoordinate(localNormal, intoBasis);
            }
            return depth >= 0f;
        }

        /// <summary>
        /// Where a ray from origin along the unit direction first meets the shape of the object,
        /// within maxDistance; a ray starting inside the shape does not meet it.
        /// </summary>
        public static bool Ray(CollisionObject target, Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.Zero;
            Matrix transform = Placed(target);
            SphereShape sphere = target.CollisionShape as SphereShape;
            if (sphere != null)
            {
                Vector3 toCentre = transform.Origin - origin;
                float along = Vector3.Dot(toCentre, direction);
                float missSquared = toCentre.LengthSquared - along * along;
                float radius = sphere.Radius;
                if (toCentre.LengthSquared <= radius * radius || missSquared > radius * radius)
                {
                    return false;
                }
                distance = along - (float)System.Math.Sqrt(radius * radius - missSquared);
                normal = origin + direction * distance - transform.Origin;
                normal.Normalize();
                return distance >= 0f && distance <= maxDistance;
            }
            BoxShape box = target.CollisionShape as BoxShape;
            // Only spheres and boxes can be hit by a ray here. Bullet's ray test also handles
            // capsules, convex hulls, meshes and its other shapes.
            if (box == null)
            {
                return false;
            }
            Matrix basis = transform.Basis;
            Matrix toLocal = Matrix.Transpose(basis);
            Vector3 localOrigin = Vector3.TransformCoordinate(origin - transform.Origin, toLocal);
            Vector3 localDirection = Vector3.TransformCoordinate(direction, toLocal);
            Vector3 half = box.HalfExtentsWithMargin;
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            int enterAxis = -1;
            for (int axis = 0; axis < 3; axis++)
            {
                float from = localOrigin[axis];
                float step = localDirection[axis];
                float extent = half[axis];
                if (System.Math.Abs(step) < 1e-9f)
                {
                    if (from < -extent || from > extent)
                    {
                        return false;
                    }
                    continue;
                }
                float near = (-extent - from) / step;
                float far = (extent - from) / step;
                if (near > far)
                {
                    float swap = near;
                    near = far;
                    far = swap;
                }
                if (near > enter)
                {
                    enter = near;
                    enterAxis = axis;
                }
                exit = System.Math.Min(exit, far);
            }
            if (enterAxis < 0 || enter < 0f || enter > exit || enter > maxDistance)
            {
                return false;
            }
            distance = enter;
            float side = localDirection[enterAxis] > 0f ? -1f : 1f;
            Vector3 localNormal = enterAxis == 0 ? new Vector3(side, 0f, 0f) : enterAxis == 1 ? new Vector3(0f, side, 0f) : new Vector3(0f, 0f, side);
            normal = Vector3.TransformCoordinate(localNormal, basis);
            return true;
        }
    }
}
