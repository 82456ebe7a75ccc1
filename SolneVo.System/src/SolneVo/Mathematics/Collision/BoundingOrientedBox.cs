/*
 * Adds an orientation to the inherited box center and extents. Corners come from the overridden
 * GetCorners and GetCorner, which apply extents, rotation and center. Inherited code that works
 * from those corners, such as the separating-axis test, therefore sees the rotated shape. Each
 * Transform returns a new box with the rotation folded into Orientation.
 */
using System;
using System.Numerics;

namespace SolneVo.Mathematics.Collision;

public class BoundingOrientedBox : BoundingBox
{
    public Quaternion Orientation { get; set; }

    public BoundingOrientedBox(
        Vector3 center,
        Vector3 extents,
        Quaternion orientation) : base(center, extents)
    {
        Orientation = orientation;
    }

    public BoundingOrientedBox Transform(Matrix4x4 matrix)
    {
        Vector3 center = Vector3.Transform(Center, matrix);
        // The extents scale per axis by the matrix's scale, while the center goes through the
        // whole matrix, translation included.
        Vector3 extents = Extents * VectorHelper.Scale(matrix);
        Quaternion quaternion = Quaternion.CreateFromRotationMatrix(VectorHelper.Rotation(matrix));
        // The new rotation comes first in the product so it applies after the existing orientation;
        // swapping the operands changes the result for non-commuting rotations.
        Quaternion orientation = Quaternion.Multiply(quaternion, Orientation);
        return new BoundingOrientedBox(center, extents, orientation);
    }

    public BoundingOrientedBox Transform(
        Single scale,
        Quaternion rotation,
        Vector3 translation)
    {
        Vector3 center = VectorHelper.Transform(Center, scale, rotation, translation);
        Vector3 extents = Extents * scale;
        Quaternion orientation = Quaternion.Multiply(rotation, Orientation);
        return new BoundingOrientedBox(center, extents, orientation);
    }

    public override Vector3[] GetCorners() => VectorHelper.Transform(BoxOffset, Extents, Orientation, Center);

    public override Vector3 GetCorner(Int32 i) => VectorHelper.Transform(BoxOffset[i], Extents, Orientation, Center);

    /// <summary>
    /// This hides the base method rather than overriding it, so a call through a BoundingBox
    /// reference runs the axis-aligned test instead.
    /// </summary>
    public new ContainmentType Contains(Vector3 point)
    {
        // Undoing the translation and rotation puts the point in the box's own frame, where the
        // axis-aligned check against Extents applies.
        point = VectorHelper.InverseRotate(point - Center, Orientation);
        return CollisionTests.PointInBoundsDetail(point, Extents);
    }
}
