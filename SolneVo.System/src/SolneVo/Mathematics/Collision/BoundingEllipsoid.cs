/*
 * Holds an ellipsoid's center and per-axis radius, with no geometric operations.
 */
using System.Numerics;

namespace SolneVo.Mathematics.Collision;

public class BoundingEllipsoid
{
    public Vector3 Center { get; set; }
    public Vector3 Radius { get; set; }
    public BoundingEllipsoid() { }
}
