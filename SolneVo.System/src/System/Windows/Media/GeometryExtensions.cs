/*
 * Converts WPF geometries between forms, and both conversions start from
 * PathGeometry.CreateFromGeometry. TransformGeometry composes an extra transform onto that copy's
 * own transform. AsStreamGeometry replays the copy's figures segment by segment into a
 * StreamGeometry, keeping the fill rule and the transform. IsObviouslyEmpty is an emptiness test
 * that accepts null.
 */
namespace System.Windows.Media
{
    public static class GeometryExtensions
    {
        /// <summary>
        /// A PathGeometry copy of the geometry with the transform appended to its own transform.
        /// </summary>
        public static PathGeometry TransformGeometry(this Geometry geometry, Transform transform)
        {
            PathGeometry result = PathGeometry.CreateFromGeometry(geometry);
            // A null or identity transform returns the copy with its own transform unchanged.
            if (transform != null && !transform.Value.IsIdentity)
            {
                Matrix matrix = result.Transform != null ? result.Transform.Value : Matrix.Identity;
                // Append applies the new transform after the existing one: an existing scale of 2
                // followed by a translation of (5, 0) maps (1, 0) to (2, 0) and then to (7, 0).
                matrix.Append(transform.Value);
                // The composed matrix replaces the copy's transform as one MatrixTransform.
                result.Transform = new MatrixTransform(matrix);
            }
            return result;
        }

        /// <summary>
        /// The same figures written into a StreamGeometry.
        /// </summary>
        public static StreamGeometry AsStreamGeometry(this Geometry geometry)
        {
            PathGeometry path = PathGeometry.CreateFromGeometry(geometry);
            // The fill rule is set on the StreamGeometry itself, because the figures written
            // through the context carry none.
            StreamGeometry result = new StreamGeometry { FillRule = path.FillRule };
            using (StreamGeometryContext context = result.Open())
            {
                foreach (PathFigure figure in path.Figures)
                {
                    // Start point, fill flag and closed flag come from the figure, and each
                    // segment below keeps its own stroke and smooth-join flags.
                    context.BeginFigure(figure.StartPoint, figure.IsFilled, figure.IsClosed);
                    foreach (PathSegment segment in figure.Segments)
                    {
                        // The cases cover all seven WPF PathSegment kinds, and each maps to the
                        // matching context call.
                        switch (segment)
                        {
                            case LineSegment line:
                                context.LineTo(line.Point, line.IsStroked, line.IsSmoothJoin);
                                break;
                            case PolyLineSegment polyLine:
                                context.PolyLineTo(polyLine.Points, polyLine.IsStroked, polyLine.IsSmoothJoin);
                                break;
                            case BezierSegment bezier:
                                context.BezierTo(bezier.Point1, bezier.Point2, bezier.Point3, bezier.IsStroked, bezier.IsSmoothJoin);
                                break;
                            case PolyBezierSegment polyBezier:
                                context.PolyBezierTo(polyBezier.Points, polyBezier.IsStroked, polyBezier.IsSmoothJoin);
                                break;
                            case QuadraticBezierSegment quadratic:
                                context.QuadraticBezierTo(quadratic.Point1, quadratic.Point2, quadratic.IsStroked, quadratic.IsSmoothJoin);
                                break;
                            case PolyQuadraticBezierSegment polyQuadratic:
                                context.PolyQuadraticBezierTo(polyQuadratic.Points, polyQuadratic.IsStroked, polyQuadratic.IsSmoothJoin);
                                break;
                            case ArcSegment arc:
                                context.ArcTo(arc.Point, arc.Size, arc.RotationAngle, arc.IsLargeArc, arc.SweepDirection, arc.IsStroked, arc.IsSmoothJoin);
                                break;
                        }
                    }
                }
            }
            // The transform is copied by reference, and only when it is not the identity.
            if (path.Transform != null && !path.Transform.Value.IsIdentity)
            {
                result.Transform = path.Transform;
            }
            return result;
        }

        /// <summary>
        /// True for null and for geometries without any area or figure.
        /// </summary>
        public static bool IsObviouslyEmpty(this Geometry geometry)
        {
            // The null test comes first, so IsEmpty is never called on null.
            return geometry == null || geometry.IsEmpty();
        }
    }
}
