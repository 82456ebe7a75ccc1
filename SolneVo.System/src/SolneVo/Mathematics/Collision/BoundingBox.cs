/*
 * Represents an axis-aligned box as a center and half-size extents, so it spans Center − Extents
 * to Center + Extents on each axis. The eight corners are the fixed sign table times Extents plus
 * Center. Both Transform methods push every corner through a transform and wrap the results in a
 * new axis-aligned box. GetCorners and GetCorner are virtual, so an oriented subclass can rotate
 * them. The sphere and box tests work on the min and max corners, and the oriented-box test
 * projects both corner sets onto candidate axes through Separates.
 */
using System;
using System.Numerics;

namespace SolneVo.Mathematics.Collision;

public class BoundingBox
{
    public const int CORNER_COUNT = 8;

    /// <summary>
    /// Each row picks a sign per axis, and corner i is Center + Extents * BoxOffset[i]. Rows 0-3
    /// lie on the +Z face and rows 4-7 on the −Z face, both in the same winding.
    /// </summary>
    public static readonly Vector3[] BoxOffset = new Vector3[CORNER_COUNT] {
        new Vector3(-1.0f, -1.0f,  1.0f),
        new Vector3( 1.0f, -1.0f,  1.0f),
        new Vector3( 1.0f,  1.0f,  1.0f),
        new Vector3(-1.0f,  1.0f,  1.0f),
        new Vector3(-1.0f, -1.0f, -1.0f),
        new Vector3( 1.0f, -1.0f, -1.0f),
        new Vector3( 1.0f,  1.0f, -1.0f),
        new Vector3(-1.0f,  1.0f, -1.0f),
    };

    public Vector3 Center { get; set; }

    public Vector3 Extents { get; set; }

    /// <summary>
    /// The default box is centered at the origin with extents of one, so it spans −1 to 1 on each
    /// axis.
    /// </summary>
    public BoundingBox() => Extents = Vector3.One;

    public BoundingBox(
        Vector3 center,
        Vector3 extents)
    {
        Center = center;
        Extents = extents;
    }

    public BoundingBox Transform(Matrix4x4 matrix)
    {
        // Seeding min and max with the first transformed corner means the loop needs no sentinel
        // values. The result encloses the transformed corners, so rotation grows it: a unit-extent
        // box turned 45° about Z has corners reaching √2 on X and Y, giving extents (√2, √2, 1).
        Vector3 vertex = Vector3.Transform(Extents * BoxOffset[0] + Center, matrix);

        Vector3
            mins = vertex,
            maxes = vertex;
        for (int i = 1; i < CORNER_COUNT; i++)
        {
            vertex = Vector3.Transform(Extents * BoxOffset[i] + Center, matrix);
            mins = Vector3.Min(mins, vertex);
            maxes = Vector3.Max(maxes, vertex);
        }

        // The midpoint of the range becomes the center and half its width the extents, which keeps
        // the half-size convention.
        return new BoundingBox((mins + maxes) * 0.5f, (maxes - mins) * 0.5f);
    }

    public BoundingBox Transform(
        Single scale,
        Quaternion rotation,
        Vector3 translation)
    {
        // These are the same corner-enclosing steps as the matrix overload, with scale, rotation
        // and translation passed separately to VectorHelper.Transform.
        Vector3 vertex = VectorHelper.Transform(Extents * BoxOffset[0] + Center, scale, rotation, translation);

        Vector3
            mins = vertex,
            maxes = vertex;
        for (int i = 1; i < CORNER_COUNT; i++)
        {
            vertex = VectorHelper.Transform(Extents * BoxOffset[i] + Center, scale, rotation, translation);
            mins = Vector3.Min(mins, vertex);
            maxes = Vector3.Max(maxes, vertex);
        }

        return new BoundingBox((mins + maxes) * 0.5f, (maxes - mins) * 0.5f);
    }

    public virtual Vector3[] GetCorners() => VectorHelper.ScaleTranslate(BoxOffset, Extents, Center);

    /// <summary>
    /// i indexes BoxOffset, so only 0 to 7 are valid; any other value throws
    /// IndexOutOfRangeException.
    /// </summary>
    public virtual Vector3 GetCorner(Int32 i) => VectorHelper.ScaleAdd(BoxOffset[i], Extents, Center);

