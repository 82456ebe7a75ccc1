/*
 * Represents a 3D sphere as center and radius, with transforms that move the center and scale the
 * radius. The Contains overloads classify a point, sphere, axis-aligned box or oriented box as
 * contained, overlapping or disjoint. Box containment first asks the box for an intersection test
 * and then needs all eight corners within the radius.
 */
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace SolneVo.Mathematics.Collision
{
    public class BoundingSphere
    {
        private Vector3 mCenter;
        public Vector3 Center { get => mCenter; set => mCenter = value; }

        private float mRadius;
        public float Radius { get => mRadius; set => mRadius = value; }

        /// <summary>
        /// Lets the tests below compare squared distances without taking square roots.
        /// </summary>
        public float RadiusSquared() { return mRadius * mRadius; }

        public BoundingSphere() { Center = Vector3.Zero; Radius = 1; }
        public BoundingSphere(Vector3 center, float radius)
        {
            Center = center;
            Radius = radius;
        }

        public BoundingSphere Transform(Matrix4x4 matrix)
        {
            Vector3 center = Vector3.Transform(Center, matrix);
            // The radius grows by the largest scale component VectorHelper takes from the matrix,
            // so the sphere still encloses a stretched shape. Example: scale (2,1,0.5) turns
            // radius 3 into 6.
            float scale = VectorHelper.Max(VectorHelper.Scale(matrix));
            return new BoundingSphere(center, Radius * scale);
        }

        public BoundingSphere Transform(float scale, Quaternion rotation, Vector3 translation)
        {
            var center = VectorHelper.Transform(Center, scale, rotation, translation);
            return new BoundingSphere(center, Radius * scale);
        }

        public ContainmentType Contains(Vector3 point) { return CollisionTests.PointInSphereDetail(point, Center, Radius); }

        public ContainmentType Contains(BoundingSphere sh)
        {
            float dist = Vector3.Distance(sh.Center, Center);

            // Example with radii 5 and 2: at distance 3, 5-2 ≥ 3 gives CONTAINS; at 6 INTERSECTS;
            // at 8 DISJOINT.
            if (Radius + sh.Radius >= dist)
            {
                if (Radius - sh.Radius >= dist) { return ContainmentType.CONTAINS; }
                return ContainmentType.INTERSECTS;
            }
            else { return ContainmentType.DISJOINT; }
        }

        public ContainmentType Contains(BoundingBox box)
        {
            // A box that does not touch the sphere is reported disjoint before any corner is
            // checked.
            if (!box.Intersects(this)) { return ContainmentType.DISJOINT; }

            const int CORNER_COUNT = 8;
            bool contains = true;
            for (int i = 0; i < CORNER_COUNT; i++)
            {
                // Corner position relative to the sphere center, built from the eight BoundingBox
                // offsets scaled by the box extents.
                Vector3 dist = VectorHelper.ScaleAdd(BoundingBox.BoxOffset[i], box.Extents, box.Center - Center);
                float distSquared = dist.LengthSquared();
                // The loop keeps going after a corner fails, so all eight corners are always
                // evaluated.
                contains = contains && (distSquared <= RadiusSquared());
            }

            if (contains) { return ContainmentType.CONTAINS; }
            return ContainmentType.INTERSECTS;
        }

        public ContainmentType Contains(BoundingOrientedBox box)
        {
            if (!box.Intersects(this)) { return ContainmentType.DISJOINT; }

            float sphereRadiusSquared = RadiusSquared();
            bool contains = true;
            for (int i = 0; i < 8; i++)
            {
                // Corners come from the oriented box itself, so its rotation is already applied.
                Vector3 corner = box.GetCorner(i);
                float dist = Vector3.DistanceSquared(Center, corner);
                contains = contains && (dist <= sphereRadiusSquared);
            }

            if (contains) { return ContainmentType.CONTAINS; }
            return ContainmentType.INTERSECTS;
        }

        public bool Intersects(BoundingSphere sh)
        {
            float distSq = (Center - sh.Center).LengthSquared();
            // Squaring the sum of the radii keeps the test free of square roots; touching spheres
            // count as intersecting.
            float radiiSq = Radius + sh.Radius;
            radiiSq *= radiiSq;

            return distSq <= radiiSq;
        }
    }
}
