/*
 * Represents an ellipse as a center, per-axis radius and orientation, and offers only transforms,
 * each returning a new ellipse. Both Transform overloads move the center and scale the radii. They
 * then combine the existing orientation with the transform's rotation, passing the existing
 * orientation first to Rotation.Multiply.
 */
using System;
using System.Numerics;

namespace SolneVo.Mathematics.Collision;

public class BoundingEllipse
{
    public Vector2 Center { get; set; }
    public Vector2 Radius { get; set; }
    public Rotation Orientation { get; set; }

    public BoundingEllipse() => Radius = Vector2.One;

    public BoundingEllipse(
        Vector2 center,
        Vector2 radius,
        Rotation orientation)
    {
        Center = center;
        Radius = radius;
        Orientation = orientation;
    }

    public BoundingEllipse Transform(Matrix3x2 matrix)
    {
        Vector2 center = Vector2.Transform(Center, matrix);
        // Each radius is multiplied by the matching component of the matrix's scale.
        Vector2 radius = Radius * VectorHelper.Scale(matrix);

        Rotation quaternion = Rotation.CreateFromRotationMatrix(VectorHelper.Rotation(matrix));
        Rotation orientation = Rotation.Multiply(Orientation, quaternion);
        
        return new BoundingEllipse(center, radius, orientation);
    }

    public BoundingEllipse Transform(
        Single scale,
        Rotation rotation,
        Vector2 translation)
    {
        Vector2 center = VectorHelper.Transform(Center, scale, rotation, translation);
        // A single scale factor applies to both radii alike.
        Vector2 radius = Radius * scale;
        Rotation orientation = Rotation.Multiply(Orientation, rotation);
        return new BoundingEllipse(center, radius, orientation);
    }
}