    /// <summary>
    /// The point is shifted so the box center is the origin, then compared against the half-size
    /// extents.
    /// </summary>
    public ContainmentType Contains(Vector3 point) => CollisionTests.PointInBoundsDetail(point - Center, Extents);

    public bool Intersects(BoundingSphere sh)
    {
        Vector3
            mins = Center - Extents,
            maxes = Center + Extents;

        // Per axis, lt marks a sphere center below the box and gt one above it; at most one is set
        // while mins ≤ maxes.
        Vector3Bool
            lt = VectorBoolExtensions.LessThan(sh.Center, mins),
            gt = VectorBoolExtensions.GreaterThan(sh.Center, maxes);

        Vector3
            deltaToMins = sh.Center - mins,
            deltaToMaxes = sh.Center - maxes;

        // ds becomes the offset from the box's closest point to the sphere center. It is zero on
        // axes where the center lies within the box's range, else the distance to the nearer face.
        // Example: a box from (0,0,0) to (2,2,2) and a sphere center at (3,1,1) give ds = (1,0,0),
        // so a radius of 1 or more intersects, touching included.
        Vector3 ds = Vector3.Zero;
#pragma warning disable CS0618
        ds = VectorBoolExtensions.Select(ds, deltaToMins, lt);
        ds = VectorBoolExtensions.Select(ds, deltaToMaxes, gt);
#pragma warning restore CS0618
        return ds.LengthSquared() <= sh.RadiusSquared();
    }

    public bool Intersects(BoundingBox box)
    {
        Vector3 mins = Center - Extents;
        Vector3 maxes = Center + Extents;
        Vector3 mins1 = box.Center - box.Extents;
        Vector3 maxes1 = box.Center + box.Extents;

        // The boxes overlap unless one box's minimum exceeds the other's maximum on some axis;
        // faces that meet exactly count as intersecting.
        return !(VectorBoolExtensions.GreaterThanAny(mins, maxes1) || VectorBoolExtensions.GreaterThanAny(mins1, maxes));
    }

    /// <summary>
    /// Separating-axis test over the three world axes, the three axes of the oriented box and
    /// their nine cross products; touching counts as intersecting.
    /// </summary>
    public bool Intersects(BoundingOrientedBox box)
    {
        Vector3[] corners = GetCorners();
        Vector3[] boxCorners = box.GetCorners();
        Vector3[] worldAxes = { Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ };
        foreach (Vector3 worldAxis in worldAxes)
        {
            // This is the oriented box's local axis that matches this world axis, rotated by its
            // orientation.
            Vector3 boxAxis = Vector3.Transform(worldAxis, box.Orientation);
            // A gap on either face axis is enough to prove the boxes are apart.
            if (Separates(worldAxis, corners, boxCorners) || Separates(boxAxis, corners, boxCorners))
                return false;
            // A zero cross product (parallel edges) projects everything to 0 and separates nothing.
            foreach (Vector3 otherAxis in worldAxes)
            {
                if (Separates(Vector3.Cross(otherAxis, boxAxis), corners, boxCorners))
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Projects both corner sets onto axis and reports whether their intervals leave a gap. It
    /// reads exactly CORNER_COUNT entries from each array. The axis need not be unit length, since
    /// scaling it scales both intervals alike.
    /// </summary>
    private static bool Separates(Vector3 axis, Vector3[] corners, Vector3[] otherCorners)
    {
        float min = float.MaxValue, max = float.MinValue, otherMin = float.MaxValue, otherMax = float.MinValue;
        for (int i = 0; i < CORNER_COUNT; i++)
        {
            float d = Vector3.Dot(corners[i], axis);
            float otherD = Vector3.Dot(otherCorners[i], axis);
            min = Math.Min(min, d);
            max = Math.Max(max, d);
            otherMin = Math.Min(otherMin, otherD);
            otherMax = Math.Max(otherMax, otherD);
        }
        // The comparisons are strict, so intervals that only touch are not separated.
        return max < otherMin || otherMax < min;
    }
}
