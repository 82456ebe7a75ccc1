/*
 * Provides static point-containment tests for circles, spheres and axis-aligned bounds in 2D and
 * 3D. Each comes as a bool form and a Detail form returning ContainmentType. Distances are
 * compared squared, and a point on the boundary counts as inside. The Detail forms return only
 * CONTAINS or DISJOINT, because a point cannot partly overlap a shape.
 */
using System.Numerics;
using System.Runtime.CompilerServices;

namespace SolneVo.Mathematics.Collision
{
    public static class CollisionTests
    {
        // Circle Tests
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool PointInCircle(Vector2 point, Vector2 cirCenter, float cirRadius)
        {
            // Example: point (3,4), center at origin, radius 5 gives 25 ≤ 25, so the point is
            // inside.
            float distanceSquared = Vector2.DistanceSquared(point, cirCenter);
            float radiusSquared = cirRadius * cirRadius;

            return distanceSquared <= radiusSquared;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ContainmentType PointInCircleDetail(Vector2 point, Vector2 cirCenter, float cirRadius)
        {
            float distanceSquared = Vector2.DistanceSquared(point, cirCenter);
            float radiusSquared = cirRadius * cirRadius;

            if (distanceSquared <= radiusSquared) { return ContainmentType.CONTAINS; }
            return ContainmentType.DISJOINT;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool PointInBounds(Vector2 point, Vector2 bounds)
        {
            // The point must already be relative to the box center, with bounds as half extents.
            // Example: bounds (2,1) accept (2,-1). A negative bounds component rejects every
            // point.
            return (point.X >= -bounds.X && point.X <= bounds.X &&
                    point.Y >= -bounds.Y && point.Y <= bounds.Y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ContainmentType PointInBoundsDetail(Vector2 point, Vector2 bounds)
        {
            // Inverts the bool test, since only inside or outside is possible.
            if (!PointInBounds(point, bounds)) { return ContainmentType.DISJOINT; }
            return ContainmentType.CONTAINS;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool PointInSphere(Vector3 point, Vector3 shCenter, float shRadius)
        {
            // Same squared-distance check as the circle version, with Z included.
            float distanceSquared = Vector3.DistanceSquared(point, shCenter);
            float radiusSquared = shRadius * shRadius;

            return distanceSquared <= radiusSquared;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ContainmentType PointInSphereDetail(Vector3 point, Vector3 shCenter, float shRadius)
        {
            float distanceSquared = Vector3.DistanceSquared(point, shCenter);
            float radiusSquared = shRadius * shRadius;

            if (distanceSquared <= radiusSquared) { return ContainmentType.CONTAINS; }
            return ContainmentType.DISJOINT;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool PointInBounds(Vector3 point, Vector3 bounds)
        {
            // Same range check as the 2D version, with a Z range added.
            return (point.X >= -bounds.X && point.X <= bounds.X &&
                    point.Y >= -bounds.Y && point.Y <= bounds.Y &&
                    point.Z >= -bounds.Z && point.Z <= bounds.Z);

        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ContainmentType PointInBoundsDetail(Vector3 point, Vector3 bounds)
        {
            // Like the 2D Detail form, this maps the bool result to CONTAINS or DISJOINT.
            if (!PointInBounds(point, bounds)) { return ContainmentType.DISJOINT; }
            return ContainmentType.CONTAINS;
        }
    }
}
