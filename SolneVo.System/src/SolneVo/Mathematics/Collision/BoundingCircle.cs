/*
 * Represents a 2D circle as a center and radius, with containment and overlap tests against
 * points, other circles, axis-aligned rects and oriented rects. The rect tests first ask the rect
 * whether it intersects this circle. They then check every corner against the radius to tell
 * containing from merely overlapping. Transform returns a new circle and leaves this one
 * unchanged.
 */
using System;
using System.Numerics;

namespace SolneVo.Mathematics.Collision;

public class BoundingCircle
{
    public Vector2 Center { get; set; }
    public Single Radius { get; set; }

    public Single RadiusSquared() => Radius * Radius;

    public BoundingCircle() => Radius = 1;

    public BoundingCircle(Vector2 center, Single radius)
    {
        Center = center;
        Radius = radius;
    }

    public BoundingCircle Transform(Matrix3x2 matrix)
    {
        Vector2 center = Vector2.Transform(Center, matrix);
        // The radius is multiplied by the single value VectorHelper.Max derives from the matrix's
        // scale, so one factor applies in every direction.
        Single radius = VectorHelper.Max(VectorHelper.Scale(matrix));
        return new BoundingCircle(center, Radius * radius);
    }

    public BoundingCircle Transform(Single scale, Single degrees, Vector2 translation) => 
        new BoundingCircle(VectorHelper.Transform(Center, scale, degrees, translation), Radius * scale);

    public ContainmentType Contains(Vector2 point) => CollisionTests.PointInCircleDetail(point, Center, Radius);

    public ContainmentType Contains(BoundingCircle sh)
    {
        // Reports how sh lies relative to this circle. Example: take this circle with radius 5 at
        // the origin. For sh with radius 2 at (2,0), 7 ≥ 2 and 3 ≥ 2 give CONTAINS; at (4,0), 3 <
        // 4 gives INTERSECTS; at (8,0), 7 < 8 gives DISJOINT. Touching edges count as contained or
        // intersecting.
        Single Dist = Vector2.Distance(sh.Center, Center);
        if (Radius + sh.Radius >= Dist)
        {
            if (Radius - sh.Radius >= Dist)
                return ContainmentType.CONTAINS;
            else
                return ContainmentType.INTERSECTS;
        }
        return ContainmentType.DISJOINT;
    }

    public ContainmentType Contains(BoundingRect box)
    {
        if (!box.Intersects(this))
            return ContainmentType.DISJOINT;

        Single sqRadius = RadiusSquared();
        // Corners are taken relative to this circle's center, so each squared length is the
        // squared distance to the center.
        Vector2 innerOffset = box.Center - Center;
        Boolean intersects = true;
        
        //calculate each corner of the box,
        //to see if the circle contains the entire box
        for (Int32 i = 0; i < 4; i++)
        {
            Vector2 v = VectorHelper.ScaleAdd(BoundingRect.BoxOffset[i], box.Extents, innerOffset);
            Single distSq = v.LengthSquared();
            // The flag stays true only if every corner is within the radius. Because a rect is
            // convex, all four corners inside means the whole rect is inside.
            intersects &= distSq <= sqRadius;
        }

        if (!intersects)
            return ContainmentType.INTERSECTS;
        return ContainmentType.CONTAINS;
    }

    public ContainmentType Contains(BoundingOrientedRect box)
    {
        if (!box.Intersects(this))
            return ContainmentType.DISJOINT;

        Single sqRadius = RadiusSquared();
        Boolean intersects = true;

        //calculate each corner of the box,
        //to see if the circle contains the entire box
        for (Int32 i = 0; i < 4; i++)
        {
            Vector2 corner = box.GetCorner(i);

            // Squared distances avoid a square root and are compared against the squared radius.
            Single distsqr = Vector2.DistanceSquared(Center, corner);
            intersects &= distsqr <= sqRadius;
        }
        if (!intersects)
            return ContainmentType.INTERSECTS;
        return ContainmentType.CONTAINS;
    }

    public Boolean Intersects(BoundingCircle sh)
    {
        Single sqDist = (Center - sh.Center).LengthSquared();
        Single radiusSum = (Radius + sh.Radius);
        // Circles overlap when the squared center distance is at most the squared sum of the
        // radii, so tangent circles intersect.
        radiusSum *= radiusSum;

        return sqDist <= radiusSum;
    }

    /// <summary>
    /// Defers to the rect's own test, the same one the Contains overloads call first.
    /// </summary>
    public Boolean Intersects(BoundingRect box) => box.Intersects(this);
}
