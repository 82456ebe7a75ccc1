/*
 * Represents an axis-aligned 2D box as a center plus half-size extents, with each corner found by
 * scaling a unit offset by the extents and adding the center. Both Transform overloads map all
 * four corners and rebuild the smallest axis-aligned box around them, so a rotated box comes back
 * larger. Contains and Intersects work on the min and max span, Center minus and plus Extents, to
 * test points, circles and other rects.
 */
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace SolneVo.Mathematics.Collision
{
    public class BoundingRect
    {
        /// <summary>
        /// Corner i is Center + Extents * BoxOffset[i]; GetCorner, GetCorners and both Transform
        /// loops index this table up to CORNER_COUNT.
        /// </summary>
        public static readonly Vector2[] BoxOffset =
        {
            new Vector2(-1, -1),
            new Vector2(+1, -1),
            new Vector2(+1, +1),
            new Vector2(-1, +1),
        };

        public const int CORNER_COUNT = 4;

        private Vector2 _center;
        public Vector2 Center { get => _center; set => _center = value; }

        private Vector2 _extents;
        public Vector2 Extents { get => _extents; set => _extents = value; }

        public BoundingRect() { Center = Vector2.Zero; Extents = Vector2.One; }
        public BoundingRect(Vector2 center, Vector2 extents)
        {
            Center = center;
            Extents = extents;
        }

        public BoundingRect Transform(Matrix3x2 matrix)
        {
            // Corner 0 seeds min and max so the loop starts at 1. Example: center (0,0), extents
            // (1,1), rotated 45°: the corners land near (0,±1.414) and (±1.414,0), giving extents
            // (1.414,1.414).
            Vector2 corner = Vector2.Transform(Extents * BoxOffset[0] + Center, matrix);
            Vector2 min = corner;
            Vector2 max = corner;

            for (int i = 1; i < CORNER_COUNT; i++)
            {
                corner = Vector2.Transform(Extents * BoxOffset[i] + Center, matrix);
                min = Vector2.Min(min, corner);
                max = Vector2.Max(max, corner);
            }

            // The midpoint of the span becomes the new center and half the span the new extents.
            return new BoundingRect((min + max) * 0.5f, (max - min) * 0.5f);
        }

        public BoundingRect Transform(float scale, Rotation rotation, Vector2 translation)
        {
            // Same corner bounding as the matrix overload, with the transform given as separate
            // scale, rotation and translation.
            Vector2 corner = VectorHelper.Transform(Extents * BoxOffset[0] + Center, scale, rotation, translation);
            Vector2 min = corner;
            Vector2 max = corner;

            for (int i = 1; i < CORNER_COUNT; i++)
            {
                corner = VectorHelper.Transform(Extents * BoxOffset[i] + Center, scale, rotation, translation);
                min = Vector2.Min(min, corner);
                max = Vector2.Max(max, corner);
            }

            return new BoundingRect((min + max) * 0.5f, (max - min) * 0.5f);
        }

        public virtual Vector2[] GetCorners() { return VectorHelper.ScaleTranslate(BoxOffset, Extents, Center); }
        public virtual Vector2 GetCorner(int i) { return VectorHelper.ScaleAdd(BoxOffset[i], Extents, Center); }

        /// <summary>
        /// Subtracting Center moves the point into box-local coordinates so it can be compared
        /// against ±Extents; this never yields INTERSECTS.
        /// </summary>
        public ContainmentType Contains(Vector2 point) { return CollisionTests.PointInBoundsDetail(point - Center, Extents); }

        public bool Intersects(BoundingCircle sh)
        {
            Vector2 min = Center - Extents;
            Vector2 max = Center + Extents;

            Vector2Bool lessThan = sh.Center.LessThan(min);
            Vector2Bool greaterThan = sh.Center.GreaterThan(max);

            // Offsets of the circle center from the box's min and max corners, which the Select
            // calls combine with the per-axis outside flags.
            Vector2 newCenter = sh.Center - min;
            Vector2 newCenter2 = sh.Center - max;

            Vector2 point = Vector2.Zero;
            point = point.Select(newCenter, lessThan);
            point = point.Select(newCenter2, greaterThan);

            // Squared length against squared radius avoids a square root; touching counts as
            // intersecting.
            return point.LengthSquared() <= sh.RadiusSquared();
        }

        public bool Intersects(BoundingRect box)
        {
            Vector2 minA = Center - Extents;
            Vector2 maxA = Center + Extents;
            Vector2 minB = box.Center - box.Extents;
            Vector2 maxB = box.Center + box.Extents;

            // The boxes overlap unless one box's min lies past the other's max on some axis.
            return !minA.GreaterThanAny(maxB) && !minB.GreaterThanAny(maxA);
        }
    }
}
