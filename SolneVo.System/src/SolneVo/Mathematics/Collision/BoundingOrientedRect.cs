/*
 * The 2D counterpart of the oriented box: a rect that adds an orientation to the inherited center
 * and extents. Corners come from the overridden GetCorners and GetCorner, and Contains tests
 * points in the rect's own frame. Each Transform returns a new rect, passing the existing
 * orientation first to Rotation.Multiply with the new rotation.
 */
using System;
using System.Numerics;

namespace SolneVo.Mathematics.Collision;

public class BoundingOrientedRect : BoundingRect
{
    public Rotation Orientation { get; set; }

    public BoundingOrientedRect(
        Vector2 center,
        Vector2 extents,
        Rotation orientation) : base(center, extents)
    {
        Orientation = orientation;
    }

    public BoundingOrientedRect Transform(Matrix3x2 matrix)
    {
        Vector2 center = Vector2.Transform(Center, matrix);
        // The extents scale per axis by the matrix's scale, while the center goes through the full
        // matrix, translation included.
        Vector2 extents = Extents * VectorHelper.Scale(matrix);
        Rotation quaternion = Rotation.CreateFromRotationMatrix(VectorHelper.Rotation(matrix));
        Rotation orientation = Rotation.Multiply(Orientation, quaternion);
        return new BoundingOrientedRect(center, extents,orientation);
    }

    public BoundingOrientedRect Transform(
        Single scale,
        Rotation rotation,
        Vector2 translation)
    {
        Vector2 center = VectorHelper.Transform(Center, scale, rotation, translation);
        Vector2 extents = Extents * scale;
        Rotation orientation = Rotation.Multiply(Orientation, rotation);
        return new BoundingOrientedRect(center, extents, orientation);
    }

    public override Vector2[] GetCorners() => VectorHelper.Transform(BoxOffset, Extents, Orientation, Center);

    public override Vector2 GetCorner(Int32 i) => VectorHelper.Transform(BoxOffset[i], Extents, Orientation, Center);

    public ContainmentType Contains(Vector2 point)
    {
        // Removing the center and the orientation maps the point into local space, so a plain
        // half-size check follows.
        point = VectorHelper.InverseRotate(point - Center, Orientation);
        return CollisionTests.PointInBoundsDetail(point, Extents);
    }
}
